/*
 * Fixed English messages shown to the user when screen or PDF text recognition fails or finds
 * nothing.
 */
namespace DeepL.NativeApps.Windows.Texts
{
  /// <summary>
  /// The program's UI strings.
  /// </summary>
  public static class Texts
  {
    public static string ocr_screen_capture_error => "The text could not be recognized. Please try again.";
    public static string ocr_screen_capture_error_notext => "No text was found in the selected area.";
    public static string ocr_pdf_error => "The text of this PDF file could not be recognized.";
  }
}
