/*
 * Checks that the view model built from the OCR module passes captured text unchanged to whichever
 * ITranslatorTextReceiver the container holds.
 */
using System.Threading.Tasks;
using Autofac;
using DeepL.ViewModels.Ocr;
using DeepL.Views.Ocr;
using Xunit;

namespace DeepL.Views.Test
{
  public class ScreenCaptureViewModelTests
  {
    /// <summary>
    /// Records the last text and completes at once, so the await returns with Text already set.
    /// </summary>
    private class TestReceiver : ITranslatorTextReceiver
    {
      public string Text { get; private set; }

      public Task ReceiveTextAsync(string text)
      {
        Text = text;
        return Task.CompletedTask;
      }
    }

    [Fact]
    public async Task SendsTheTextToTheTranslator()
    {
      var receiver = new TestReceiver();
      var builder = new ContainerBuilder();
      builder.RegisterModule<OcrModule>();
      // The module registers no receiver, so without this line the view model cannot be resolved.
      builder.RegisterInstance(receiver).As<ITranslatorTextReceiver>();

      await builder.Build().Resolve<IScreenCaptureViewModel>().SendTextToTranslatorAsync("captured text");

      Assert.Equal("captured text", receiver.Text);
    }
  }
}
