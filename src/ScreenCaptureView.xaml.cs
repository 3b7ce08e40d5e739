/*
 * Shows a full-screen overlay over a snapshot of all screens and lets the user drag a rectangle on
 * it. That region is cropped from the snapshot and sent to text recognition. The snapshot is taken
 * in the constructor and shown as the background; mouse down, move and up build the selection, and
 * releasing the button starts recognition. While recognition runs, translationCancelSource is
 * non-null, which blocks new selections. Recognized non-blank text goes to the view model and
 * closes the window with IsSuccess set; otherwise an error message appears and the user may select
 * again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DeepL.NativeApps.Windows.Texts;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;
using DeepL.ViewModels.Ocr;
using DeepL.Views.Helper;
using DeepL.Views.Ui.Controls;
using JetBrains.Annotations;
using Bitmap = System.Drawing.Bitmap;
using Canvas = System.Windows.Controls.Canvas;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace DeepL.Views.Ocr
{
  internal partial class ScreenCaptureView
  {
    public static double PanelWidth => 240;
    public static double PanelHeight => 40;

    [NotNull] private readonly Bitmap bitmap;
    [NotNull] private readonly IImageTextDetector imageTextDetector;
    [NotNull] private readonly ILogger logger;
    [NotNull] private readonly IScreenCaptureViewModel screenCaptureViewModel;
    /// <summary>
    /// Selection start in screen pixels from the Windows Forms cursor position, used for cropping.
    /// graphicalStartPos holds the same point in this window's WPF coordinates, used for drawing.
    /// </summary>
    [CanBeNull] private Point? selectionStartPos;
    [CanBeNull] private Point? graphicalStartPos;
    [CanBeNull] private Rect? selectedRegion;
    [CanBeNull] private CancellationTokenSource translationCancelSource;
    public bool IsSuccess { get; private set; }

    public ScreenCaptureView(
      [NotNull] IScreenCaptureViewModel viewModel,
      [NotNull] IImageTextDetector imageTextDetector,
      [NotNull] ILogger logger
    )
    {
      this.imageTextDetector = imageTextDetector;
      this.logger = logger;
      screenCaptureViewModel = viewModel;
      bitmap = CaptureAllScreens();
      InitializeComponent();

      var screenRectangle = ScreenHelper.DetermineScreenSize();
      // The window is placed at the virtual screen origin, which is negative when a monitor lies
      // left of or above the primary one, and sized to the whole capture area.
      Left = SystemParameters.VirtualScreenLeft;
      Top = SystemParameters.VirtualScreenTop;
      Width = screenRectangle.Width;
      Height = screenRectangle.Height;

      BackgroundImage.Source = ToBitmapSource(bitmap);
      Loaded += (s, e) =>
      {
        Activate();
        // Subtracting Left and Top offsets the margin by the virtual screen origin. For example,
        // with a monitor starting at x = -1920 the left margin becomes 1940, which puts the panel
        // 20 units into the primary screen.
        SelectingPanel.Margin = new Thickness(
          20 - Left,
          20 - Top,
          20,
          20
        );

        screenCaptureViewModel.PublishViewOpenedStatistic();
      };
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // cancel if running
        translationCancelSource?.Cancel();
        IsSuccess = false;
        Close();
      }

      base.OnKeyDown(e);
    }

    protected override void OnClosed(EventArgs e)
    {
      // The screenshot is only cropped while the view is open.
      bitmap.Dispose();
      base.OnClosed(e);
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      // A new selection is ignored while a recognition is running. Otherwise any earlier error is
      // hidden, and the mouse is captured so that moves and the release still reach this window.
      if (translationCancelSource == null)
      {
        ErrorPanel.Visibility = Visibility.Collapsed;

        var position = System.Windows.Forms.Control.MousePosition;
        selectionStartPos = new Point(position.X, position.Y);
        graphicalStartPos = e.GetPosition(this);
        Mouse.Capture(this);
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      var mousePos = e.GetPosition(this);

      if (SelectingPanel.Visibility == Visibility.Visible)
      {
        // Moves the hint panel to the opposite edge when the pointer comes within 100 units of the
        // top or bottom of the window.
        if (mousePos.Y < 100)
        {
          SelectingPanel.VerticalAlignment = VerticalAlignment.Bottom;
        }
        if (mousePos.Y > (Height - 100))
        {
          SelectingPanel.VerticalAlignment = VerticalAlignment.Top;
        }
      }

      if (!Equals(Mouse.Captured, this))
        return;
      // if selection was not started because of starting in the error panel or selecting panel skip
      if (graphicalStartPos == null)
        return;

      var currentMousePosition = e.GetPosition(this);
      // Compare the current mouse position when the mouse is down to determine the rectangle to draw.
      // Place control at new top left, draw size changed
      var left = Math.Min(graphicalStartPos.Value.X, currentMousePosition.X);
      var top = Math.Min(graphicalStartPos.Value.Y, currentMousePosition.Y);

      // The image is offset by the negated corner, while the border is placed at it. For example,
      // start (300, 200) and pointer (100, 250) give corner (100, 200) and a 200 by 50 border,
      // whichever way the drag goes.
      Canvas.SetLeft(SelectionImage, -left);
      Canvas.SetTop(SelectionImage, -top);
      Canvas.SetLeft(SelectionBorder, left);
      Canvas.SetTop(SelectionBorder, top);

      SelectionBorder.Width = Math.Abs(currentMousePosition.X - graphicalStartPos.Value.X);
      SelectionBorder.Height = Math.Abs(currentMousePosition.Y - graphicalStartPos.Value.Y);
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonUp(e);

      // Only a press that started a selection completes one. Rect orders its two corner points
      // itself, and the release clears both start points and the capture before recognition
      // begins.
      if (!Equals(Mouse.Captured, this) || !selectionStartPos.HasValue)
        return;

      var position = System.Windows.Forms.Control.MousePosition;
      selectedRegion = new Rect(selectionStartPos.Value, new Point(position.X, position.Y));
      selectionStartPos = null;
      graphicalStartPos = null;
      Mouse.Capture(null);

      StartImageTranslationAsync()
        .HandleException(x => logger.Warning("Exception during image text translation {Exception}", x));
    }

    private async Task StartImageTranslationAsync()
    {
      // Nothing happens when there is no selection, a recognition is already running, or the
      // selection is under one pixel wide or high, as a plain click gives.
      if (selectedRegion == null)
        return;
      if (translationCancelSource != null)
        return;
      // a selection smaller than one pixel cannot be cropped
      if (selectedRegion.Value.Width < 1 || selectedRegion.Value.Height < 1)
        return;

      // Setting the source marks recognition as running for the mouse and Escape handlers until
      // the finally block clears it.
      translationCancelSource = new CancellationTokenSource();

      var selectedBitmap = CropBitmap(bitmap, selectedRegion.Value);

      ProcessingPanel.Visibility = Visibility.Visible;
      SelectingPanel.Visibility = Visibility.Collapsed;
      ErrorPanel.Visibility = Visibility.Collapsed;

      PositionInCenterOfSelection(ProcessingPanel);
      PositionInCenterOfSelection(ErrorPanel);

      try
      {
        var token = translationCancelSource.Token;
        // run scan text in different thread
        var result = await Task.Run(() =>
          imageTextDetector.DetectTextFromImageAsync(selectedBitmap, screenCaptureViewModel.SeletedOcrLanguages, token)
        , token).ConfigureAwait(true);

        if (result.IsSuccess)
        {
          var text = string.Join("\n", result.Texts).Trim();
          if (!string.IsNullOrWhiteSpace(text))
          {
            await screenCaptureViewModel.SendTextToTranslatorAsync(text);
            screenCaptureViewModel.PublishImageTextDetectionStatistic(
              text.Length,
              selectedBitmap.Width,
              selectedBitmap.Height,
              result.Confidence,
              result.UsedLanguage
            );
            IsSuccess = true;
            Close();
          }
          else
          {
            ShowErrorMessage(Texts.ocr_screen_capture_error_notext);
          }
        }
        else
        {
          ShowErrorMessage(Texts.ocr_screen_capture_error);
        }
      }
      catch (OperationCanceledException)
      {
        // A cancellation, such as Escape triggers, is passed on without an error message.
        throw;
      }
      catch
      {
        ShowErrorMessage(Texts.ocr_screen_capture_error);
        throw;
      }
      finally
      {
        // Clearing the source allows a new selection; the crop is disposed here because only this
        // method uses it.
        translationCancelSource.Dispose();
        translationCancelSource = null;
        selectedBitmap.Dispose();

        ProcessingPanel.Visibility = Visibility.Hidden;
        SelectingPanel.Visibility = Visibility.Visible;
      }
    }

    private void ShowErrorMessage([NotNull] string text)
    {
      ErrorPanel.Visibility = Visibility.Visible;
      ErrorPanel.Text = text;
    }

    private void PositionInCenterOfSelection([NotNull] System.Windows.Controls.Control control)
    {
      if (SelectionBorder.Width <= 0 || SelectionBorder.Height <= 0)
        return;

      var borderLeft = Canvas.GetLeft(SelectionBorder);
      var borderTop = Canvas.GetTop(SelectionBorder);
      var borderWidth = SelectionBorder.Width;
      var borderHeight = SelectionBorder.Height;

      var centerX = borderLeft + borderWidth / 2;
      var centerY = borderTop + borderHeight / 2;

      var panelLeft = centerX - PanelWidth / 2;
      var panelTop = centerY - PanelHeight / 2;

      // Clamps the panel into the window. For example, a 100 by 20 border at (50, 10) has center
      // (100, 20), giving corner (-20, 0), which clamps to (0, 0).
      panelLeft = Math.Max(
        0,
        Math.Min(
          panelLeft,
          Width - PanelWidth
        )
      );
      panelTop = Math.Max(
        0,
        Math.Min(
          panelTop,
          Height - PanelHeight
        )
      );

      Canvas.SetLeft(control, panelLeft);
      Canvas.SetTop(control, panelTop);
    }

    [NotNull]
    private static Bitmap CaptureAllScreens()
    {
      var screenRectangle = ScreenHelper.DetermineScreenSize();
      // The bitmap spans the whole capture area, and CopyFromScreen copies from the area's origin
      // to pixel (0, 0). As a result, bitmap pixels are screen pixels shifted by that origin.
      var bitmap = new Bitmap(screenRectangle.Width, screenRectangle.Height, PixelFormat.Format32bppArgb);

      using (var g = Graphics.FromImage(bitmap))
      {
        g.CopyFromScreen(screenRectangle.Left, screenRectangle.Top, 0, 0, new System.Drawing.Size(screenRectangle.Width, screenRectangle.Height), CopyPixelOperation.SourceCopy);
        return bitmap;
      }
    }

    [NotNull]
    private Bitmap CropBitmap([NotNull] Bitmap fullBitmap, Rect rect)
    {
      // The selection is in screen pixels, so subtracting the capture origin turns it into
      // snapshot pixels. For example, x = -1800 with origin -1920 reads column 120; the integer
      // casts truncate fractions.
      var screenRectangle = ScreenHelper.DetermineScreenSize();

      var width = (int) rect.Width;
      var height = (int) rect.Height;
      var x = (int) rect.X;
      var y = (int) rect.Y;

      var cropped = new Bitmap(width, height);
      using (var g = Graphics.FromImage(cropped))
      {
        g.DrawImage(fullBitmap, new Rectangle(0, 0, width, height), new Rectangle(x - screenRectangle.Left, y - screenRectangle.Top, width, height), GraphicsUnit.Pixel);
        return cropped;
      }
    }

    // Function to convert a System.Drawing.Bitmap to a WPF BitmapSource
    public static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(Bitmap bitmap)
    {
      // Encodes the bitmap as PNG into memory and decodes it as a WPF image. Freeze makes the
      // image read-only and usable from other threads.
      var memory = new MemoryStream();
      bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
      memory.Seek(0, System.IO.SeekOrigin.Begin);

      var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
      bitmapImage.BeginInit();
      bitmapImage.StreamSource = memory;
      bitmapImage.EndInit();
      bitmapImage.Freeze();

      return bitmapImage;
    }
  }
}
