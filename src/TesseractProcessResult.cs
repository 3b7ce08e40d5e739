/*
 * Pairs the language tried in one OCR attempt with its mean confidence and resulting page, which
 * is null when processing failed.
 */
using System.Globalization;
using Tesseract;

namespace DeepL.Views.Ocr
{
    internal sealed class TesseractProcessResult
    {
        public float Confidence { get; }
        public CultureInfo Language { get; }
        public Page Page { get; }

        /// <summary>
        /// Success depends only on the page being present, whatever the confidence value holds.
        /// </summary>
        public bool IsSuccessful => Page != null;

        public TesseractProcessResult(float confidence, CultureInfo language, Page page)
        {
            Confidence = confidence;
            Language = language;
            Page = page;
        }
    }
}
