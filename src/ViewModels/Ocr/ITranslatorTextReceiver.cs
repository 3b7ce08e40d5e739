using System.Threading.Tasks;
using JetBrains.Annotations;

namespace DeepL.ViewModels.Ocr
{
  /// <summary>
  /// The translator that recognised text is sent to.
  /// </summary>
  public interface ITranslatorTextReceiver
  {
    Task ReceiveTextAsync([NotNull] string text);
  }
}
