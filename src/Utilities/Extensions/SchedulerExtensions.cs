using System;
using System.Reactive.Concurrency;
using JetBrains.Annotations;

namespace DeepL.Utilities.Extensions
{
  public static class SchedulerExtensions
  {
    // Lets callers schedule an action without importing System.Reactive.Concurrency.
    public static IDisposable Schedule([NotNull] this IScheduler scheduler, [NotNull] Action action) => Scheduler.Schedule(scheduler, action);
  }
}
