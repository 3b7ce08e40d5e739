using System;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace DeepL.Utilities.Extensions
{
  public static class TaskExtensions
  {
    /// <summary>
    /// For a task that is not awaited: the handler gets its exception when it faults, and is not
    /// called when it completes or is cancelled.
    /// </summary>
    public static void HandleException([NotNull] this Task task, [NotNull] Action<Exception> handler)
    {
      task.ContinueWith(faulted => handler(faulted.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }
  }
}
