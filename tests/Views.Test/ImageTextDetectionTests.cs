/*
 * Tests the image text detector resolved from the OCR module alone, on bitmaps drawn in memory.
 * Two English lines come back as one newline-joined text with English chosen. A language without
 * an engine gives a failed result, a cancelled token throws, and a blank image succeeds with empty
 * text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using DeepL.Views.Ocr;
using Xunit;

namespace DeepL.Views.Test
{
  public class ImageTextDetectionTests
  {
    private static readonly CultureInfo english = new CultureInfo("en");
    private static readonly CultureInfo german = new CultureInfo("de");

    /// <summary>
    /// Each call builds a new container, so each test gets its own detector.
    /// </summary>
    private static IImageTextDetector CreateDetector()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule<OcrModule>();
      return builder.Build().Resolve<IImageTextDetector>();
    }

    private static Bitmap DrawLines(params string[] lines)
    {
      // Each line gets 60 pixels plus 60 for the margins: two lines give 900 by 180, and no lines
      // give a blank 900 by 60.
      var bitmap = new Bitmap(900, 60 + 60 * lines.Length);
      using var graphics = Graphics.FromImage(bitmap);
      using var font = new Font(FontFamily.GenericSansSerif, 40, GraphicsUnit.Pixel);
      // A new Bitmap starts transparent, so the whole image is painted white before the black text
      // is drawn.
      graphics.Clear(Color.White);
      for (var line = 0; line < lines.Length; line++)
        graphics.DrawString(lines[line], font, Brushes.Black, 30, 30 + 60 * line);
      return bitmap;
    }

    [Fact]
    public async Task DetectsTheLinesOfAnEnglishImage()
    {
      using var image = DrawLines("The quick brown fox", "jumps over the lazy dog");

      // English is listed first and German after it, so UsedLanguage shows which of the two the
      // detector picked.
      var result = await CreateDetector().DetectTextFromImageAsync(image, new[] { english, german });

      Assert.True(result.IsSuccess);
      // Both lines arrive in a single text; splitting on newlines and trimming compares them line
      // by line.
      var lines = Assert.Single(result.Texts).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
      Assert.Equal(new[] { "The quick brown fox", "jumps over the lazy dog" }, lines.Select(line => line.Trim()));
      Assert.Equal(english, result.UsedLanguage);
      Assert.True(result.Confidence > 0);
    }

    [Fact]
    public async Task FailsOnlyWhenNoAskedLanguageHasAnEngine_ThrowsWhenCancelled_AndFindsNoTextOnABlankImage()
    {
      var detector = CreateDetector();
      using var text = DrawLines("Some text");
      using var blank = DrawLines();

      // Italian alone yields a result that is not a success, rather than an exception.
      Assert.False((await detector.DetectTextFromImageAsync(text, new[] { new CultureInfo("it") })).IsSuccess);

      // A token cancelled before the call makes this detector throw, whereas the PDF detector
      // returns a cancelled result.
      await Assert.ThrowsAnyAsync<OperationCanceledException>(
        () => detector.DetectTextFromImageAsync(text, new[] { english }, new CancellationToken(true)));

      var blankResult = await detector.DetectTextFromImageAsync(blank, new[] { english });
      Assert.True(blankResult.IsSuccess);
      // The blank image still counts as a success, with exactly one empty text.
      Assert.Equal(string.Empty, Assert.Single(blankResult.Texts));
    }
  }
}
