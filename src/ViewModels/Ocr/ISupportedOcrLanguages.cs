/*
 * The languages text recognition offers; the view model takes all of them as its selection.
 */
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Ocr
{
  public interface ISupportedOcrLanguages
  {
    [NotNull] IEnumerable<CultureInfo> SupportedLanguages { get; }
  }
}
