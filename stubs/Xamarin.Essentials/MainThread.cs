// Stand-in for Xamarin.Essentials.MainThread and VersionTracking: work is queued on the Forms
// main thread (the phone's loop) and awaited; the current version is that of the running program.
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Runs work on the main thread: at once when already there, else queued and awaited.
    /// </summary>
    public static class MainThread
    {
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (!Device.IsInvokeRequired)
            {
                return funcTask();
            }

            var done = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }

    /// <summary>
    /// The version of the running program.
    /// </summary>
    public static class VersionTracking
    {
        public static string CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "1.0";
    }
}
