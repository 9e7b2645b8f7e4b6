// Stand-in for the remap service, a Windows service that is not part of this library.
// A plain pipe server for the tests: it listens on NativeNamedPipeClient.PIPE_NAME, reads each
// request by its header's command, keeps the ADD_ENGINE_CONTROLLER and SET_CONTROLLER_STATE
// requests it got and answers each with its response struct (a header with status 0). A header
// whose size is not the command's request size, or any other command, closes the connection.
using System.IO.Pipes;
using System.Threading.Tasks;
using BelsaZo;
using reWASDCommon.Services;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Utils.XBUtilModel;

namespace Stubs.EngineService
{
    public class StandInRemapService : IDisposable
    {
        private readonly List<NamedPipeServerStream> _pipes = new List<NamedPipeServerStream>();
        private bool _disposed;

        public List<REWASD_ADD_ENGINE_CONTROLLER_REQUEST> AddedControllers { get; } = new List<REWASD_ADD_ENGINE_CONTROLLER_REQUEST>();
        public List<REWASD_SET_CONTROLLER_STATE_REQUEST> States { get; } = new List<REWASD_SET_CONTROLLER_STATE_REQUEST>();

        public StandInRemapService()
        {
            var first = NewPipe();
            Task.Run(() => Listen(first));
        }

        private NamedPipeServerStream NewPipe()
        {
            var pipe = new NamedPipeServerStream(NativeNamedPipeClient.PIPE_NAME, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            lock (_pipes)
            {
                _pipes.Add(pipe);
            }

            return pipe;
        }

        private async Task Listen(NamedPipeServerStream pipe)
        {
            while (!_disposed)
            {
                try
                {
                    await pipe.WaitForConnectionAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var connected = pipe;
                _ = Task.Run(() => Serve(connected));
                pipe = NewPipe();
            }
        }

        private async Task Serve(NamedPipeServerStream pipe)
        {
            try
            {
                var header = new byte[ServiceStructSizes.REWASD_REQUEST_HEADER_SIZE];
                while (await ReadAll(pipe, header, 0))
                {
                    var requestHeader = header.ByteArrayToStructure<REWASD_REQUEST_HEADER>();
                    var command = (RemapCommand)requestHeader.Command;
                    byte[] reply;
                    if (command == RemapCommand.REWASD_CMD_ADD_ENGINE_CONTROLLER &&
                        requestHeader.Size == ServiceStructSizes.REWASD_ADD_ENGINE_CONTROLLER_REQUEST_SIZE)
                    {
                        var request = await ReadRequest(pipe, header, ServiceStructSizes.REWASD_ADD_ENGINE_CONTROLLER_REQUEST_SIZE);
                        lock (AddedControllers)
                        {
                            AddedControllers.Add(request.ByteArrayToStructure<REWASD_ADD_ENGINE_CONTROLLER_REQUEST>());
                        }

                        reply = new REWASD_ADD_ENGINE_CONTROLLER_RESPONSE { Header = Answer(ServiceStructSizes.REWASD_ADD_ENGINE_CONTROLLER_RESPONSE_SIZE) }.ObjectToByteArray();
                    }
                    else if (command == RemapCommand.REWASD_CMD_SET_CONTROLLER_STATE &&
                             requestHeader.Size == ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_REQUEST_SIZE)
                    {
                        var request = await ReadRequest(pipe, header, ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_REQUEST_SIZE);
                        lock (States)
                        {
                            States.Add(request.ByteArrayToStructure<REWASD_SET_CONTROLLER_STATE_REQUEST>());
                        }

                        reply = new REWASD_SET_CONTROLLER_STATE_RESPONSE { Header = Answer(ServiceStructSizes.REWASD_SET_CONTROLLER_STATE_RESPONSE_SIZE) }.ObjectToByteArray();
                    }
                    else
                    {
                        break;
                    }

                    await pipe.WriteAsync(reply, 0, reply.Length);
                    await pipe.FlushAsync();
                }
            }
            catch (Exception)
            {
            }

            pipe.Dispose();
        }

        private static REWASD_RESPONSE_HEADER Answer(int size)
        {
            return new REWASD_RESPONSE_HEADER { Size = (uint)size, Status = 0 };
        }

        private static async Task<byte[]> ReadRequest(NamedPipeServerStream pipe, byte[] header, int size)
        {
            var request = new byte[size];
            Buffer.BlockCopy(header, 0, request, 0, header.Length);
            await ReadAll(pipe, request, header.Length);
            return request;
        }

        private static async Task<bool> ReadAll(NamedPipeServerStream pipe, byte[] buffer, int offset)
        {
            while (offset < buffer.Length)
            {
                var read = await pipe.ReadAsync(buffer, offset, buffer.Length - offset);
                if (read == 0)
                {
                    return false;
                }

                offset += read;
            }

            return true;
        }

        public void Dispose()
        {
            _disposed = true;
            lock (_pipes)
            {
                foreach (var pipe in _pipes)
                {
                    pipe.Dispose();
                }
            }
        }
    }
}
