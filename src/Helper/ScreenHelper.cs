using System.Drawing;
using System.Windows.Forms;

namespace DeepL.Views.Helper
{
  internal static class ScreenHelper
  {
    /// <summary>
    /// The virtual screen over all monitors, in pixels; its origin is negative when a monitor lies
    /// left of or above the primary one.
    /// </summary>
    public static Rectangle DetermineScreenSize() => SystemInformation.VirtualScreen;
  }
}
