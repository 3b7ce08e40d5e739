/*
 * Carries the outcome of one image text recognition: the recognized texts, the language used, a
 * success flag and a confidence. The static Success and Failed helpers build the two forms.
 */
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;

namespace DeepL.Views.Ocr
{
  public sealed class ImageTextDetectionResult
  {
    [NotNull] public IList<string> Texts { get; }
    [NotNull] public CultureInfo UsedLanguage { get; }
    public bool IsSuccess { get; }
    public float Confidence { get; }

    public ImageTextDetectionResult(
      [NotNull] IList<string> texts,
      [NotNull] CultureInfo usedLanguage,
      bool isSuccess,
      float confidence)
    {
      Texts = texts;
      UsedLanguage = usedLanguage;
      IsSuccess = isSuccess;
      Confidence = confidence;
    }

    public static ImageTextDetectionResult Success(
      [NotNull] IList<string> texts,
      [NotNull] CultureInfo usedLanguage,
      float confidence)
    {
      return new ImageTextDetectionResult(texts, usedLanguage, true, confidence);
    }

    /// <summary>
    /// A failure carries an empty text list, the invariant culture and zero confidence, so callers
    /// can read Texts without a null check.
    /// </summary>
    public static ImageTextDetectionResult Failed()
    {
      return new ImageTextDetectionResult(new List<string>(), CultureInfo.InvariantCulture, false, 0.0f);
    }
  }
}
