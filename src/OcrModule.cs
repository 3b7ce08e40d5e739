using Autofac;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Experiments;
using DeepL.ViewModels.Ocr;

namespace DeepL.Views.Ocr
{
  /// <summary>
  /// The program's classes that are not WPF types, so that they also load where WPF does not run.
  /// </summary>
  internal class OcrModule : Module
  {
    protected override void Load(ContainerBuilder builder)
    {
      builder.RegisterType<SerilogLogger>().As<ILogger>().SingleInstance();
      // A new detector per resolve: PdfTextDetector asks for one per page.
      builder.RegisterType<TesseractTextDetector>().As<IImageTextDetector>().As<ISupportedOcrLanguages>();
      builder.RegisterType<PdfRenderer>().As<IPdfRenderer>();
      builder.RegisterType<PdfTextDetector>().As<IPdfTextDetector>();
      builder.RegisterType<ScreenCaptureViewModel>().As<IScreenCaptureViewModel>();
      builder.RegisterType<Dna2836>().As<IDna2836>();
    }
  }
}
