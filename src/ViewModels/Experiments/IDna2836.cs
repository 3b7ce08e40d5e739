namespace DeepL.ViewModels.Experiments
{
  public interface IDna2836
  {
    /// <summary>
    /// Whether the main window is hidden so that the screen capture does not show it.
    /// </summary>
    bool HideMainWindowDuringScreenCapture { get; }
  }
}
