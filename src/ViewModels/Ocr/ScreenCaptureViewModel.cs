/*
 * Connects the screen capture to the rest of the program: it offers every supported OCR language
 * as the selection, forwards recognised text to the translator and writes usage statistics to the
 * log. It keeps no state beyond its three dependencies, so the new instance made for each resolve
 * behaves like any other.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using DeepL.Utilities.Logging;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Ocr
{
  internal class ScreenCaptureViewModel : IScreenCaptureViewModel
  {
    [NotNull] private readonly ISupportedOcrLanguages supportedOcrLanguages;
    [NotNull] private readonly ITranslatorTextReceiver translator;
    [NotNull] private readonly ILogger logger;

    public ScreenCaptureViewModel(
      [NotNull] ISupportedOcrLanguages supportedOcrLanguages,
      [NotNull] ITranslatorTextReceiver translator,
      [NotNull] ILogger logger)
    {
      this.supportedOcrLanguages = supportedOcrLanguages;
      this.translator = translator;
      this.logger = logger;
    }

    /// <summary>
    /// No user choice is stored; the selection is always the full supported list.
    /// </summary>
    public IEnumerable<CultureInfo> SeletedOcrLanguages => supportedOcrLanguages.SupportedLanguages;

    public Task SendTextToTranslatorAsync(string text) => translator.ReceiveTextAsync(text);

    // There is no statistics server here: the log stands in for it.
    public void PublishImageTextDetectionStatistic(int textLength, int imageWidth, int imageHeight, float confidence, CultureInfo usedLanguage)
    {
      // The template's names bind to the arguments in order: 12, 800, 600 gives "12 characters
      // from 800x600 pixels".
      logger.Information(
        "Statistic: image text detected, {TextLength} characters from {ImageWidth}x{ImageHeight} pixels, confidence {Confidence}, language {UsedLanguage}",
        textLength, imageWidth, imageHeight, confidence, usedLanguage);
    }

    public void PublishViewOpenedStatistic()
    {
      logger.Information("Statistic: screen capture view opened");
    }
  }
}
