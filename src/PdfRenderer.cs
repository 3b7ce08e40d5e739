/*
 * Renders every page of a PDF file to an image on a thread-pool task, checking the cancellation
 * token before loading, before each page and after the last one.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PdfiumViewer;
using Image = System.Drawing.Image;

namespace DeepL.Views.Ocr
{
  internal class PdfRenderer : IPdfRenderer
  {
    public Task<IList<Image>> RenderPdfAsync([NotNull] string filename, CancellationToken cancellationToken = default)
    {
      return Task.Run<IList<Image>>(() =>
      {
        var images = new List<Image>();
        cancellationToken.ThrowIfCancellationRequested();

        // The document is disposed when the task ends, but the rendered images outlive it and
        // belong to the caller.
        using var document = PdfDocument.Load(filename);

        // render document
        for (var page = 0; page < document.PageCount; page++)
        {
          var pageSize = document.PageSizes[page];
          cancellationToken.ThrowIfCancellationRequested();
          var image = document.Render(
            page,
            pageSize.Width,
            pageSize.Height,
            PdfRenderFlags.LcdText);

          images.Add(image);
        }

        cancellationToken.ThrowIfCancellationRequested();
        return images;
      }, cancellationToken);
    }
  }
}
