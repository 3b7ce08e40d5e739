// Stand-in for the PdfiumViewer package, which no registry here serves: loads and renders a PDF
// through PDFium's own C API, on the native library of bblanchon.PDFium.Linux.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
  public sealed class PdfDocument : IDisposable
  {
    // PDFium is not thread-safe, so every call into it is serialised on this lock.
    private static readonly object pdfiumLock = new object();
    private readonly IntPtr document;

    public int PageCount => PageSizes.Count;

    /// <summary>
    /// Size of each page in points.
    /// </summary>
    public IList<SizeF> PageSizes { get; } = new List<SizeF>();

    static PdfDocument()
    {
      FPDF_InitLibrary();
    }

    private PdfDocument(IntPtr document)
    {
      this.document = document;
      for (var page = 0; page < FPDF_GetPageCount(document); page++)
      {
        FPDF_GetPageSizeByIndex(document, page, out var width, out var height);
        PageSizes.Add(new SizeF((float) width, (float) height));
      }
    }

    public static PdfDocument Load(string path)
    {
      lock (pdfiumLock)
      {
        var document = FPDF_LoadDocument(path, null);
        if (document == IntPtr.Zero)
          throw new IOException($"PDFium could not open {path} (error {FPDF_GetLastError()})");
        return new PdfDocument(document);
      }
    }

    /// <summary>
    /// Draws the page on white into a bitmap of width by height pixels.
    /// </summary>
    public Image Render(int page, float width, float height, PdfRenderFlags flags)
    {
      var pixelWidth = (int) width;
      var pixelHeight = (int) height;
      var image = new Bitmap(pixelWidth, pixelHeight, PixelFormat.Format32bppArgb);
      var data = image.LockBits(new Rectangle(0, 0, pixelWidth, pixelHeight), ImageLockMode.ReadWrite, image.PixelFormat);
      lock (pdfiumLock)
      {
        var pdfPage = FPDF_LoadPage(document, page);
        // Format 4 is BGRA, the memory layout of a 32bppArgb bitmap.
        var pdfBitmap = FPDFBitmap_CreateEx(pixelWidth, pixelHeight, 4, data.Scan0, data.Stride);
        FPDFBitmap_FillRect(pdfBitmap, 0, 0, pixelWidth, pixelHeight, 0xFFFFFFFF);
        FPDF_RenderPageBitmap(pdfBitmap, pdfPage, 0, 0, pixelWidth, pixelHeight, 0, (int) flags);
        FPDFBitmap_Destroy(pdfBitmap);
        FPDF_ClosePage(pdfPage);
      }
      image.UnlockBits(data);
      return image;
    }

    /// <summary>
    /// Closes the document, which releases PDFium's hold on the file.
    /// </summary>
    public void Dispose()
    {
      lock (pdfiumLock)
        FPDF_CloseDocument(document);
    }

    [DllImport("pdfium")]
    private static extern void FPDF_InitLibrary();

    [DllImport("pdfium", CharSet = CharSet.Ansi)]
    private static extern IntPtr FPDF_LoadDocument(string filePath, string password);

    [DllImport("pdfium")]
    private static extern void FPDF_CloseDocument(IntPtr document);

    [DllImport("pdfium")]
    private static extern uint FPDF_GetLastError();

    [DllImport("pdfium")]
    private static extern int FPDF_GetPageCount(IntPtr document);

    [DllImport("pdfium")]
    private static extern int FPDF_GetPageSizeByIndex(IntPtr document, int pageIndex, out double width, out double height);

    [DllImport("pdfium")]
    private static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);

    [DllImport("pdfium")]
    private static extern void FPDF_ClosePage(IntPtr page);

    [DllImport("pdfium")]
    private static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);

    [DllImport("pdfium")]
    private static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);

    [DllImport("pdfium")]
    private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    [DllImport("pdfium")]
    private static extern void FPDFBitmap_Destroy(IntPtr bitmap);
  }
}
