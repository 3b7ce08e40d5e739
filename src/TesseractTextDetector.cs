using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Ocr;
using Tesseract;

namespace DeepL.Views.Ocr
{
    /// <summary>
    /// Implementation of <see cref="IImageTextDetector"/> based on tesseract. See: https://github.com/tesseract-ocr/tesseract
    /// </summary>
    internal class TesseractTextDetector : IImageTextDetector, IDisposable, ISupportedOcrLanguages
    {
        // Dictionary to map from tesseract file identifier to CultureInfo
        private static readonly IDictionary<string, CultureInfo> supportedLanguagesMap = new Dictionary<string, CultureInfo>
        {
            {"chi_sim", new CultureInfo("zh")},
            {"deu", new CultureInfo("de")},
            {"eng", new CultureInfo("en")},
            {"fra", new CultureInfo("fr")},
            {"jpn", new CultureInfo("ja")},
            {"pol", new CultureInfo("pl")},
            {"rus", new CultureInfo("ru")},
            {"spa", new CultureInfo("es")},
        };

        // Base folder for engine data files
        private const string baseFolder = "./tessdata";
        /// <summary>
        /// Keyed by culture, and holds only the engines that started; a language whose data file
        /// fails to load is left out and never offered to detection.
        /// </summary>
        private readonly IDictionary<CultureInfo, TesseractEngine> engineMap = new Dictionary<CultureInfo, TesseractEngine>();
        private readonly ILogger logger;

        /// <summary>
        /// Lists every configured language, including any whose engine could not be created.
        /// </summary>
        public IEnumerable<CultureInfo> SupportedLanguages => supportedLanguagesMap.Values;

        public TesseractTextDetector(ILogger logger)
        {
            this.logger = logger;
        }

        // Create engines for detecting text from images. We don't want to create them repeatedly, every time we process an image and we need to create them only once
        // when they are needed first time, and we don't know based on start which teseract datafiles can because of eg. wrongly installed language packages
        private void CreateEngines()
        {
            // If the list of created engines is empty, create the engines
            if (!engineMap.Any())
            {
                // Runs only while no engine exists, so if every engine fails the creation is tried
                // again on the next call.
                foreach (var supportedLanguage in supportedLanguagesMap)
                {
                    // A null result from TryCreateEngine leaves the language out instead of
                    // stopping the other languages.
                    if (TryCreateEngine(supportedLanguage.Key) is TesseractEngine engine)
                        engineMap[supportedLanguage.Value] = engine;
                }
            }
        }

        // Try to create the tesseract engine based on the supported language file
        private TesseractEngine TryCreateEngine(string supportedLanguageFile)
        {
            try
            {
                // The language file is looked up under the tessdata folder relative to the working
                // directory.
                return new TesseractEngine(baseFolder, supportedLanguageFile, EngineMode.Default);
            }
            catch (Exception exception)
            {
                // Failure is logged rather than thrown so that one broken language pack does not
                // disable the others.
                logger.Warning("Exception during starting tesseract engine for file {File}: {Exception}", supportedLanguageFile, exception);
                return null;
            }
        }

