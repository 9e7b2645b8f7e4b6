using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;

namespace reWASDCommon.Services;

/// <summary>
/// Client end of the remap service's named pipe: each request is written whole and answered by
/// one response of a known size. Built on System.IO.Pipes, so it runs on Windows and under Mono.
/// </summary>
public class NativeNamedPipeClient
{
    /// <summary>
    /// The pipe the remap service listens on. The code names none, so this name is chosen here and
    /// the service side must use the same one.
    /// </summary>
    public const string PIPE_NAME = "reWASDServicePipe";

    /// <summary>
    /// How long Connect waits for the service before it gives up and leaves the client unconnected.
    /// </summary>
    public const int CONNECT_TIMEOUT = 1000; // ms

    private NamedPipeClientStream _pipe;

    /// <summary>
    /// Never throws: when the service is not there the client stays unconnected, and IsConnected
    /// tells the caller.
    /// </summary>
    public async Task Connect()
    {
        Close();
        _pipe = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.InOut, PipeOptions.Asynchronous);
        try
        {
            await _pipe.ConnectAsync(CONNECT_TIMEOUT);
        }
        catch (Exception ex)
        {
            Tracer.TraceException(ex, "NativeNamedPipeClient.Connect");
        }
    }

    public bool IsConnected()
    {
        return _pipe?.IsConnected == true;
    }

    /// <summary>
    /// Writes the request, then reads the response into receive until size bytes have come. Throws
    /// IOException when the service closes the pipe before it answers.
    /// </summary>
    public async Task Transact(byte[] send, byte[] receive, int size)
    {
        await _pipe.WriteAsync(send, 0, send.Length);
        await _pipe.FlushAsync();

        var received = 0;
        while (received < size)
        {
            var read = await _pipe.ReadAsync(receive, received, size - received);
            if (read == 0)
            {
                throw new IOException("The service closed the pipe before it answered.");
            }

            received += read;
        }
    }

    public void Close()
    {
        _pipe?.Dispose();
        _pipe = null;
    }
}
