// Stand-in for the experiments service, which is not here: it answers for the experiment as if it
// were switched on.
namespace DeepL.ViewModels.Experiments
{
  internal class Dna2836 : IDna2836
  {
    public bool HideMainWindowDuringScreenCapture => true;
  }
}
