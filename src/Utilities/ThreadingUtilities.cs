using System;
using System.Threading.Tasks;

namespace Utilities
{
    public static class ThreadingUtilities
    {
        /// <summary>
        /// Runs work on a worker thread; onDone or onError then runs on the main thread.
        /// </summary>
        public static void Run(Action work, Action onDone, Action<Exception> onError)
        {
            var dispatcher = UnityMainThreadDispatcher.Instance();
            Task.Run(work).ContinueWith(task => dispatcher.Enqueue(() =>
            {
                if (task.IsFaulted)
                    onError?.Invoke(task.Exception.InnerException);
                else
                    onDone?.Invoke();
            }));
        }
    }
}
