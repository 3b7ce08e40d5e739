using System.Reactive.Concurrency;
using JetBrains.Annotations;

namespace DeepL.Utilities.Scheduling
{
  public interface IHaveMainScheduler
  {
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    [NotNull] IScheduler MainScheduler { get; }
  }
}
