using System.Threading;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// A semaphore that is waited for without blocking a thread; AsyncLock takes and releases it.
    /// </summary>
    public class AsyncSemaphore
    {
        private readonly SemaphoreSlim _semaphore;

        public AsyncSemaphore(int initialCount)
        {
            _semaphore = new SemaphoreSlim(initialCount);
        }

        public Task WaitAsync()
        {
            return _semaphore.WaitAsync();
        }

        public void Release()
        {
            _semaphore.Release();
        }
    }
}
