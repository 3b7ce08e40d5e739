using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using DeepL.ViewModels.Ocr;
using DeepL.Views.Ocr;
using Xunit;

namespace DeepL.Views.Test
{
  public class PdfTextDetectionTests
  {
    private static readonly CultureInfo[] languages = { new CultureInfo("en") };

    private static IPdfTextDetector CreateDetector()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule<OcrModule>();
      return builder.Build().Resolve<IPdfTextDetector>();
    }

    [Fact]
    public async Task DetectsTheTextOfEachPageInPageOrder()
    {
      const string filename = "TestData/two-pages.pdf";

      var result = await CreateDetector().DetectTextFromPdfAsync(filename, languages);

      Assert.True(result.IsSuccess);
      Assert.Equal(new[] { "First page text", "Second page words" }, result.Texts);
      Assert.Equal(2, result.PageCount);
      Assert.Equal(languages, result.UsedLanguages);
      Assert.Equal(filename, result.Filename);
    }

    [Fact]
    public async Task GivesAFailedResultForAMissingFile_AndACancelledOneForACancelledToken()
    {
      var detector = CreateDetector();

      var missing = await detector.DetectTextFromPdfAsync("TestData/missing.pdf", languages);
      Assert.False(missing.IsSuccess);
      Assert.False(missing.IsCancelled);
      Assert.Equal("TestData/missing.pdf", missing.Filename);

      var cancelled = await detector.DetectTextFromPdfAsync("TestData/two-pages.pdf", languages, new CancellationToken(true));
      Assert.True(cancelled.IsCancelled);
      Assert.False(cancelled.IsSuccess);
    }
  }
}
