/*
 * Starts the WPF program. It builds an Autofac container from the OCR module and the window-side
 * registrations, then runs the main window it resolves. The App instance itself serves as the
 * UI-thread scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Windows;
using Autofac;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.Ocr;
using DeepL.ViewModels.Ocr.Display;
using DeepL.Views.MainWindow;
using DeepL.Views.Ocr;

namespace DeepL.NativeApps.Windows
{
  internal class App : Application, IHaveMainScheduler
  {
    public IScheduler MainScheduler { get; }

    private App()
    {
      // The scheduler is built on the application's dispatcher, so work scheduled through it runs
      // on the thread that later calls app.Run.
      MainScheduler = new DispatcherScheduler(Dispatcher);
    }

    [STAThread]
    public static void Main()
    {
      var app = new App();

      var builder = new ContainerBuilder();
      builder.RegisterModule<OcrModule>();
      builder.RegisterInstance(app).As<IHaveMainScheduler>();
      // SingleInstance makes the window passed to Run and the receiver that view models send text
      // to the same object.
      builder.RegisterType<MainWindow>().AsSelf().As<ITranslatorTextReceiver>().SingleInstance();
      // Autofac makes the Func<IScreenCaptureViewModel, ScreenCaptureView> and Lazy<MainWindow>
      // that DisplayScreenCaptureView takes; a single instance keeps its isShowing guard.
      builder.RegisterType<ScreenCaptureView>();
      builder.RegisterType<DisplayScreenCaptureView>().As<IDisplayScreenCaptureView>().SingleInstance();

      // The container is disposed only after Run returns, when the application shuts down.
      using var container = builder.Build();
      app.Run(container.Resolve<MainWindow>());
    }
  }
}
