using System;
using System.Threading.Tasks;
using System.Windows;
using DeepL.NativeApps.Windows.Texts;
using DeepL.ViewModels.Ocr;
using DeepL.ViewModels.Ocr.Display;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace DeepL.Views.MainWindow
{
  /// <summary>
  /// The translator's window: its source text comes from the screen capture or from a PDF file.
  /// </summary>
  internal partial class MainWindow : ITranslatorTextReceiver
  {
    [NotNull] private readonly IDisplayScreenCaptureView displayScreenCaptureView;
    [NotNull] private readonly IPdfTextDetector pdfTextDetector;
    [NotNull] private readonly Func<IScreenCaptureViewModel> viewModelFactory;

    public MainWindow(
      [NotNull] IDisplayScreenCaptureView displayScreenCaptureView,
      [NotNull] IPdfTextDetector pdfTextDetector,
      [NotNull] Func<IScreenCaptureViewModel> viewModelFactory)
    {
      this.displayScreenCaptureView = displayScreenCaptureView;
      this.pdfTextDetector = pdfTextDetector;
      this.viewModelFactory = viewModelFactory;
      InitializeComponent();
    }

    /// <summary>
    /// Shows the window again as well, since after a successful capture nothing else brings it back.
    /// </summary>
    public Task ReceiveTextAsync(string text)
    {
      return Dispatcher.InvokeAsync(() =>
      {
        SourceTextBox.Text = text;
        Show();
        Activate();
      }).Task;
    }

    private void OnCaptureClick(object sender, RoutedEventArgs e)
    {
      displayScreenCaptureView.Show();
    }

    private async void OnOpenPdfClick(object sender, RoutedEventArgs e)
    {
      var dialog = new OpenFileDialog { Filter = "PDF (*.pdf)|*.pdf" };
      if (dialog.ShowDialog(this) != true)
        return;

      // The screen capture's view model gives the same OCR languages and the same way to the
      // translator.
      var viewModel = viewModelFactory();
      var result = await pdfTextDetector.DetectTextFromPdfAsync(dialog.FileName, viewModel.SeletedOcrLanguages);
      if (result.IsSuccess)
        await viewModel.SendTextToTranslatorAsync(string.Join("\n", result.Texts));
      else
        MessageBox.Show(this, Texts.ocr_pdf_error);
    }
  }
}
