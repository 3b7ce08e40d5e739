/*
 * Extracts text from a PDF by rendering its pages through the renderer and running a fresh image
 * text detector for each page in parallel. Page results are merged in page order: texts of
 * successful pages are concatenated, and each distinct recognition language is recorded once.
 * Cancellation yields a cancelled result, and any other exception is logged and yields a failed
 * result. In every case the rendered page images are disposed, if rendering returned them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Ocr;
using JetBrains.Annotations;
using Image = System.Drawing.Image;

namespace DeepL.Views.Ocr
{
  internal class PdfTextDetector : IPdfTextDetector
  {
    [NotNull] private readonly IPdfRenderer pdfRenderer;
    [NotNull] private readonly Func<IImageTextDetector> textDetectorFactory;
    [NotNull] private readonly ILogger logger;

    public PdfTextDetector(
      [NotNull] IPdfRenderer pdfRenderer,
      [NotNull] Func<IImageTextDetector> textDetectorFactory,
      [NotNull] ILogger logger
    )
    {
      this.pdfRenderer = pdfRenderer;
      this.textDetectorFactory = textDetectorFactory;
      this.logger = logger;
    }

    public async Task<PdfTextDetectionResult> DetectTextFromPdfAsync(
      [NotNull] string pdfFilename,
      [NotNull] IEnumerable<CultureInfo> detectionLanguages,
      CancellationToken cancellationToken = new CancellationToken()
    )
    {
      IList<Image> images = null;
      try
      {
        cancellationToken.ThrowIfCancellationRequested();
        
        images = await pdfRenderer.RenderPdfAsync(pdfFilename, cancellationToken);

        // detect seperately to parallelize threads
        var allTexts = new List<string>();
        var usedLanguages = new List<CultureInfo>();

        cancellationToken.ThrowIfCancellationRequested();

        // Each page gets its own detector from the factory, so no detector instance is shared
        // between concurrently running tasks. The page index is returned with each result and used
        // below to keep the merged texts in page order.
        var tasks = images.Select((image, index) => Task.Run(async () =>
        {
          var textDetector = textDetectorFactory();
          cancellationToken.ThrowIfCancellationRequested();
          var result = await textDetector.DetectTextFromImageAsync(image, detectionLanguages, cancellationToken);
          return (index, result);
        }, cancellationToken)).ToList();

        var results = await Task.WhenAll(tasks);

        foreach (var result in results.OrderBy(result => result.index))
        {
          // Pages whose detection failed are skipped silently, so a PDF where every page failed
          // still yields a success with no texts and the full page count.
          if (result.result.IsSuccess)
          {
            allTexts.AddRange(result.result.Texts);
            if (!usedLanguages.Contains(result.result.UsedLanguage))
              usedLanguages.Add(result.result.UsedLanguage);
          }
        }

        cancellationToken.ThrowIfCancellationRequested();
        
        return PdfTextDetectionResult.Success(allTexts, images.Count, usedLanguages, pdfFilename);
      }
      catch (OperationCanceledException)
      {
        return PdfTextDetectionResult.Cancelled(pdfFilename);
      }
      catch (System.Exception e)
      {
        logger.Warning("Exception during detecting text from pdf file {File}: {Exception}", pdfFilename, e);
        return PdfTextDetectionResult.Failed(pdfFilename);
      }
      finally
      {
        // Every page task has ended here, so the rendered pages are no longer in use.
        if (images != null)
          foreach (var image in images)
            image.Dispose();
      }
    }
  }
}
