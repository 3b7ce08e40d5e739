using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Ocr
{
  /// <summary>
  /// Recognises the text of every page of a PDF file; errors and cancellation come back as a failed
  /// or cancelled result.
  /// </summary>
  public interface IPdfTextDetector
  {
    Task<PdfTextDetectionResult> DetectTextFromPdfAsync([NotNull] string pdfFilename, [NotNull] IEnumerable<CultureInfo> detectionLanguages, CancellationToken cancellationToken = default);
  }
}
