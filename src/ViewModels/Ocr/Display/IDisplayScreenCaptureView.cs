namespace DeepL.ViewModels.Ocr.Display
{
  public interface IDisplayScreenCaptureView
  {
    /// <summary>
    /// Opens the screen capture, unless one is open already.
    /// </summary>
    void Show();
  }
}
