using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace DeepL.Views.Ocr
{
    /// <summary>
    /// Implementations return a Failed result rather than throwing when no text is found;
    /// cancellation is surfaced through the token.
    /// </summary>
    public interface IImageTextDetector
    {
        /// <summary>
        /// Common Interface for using any possible OCR text recognition method to analyze an image and
        /// return it's content
        /// The image should already be cleaned and prepared by the cleaning up task.
        /// </summary>

        Task<ImageTextDetectionResult> DetectTextFromImageAsync(Image image, IEnumerable<CultureInfo> detectionLanguages, CancellationToken cancellationToken = default);
    }
}
