using System.Threading.Tasks;

namespace PriroBex.Core.Util
{
    public static class TaskExtensions
    {
        /// <summary>Lets a task run on without being awaited; a fault is reported, not lost.</summary>
        public static void Forget(this Task task)
        {
            task.ContinueWith(t => t.Exception.Report(Severity.Warning), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
