using Tekla.Structures.Model;
using TimberFrame.PluginCode.Plugin.ViewModels;

namespace TimberFrame.PluginCode.PluginSetup
{
    /// <summary>
    /// What every creator reads: the wall's settings, its picked input in local coordinates and
    /// the component that runs the plug-in.
    /// </summary>
    public class PluginInput
    {
        public MainWindowViewModel ViewModel { get; set; }

        public PickerInput PickerInput { get; set; }

        public Component Component { get; set; }
    }
}
