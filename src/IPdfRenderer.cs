using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace DeepL.Views.Ocr
{
    // Interface for rendering a pdf-file into an image
    public interface IPdfRenderer
    {
        /// <summary>
        /// Loads a Pdf and render the content as an image
        /// </summary>
        Task<IList<Image>> RenderPdfAsync(string filename, CancellationToken cancellationToken = default);
    }
}
