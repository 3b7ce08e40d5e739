/*
 * Tests the PDF detector resolved from the OCR module. A two-page file yields one text per page in
 * order, the asked languages, its filename and no handle left open on it. A missing file gives a
 * failed result, and a cancelled token gives a cancelled one, in both cases without an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using DeepL.ViewModels.Ocr;
using DeepL.Views.Ocr;
using Xunit;

namespace DeepL.Views.Test
{
  public class PdfTextDetectionTests
  {
    private static readonly CultureInfo[] languages = { new CultureInfo("en") };

    private static IPdfTextDetector CreateDetector()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule<OcrModule>();
      return builder.Build().Resolve<IPdfTextDetector>();
    }

    [DllImport("libc")]
    private static extern int readlink(string path, byte[] buffer, int size);

    // The files this process holds open, read from the links in Linux's /proc/self/fd.
    private static IEnumerable<string> OpenFiles()
    {
      // readlink writes no terminating zero, so its returned count bounds the decode; Math.Max
      // turns its error return of -1 into an empty string.
      var buffer = new byte[4096];
      return Directory.GetFileSystemEntries("/proc/self/fd")
        .Select(link => Encoding.UTF8.GetString(buffer, 0, Math.Max(0, readlink(link, buffer, buffer.Length))))
        .ToList();
    }

    [Fact]
    public async Task DetectsTheTextOfEachPageInPageOrder()
    {
      // The path is relative to the working directory; GetFullPath below makes it comparable with
      // the absolute link targets.
      const string filename = "TestData/two-pages.pdf";

      var result = await CreateDetector().DetectTextFromPdfAsync(filename, languages);

      Assert.True(result.IsSuccess);
      Assert.Equal(new[] { "First page text", "Second page words" }, result.Texts);
      Assert.Equal(2, result.PageCount);
      // The sequence of used languages equals the one asked for.
      Assert.Equal(languages, result.UsedLanguages);
      Assert.Equal(filename, result.Filename);
      // The rendered document is closed, so PDFium no longer holds the file open.
      Assert.DoesNotContain(Path.GetFullPath(filename), OpenFiles());
    }

    [Fact]
    public async Task GivesAFailedResultForAMissingFile_AndACancelledOneForACancelledToken()
    {
      var detector = CreateDetector();

      var missing = await detector.DetectTextFromPdfAsync("TestData/missing.pdf", languages);
      // A missing file is a failure, not a cancellation, and its result keeps the filename as
      // given.
      Assert.False(missing.IsSuccess);
      Assert.False(missing.IsCancelled);
      Assert.Equal("TestData/missing.pdf", missing.Filename);

      // A token cancelled before the call gives IsCancelled without IsSuccess, even for a readable
      // file.
      var cancelled = await detector.DetectTextFromPdfAsync("TestData/two-pages.pdf", languages, new CancellationToken(true));
      Assert.True(cancelled.IsCancelled);
      Assert.False(cancelled.IsSuccess);
    }
  }
}
