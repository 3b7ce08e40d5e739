// Stand-in for the PdfiumViewer package, which no registry here serves: the render flags that the
// program uses, with PDFium's own values.
using System;

namespace PdfiumViewer
{
  [Flags]
  public enum PdfRenderFlags
  {
    LcdText = 0x02
  }
}
