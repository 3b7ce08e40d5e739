/*
 * Immutable outcome of one PDF recognition, built only through three factories, so IsSuccess and
 * IsCancelled are never both true. Callers check IsSuccess before reading Texts: MainWindow joins
 * them with newlines only then.
 */
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Ocr
{
  /// <summary>
  /// Result of one PDF detection; a cancelled or failed result carries no texts, no languages and
  /// zero pages.
  /// </summary>
  public sealed class PdfTextDetectionResult
  {
    [NotNull] public IList<string> Texts { get; }
    public int PageCount { get; }
    [NotNull] public IList<CultureInfo> UsedLanguages { get; }
    [NotNull] public string Filename { get; }
    public bool IsSuccess { get; }
    public bool IsCancelled { get; }

    /// <summary>
    /// The constructor is private, so every instance comes from Success, Cancelled or Failed.
    /// </summary>
    private PdfTextDetectionResult(
      [NotNull] IList<string> texts,
      int pageCount,
      [NotNull] IList<CultureInfo> usedLanguages,
      [NotNull] string filename,
      bool isSuccess,
      bool isCancelled)
    {
      Texts = texts;
      PageCount = pageCount;
      UsedLanguages = usedLanguages;
      Filename = filename;
      IsSuccess = isSuccess;
      IsCancelled = isCancelled;
    }

    /// <summary>
    /// Nothing checks that texts has pageCount entries; the tests expect one text per page, in page
    /// order.
    /// </summary>
    public static PdfTextDetectionResult Success(
      [NotNull] IList<string> texts,
      int pageCount,
      [NotNull] IList<CultureInfo> usedLanguages,
      [NotNull] string filename)
    {
      return new PdfTextDetectionResult(texts, pageCount, usedLanguages, filename, true, false);
    }

    public static PdfTextDetectionResult Cancelled([NotNull] string filename)
    {
      // Each call creates new empty lists, so no two results share a list.
      return new PdfTextDetectionResult(new List<string>(), 0, new List<CultureInfo>(), filename, false, true);
    }

    public static PdfTextDetectionResult Failed([NotNull] string filename)
    {
      // Failed has the same empty shape as Cancelled; only IsCancelled being false tells a failure
      // apart.
      return new PdfTextDetectionResult(new List<string>(), 0, new List<CultureInfo>(), filename, false, false);
    }
  }
}
