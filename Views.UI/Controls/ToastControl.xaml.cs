using System.Windows;

namespace DeepL.Views.Ui.Controls
{
  /// <summary>
  /// A small dark panel that shows a short message.
  /// </summary>
  public partial class ToastControl
  {
    public static readonly DependencyProperty TextProperty =
      DependencyProperty.Register(nameof(Text), typeof(string), typeof(ToastControl), new PropertyMetadata(string.Empty));

    public string Text
    {
      get => (string) GetValue(TextProperty);
      set => SetValue(TextProperty, value);
    }

    public ToastControl()
    {
      InitializeComponent();
    }
  }
}
