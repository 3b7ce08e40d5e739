using System.IO;
using JetBrains.Annotations;
using Serilog;

namespace DeepL.Utilities.Logging
{
  /// <summary>
  /// Hands each message on to Serilog, which writes it to a daily file in the logs folder under the
  /// working directory.
  /// </summary>
  internal class SerilogLogger : ILogger
  {
    [NotNull] private readonly Serilog.ILogger logger = new LoggerConfiguration()
      .WriteTo.File(Path.Combine("logs", "log-.txt"), rollingInterval: RollingInterval.Day)
      .CreateLogger();

    public void Information(string messageTemplate, params object[] propertyValues)
    {
      logger.Information(messageTemplate, propertyValues);
    }

    public void Warning(string messageTemplate, params object[] propertyValues)
    {
      logger.Warning(messageTemplate, propertyValues);
    }
  }
}
