using System;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Takes the semaphore for the span of a using block:
    /// <c>using (await new AsyncLock(semaphore).LockAsync()) { ... }</c>.
    /// </summary>
    public class AsyncLock
    {
        private readonly AsyncSemaphore _semaphore;

        public AsyncLock(AsyncSemaphore semaphore)
        {
            _semaphore = semaphore;
        }

        public async Task<IDisposable> LockAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            return new Releaser(_semaphore);
        }

        private sealed class Releaser : IDisposable
        {
            private AsyncSemaphore _semaphore;

            public Releaser(AsyncSemaphore semaphore)
            {
                _semaphore = semaphore;
            }

            /// <summary>
            /// Releases once, however often it is called.
            /// </summary>
            public void Dispose()
            {
                _semaphore?.Release();
                _semaphore = null;
            }
        }
    }
}
