using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.WCF
{
    /// <summary>
    /// Runs an operation of the contract TI that needs administrator rights. An elevated process
    /// runs it on its own TS; any other process starts the elevated helper application (once; the
    /// helper holds its named mutex while it runs) and calls it over a WCF named pipe. Operations
    /// are found by name on TI and get their arguments in the order of its parameters.
    /// </summary>
    public abstract class BaseAdminOperationsDecider<TI, TS> where TI : class where TS : TI, new()
    {
        private const int ERROR_TIMEOUT = 1460;

        /// <summary>
        /// How long the helper has after its start to answer on the pipe.
        /// </summary>
        private const int HELPER_START_TIMEOUT_MS = 30000;

        /// <summary>
        /// The helper's executable, beside the running application.
        /// </summary>
        protected abstract string HelperApplicationName { get; }

        protected abstract string HelperApplicationMutex { get; }

        /// <summary>
        /// The helper listens on net.pipe://localhost/{PipeName}.
        /// </summary>
        protected abstract string PipeName { get; }

        /// <summary>
        /// The shell verb the helper is started with.
        /// </summary>
        protected abstract string RunVerb { get; }

        /// <summary>
        /// The operation's result code; a failure to reach the helper gives its Win32 code
        /// (ERROR_CANCELLED for a declined UAC prompt, ERROR_TIMEOUT for a helper that does not
        /// answer).
        /// </summary>
        protected int DecideAndExecuteIntServiceOperation(string operationName)
        {
            return Task.Run(() => DecideAndExecuteIntServiceOperationAsync(operationName)).GetAwaiter().GetResult();
        }

        protected async Task<int> DecideAndExecuteIntServiceOperationAsync(string operationName)
        {
            try
            {
                return (int)await ExecuteAsync(operationName, new object[0]);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, operationName);
                if (ex is Win32Exception win32Exception)
                {
                    return win32Exception.NativeErrorCode;
                }

                return ex is TimeoutException || ex is EndpointNotFoundException ? ERROR_TIMEOUT : ex.HResult;
            }
        }

        /// <summary>
        /// False when the operation fails or the helper cannot be reached.
        /// </summary>
        protected async Task<bool> DecideAndExecuteBoolServiceOperationAsync(object[] @params, string operationName)
        {
            try
            {
                return (bool)await ExecuteAsync(operationName, @params);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, operationName);
                return false;
            }
        }

        protected bool DecideAndExecuteBoolServiceOperationWithParams(object[] @params, string operationName)
        {
            return Task.Run(() => DecideAndExecuteBoolServiceOperationAsync(@params, operationName)).GetAwaiter().GetResult();
        }

        private async Task<object> ExecuteAsync(string operationName, object[] @params)
        {
            MethodInfo operation = typeof(TI).GetMethod(operationName);
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                if (new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    return await InvokeAsync(operation, new TS(), @params);
                }
            }

            if (!IsHelperRunning())
            {
                Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelperApplicationName))
                {
                    Verb = RunVerb,
                    UseShellExecute = true
                });
            }

            // The helper opens its pipe a little after it starts.
            Stopwatch waitForHelper = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return await CallHelperAsync(operation, @params);
                }
                catch (EndpointNotFoundException) when (waitForHelper.ElapsedMilliseconds < HELPER_START_TIMEOUT_MS)
                {
                    await Task.Delay(200);
                }
            }
        }

        private async Task<object> CallHelperAsync(MethodInfo operation, object[] @params)
        {
            var factory = new ChannelFactory<TI>(new NetNamedPipeBinding(),
                new EndpointAddress("net.pipe://localhost/" + PipeName));
            try
            {
                object result = await InvokeAsync(operation, factory.CreateChannel(), @params);
                factory.Close();
                return result;
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }

        private bool IsHelperRunning()
        {
            try
            {
                if (Mutex.TryOpenExisting(HelperApplicationMutex, out Mutex mutex))
                {
                    mutex.Dispose();
                    return true;
                }

                return false;
            }
            catch (UnauthorizedAccessException)
            {
                // The mutex exists, held by the elevated helper.
                return true;
            }
        }

        /// <summary>
        /// Runs the operation on the target: its value, awaited when it is a task; its exception as
        /// it was thrown.
        /// </summary>
        private static async Task<object> InvokeAsync(MethodInfo operation, object target, object[] @params)
        {
            object returned;
            try
            {
                returned = operation.Invoke(target, @params);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }

            if (returned is Task task)
            {
                await task;
                return task.GetType().GetProperty("Result").GetValue(task);
            }

            return returned;
        }
    }
}