        public async Task<ImageTextDetectionResult> DetectTextFromImageAsync(Image image, IEnumerable<CultureInfo> detectionLanguages, CancellationToken token = default)
        {
            // Create thread-safe bag to put the Page-Objects from tesseract inside, which we need to dispose later
            var pagePool = new ConcurrentBag<Page>();

            try
            {
                // Create engines if not done yet
                CreateEngines();

                // Start tasks for executing text detection in parallel. Tesseract is not equally good at detecting text of each supported language, so it is necessary to check
                // it multiple times. Because tesseract allows having one engine per language, we create one engine per supported language and we start text processing in parallel.
                // Afterwards we take the result with the highest confidence (which is the only metrics provided by tesseract).
                var processTasks = engineMap
                    .Where(engineMapEntry => detectionLanguages.Contains(engineMapEntry.Key))
                    .Select(engineMapEntry => Task.Run(() =>
                    {
                        // Wir gehen hier davon aus, dass wir bis auf die bereits initialisierten Engines un-interruptable arbeiten können. Daher nicht versuchen Interrupts in der Mitte einer
                        // Datenstruktur-bearbeitung einzubauen, sondern nur auf klar definierte / in sich abgeschlossene Stellen (bspw. wenn der Task gestartet wird)
                        token.ThrowIfCancellationRequested();

                        // Create clone of image to avoid parallel processing operations on same Image-Object
                        Image clonedImage;

                        // Clone is serialised on the shared image because the tasks run in
                        // parallel on the same caller-owned object.
                        lock (image)
                        {
                            clonedImage = (Image) image.Clone();
                        }

                        token.ThrowIfCancellationRequested();

                        // Each task works on its own clone and bitmap and disposes both before
                        // returning; the page stays alive in the bag until the finally block.
                        using (clonedImage)
                        using (var bitmap = new Bitmap(clonedImage))
                        {
                            // Start text processing of the image, get the resulting page
                            var page = ProcessImage(bitmap, engineMapEntry.Value);

                            // A failed run gives a null page, which ends up as a result with
                            // confidence 0 and IsSuccessful false.
                            if (page != null)
                                // If the page exists, put it into the bag of pages to later dispose it
                                pagePool.Add(page);

                            token.ThrowIfCancellationRequested();

                            // Get the current mean confidence of the page
                            var confidence = page?.GetMeanConfidence() ?? 0.0f;

                            token.ThrowIfCancellationRequested();

                            // The page is handed on still undisposed so the best result's text can
                            // be read after all tasks finish.
                            return new TesseractProcessResult(confidence, engineMapEntry.Key, page);
                        }
                    }, token)).ToList();

                // Wait for all tasks to complete, then get all results
                var results = await Task.WhenAll(processTasks);

                // If we have at least one result
                if (results != null && results.Any())
                {
                    // Look for the result with the highest confidence. NOTE: We should not use continuations for the tasks because this makes cancellation harder. Once the task is
                    // started, it will continue to the end. The drawback is, that it is not possible to detect the task with the highest confidence in the continuations.
                    var bestResult = results.Where(x => x.IsSuccessful).OrderByDescending(x => x.Confidence).FirstOrDefault();

                    // Only a result with a page reaches text extraction; with no requested
                    // language that has an engine, the result list is empty and Failed is
                    // returned.
                    if (bestResult is { Page: not null })
                    {
                        // Cancel after finished analysis and before extracting text
                        token.ThrowIfCancellationRequested();

                        // Get the text from the page, return a successful detection result
                        var text = ExtractText(bestResult.Page);
                        // The extracted text is returned as a single-element list; an extraction
                        // error gives an empty string here, not a failure.
                        return ImageTextDetectionResult.Success(new List<string> { text }, bestResult.Language, bestResult.Confidence);
                    }
                }

                return ImageTextDetectionResult.Failed();
            }
            finally
            {
                // Dispose all pages remaining in the page-bag
                foreach (var page in pagePool)
                {
                    // Every page is disposed on every exit path, including cancellation and
                    // exceptions, and the one already read is included.
                    if (!page.IsDisposed)
                        page.Dispose();
                }
            }
        }

        /// <summary>
        /// Process an image by tesseract using a specific engine and return the result
        /// </summary>
        private Page ProcessImage(Bitmap img, TesseractEngine engine)
        {
            try
            {
                return engine.Process(img);
            }
            catch (Exception exception)
            {
                logger.Warning("Exception during processing image in tesseract: {Exception}", exception);
                return null;
            }
        }

        /// <summary>
        /// Extract the text from a tesseracts analyzed page object
        /// </summary>
        private string ExtractText(Page page)
        {
            try
            {
                // Walks the page word by word; a line break is written after the last word of a
                // line and another after the last line of a paragraph, so paragraphs are separated
                // by a blank line.
                using var iterator = page.GetIterator();
                iterator.Begin();

                var textBuffer = new StringBuilder();

                while (true)
                {
                    textBuffer.Append(iterator.GetText(PageIteratorLevel.Word));
                    textBuffer.Append(" ");

                    if (iterator.IsAtFinalOf(PageIteratorLevel.TextLine, PageIteratorLevel.Word))
                        textBuffer.AppendLine();

                    if (!iterator.Next(PageIteratorLevel.TextLine, PageIteratorLevel.Word))
                    {
                        if (iterator.IsAtFinalOf(PageIteratorLevel.Para, PageIteratorLevel.TextLine))
                            textBuffer.AppendLine();

                        // Moves on to the next paragraph, then block, and stops only when the page
                        // has no further element.
                        if (!iterator.Next(PageIteratorLevel.Para, PageIteratorLevel.TextLine) && !iterator.Next(PageIteratorLevel.Block, PageIteratorLevel.Para) && !iterator.Next(PageIteratorLevel.Block))
                            break;
                    }
                }

                // Trim removes the space after the last word and the trailing line breaks.
                return textBuffer.ToString().Trim();
            }
            catch (Exception exception)
            {
                logger.Warning("Exception during extracting text: {Exception}", exception);
                return string.Empty;
            }
        }

        /// <summary>
        /// Releases the engines and empties the map, so a later detection call would create them
        /// again.
        /// </summary>
        public void Dispose()
        {
            foreach (var engine in engineMap)
                engine.Value.Dispose();

            engineMap.Clear();
        }
    }
}
