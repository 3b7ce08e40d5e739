using System;
using System.Threading.Tasks;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.Experiments;
using DeepL.ViewModels.Ocr;
using DeepL.ViewModels.Ocr.Display;
using DeepL.Views.MainWindow;
using JetBrains.Annotations;

namespace DeepL.Views.Ocr
{
  /// <summary>
  /// Opens the modal screen capture once at a time and restores the main window when no text was
  /// sent to the translator.
  /// </summary>
  internal class DisplayScreenCaptureView : IDisplayScreenCaptureView
  {
    [NotNull] private readonly Func<IScreenCaptureViewModel, ScreenCaptureView> viewFactory;
    [NotNull] private readonly Func<IScreenCaptureViewModel> viewModelFactory;
    [NotNull] private readonly Lazy<MainWindow.MainWindow> mainWindow;
    [NotNull] private readonly IDna2836 dna2836;
    [NotNull] private readonly IHaveMainScheduler haveMainScheduler;

    public DisplayScreenCaptureView(
      [NotNull] Func<IScreenCaptureViewModel> viewModelFactory,
      [NotNull] Func<IScreenCaptureViewModel, ScreenCaptureView> viewFactory,
      [NotNull] IDna2836 dna2836,
      [NotNull] Lazy<MainWindow.MainWindow> mainWindow,
      [NotNull] IHaveMainScheduler haveMainScheduler)
    {
      this.viewModelFactory = viewModelFactory;
      this.viewFactory = viewFactory;
      this.mainWindow = mainWindow;
      this.dna2836 = dna2836;
      this.haveMainScheduler = haveMainScheduler;
    }

    /// <summary>
    /// Only read and written inside the main scheduler callback, so a second Show while the dialog
    /// is open returns without opening another.
    /// </summary>
    private bool isShowing;

    public void Show()
    {
      haveMainScheduler.MainScheduler.Schedule(() =>
      {
        // ShowDialog blocks this callback but keeps pumping messages, so a scheduled Show can run
        // here while the first capture is still open.
        if (isShowing)
          return;

        // Set by HideMainWindow only when it really hid the window, so the finally block never
        // shows a window that was hidden before.
        var mainWindowWasShowing = false;
        var success = false;
        try
        {
          isShowing = true;
          HideMainWindow(ref mainWindowWasShowing);

          var viewModel = viewModelFactory();

          var view = viewFactory(viewModel);

          // start modal screen capture view
          view.ShowDialog();

          success = view.IsSuccess;
        }
        finally
        {
          // if the translation was not done, show the main window
          if (!success)
            ShowMainWindow(mainWindowWasShowing);

          isShowing = false;
        }
      });
    }

    /// <summary>
    /// Hides the main window before the capture view takes its screenshot in its constructor, when
    /// the experiment flag asks for it.
    /// </summary>
    private void HideMainWindow(ref bool mainWindowWasShowing)
    {
      if (!dna2836.HideMainWindowDuringScreenCapture)
        return;

      // only hide the main window if it is visible
      if (mainWindow.Value.Visibility != System.Windows.Visibility.Visible)
        return;

      mainWindowWasShowing = true;
      // hide the main window, so that the capture does not take it in its snapshot
      mainWindow.Value.Hide();

      // wait for the max screen refresh rate (ca. 60-70 FPS); this may get the screenshot to late because the translation window takes already some time to start
      Task.Delay(300).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Shows the window again only if this capture hid it and it is still not visible.
    /// </summary>
    private void ShowMainWindow(bool wasShowing)
    {
      if (wasShowing && mainWindow.Value.Visibility != System.Windows.Visibility.Visible)
      {
        mainWindow.Value.Show();
      }
    }
  }
}
