/*
 * The screen capture's view model. It gives the OCR languages to use, how recognised text reaches
 * the translator, and the usage statistics to publish.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Ocr
{
  public interface IScreenCaptureViewModel
  {
    [NotNull] IEnumerable<CultureInfo> SeletedOcrLanguages { get; }

    Task SendTextToTranslatorAsync([NotNull] string text);

    void PublishImageTextDetectionStatistic(int textLength, int imageWidth, int imageHeight, float confidence, [NotNull] CultureInfo usedLanguage);

    void PublishViewOpenedStatistic();
  }
}
