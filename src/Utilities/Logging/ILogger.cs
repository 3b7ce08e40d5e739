/*
 * Logging with message templates whose named holes are filled from propertyValues in order.
 */
using JetBrains.Annotations;

namespace DeepL.Utilities.Logging
{
  public interface ILogger
  {
    void Information([NotNull] string messageTemplate, params object[] propertyValues);

    void Warning([NotNull] string messageTemplate, params object[] propertyValues);
  }
}
