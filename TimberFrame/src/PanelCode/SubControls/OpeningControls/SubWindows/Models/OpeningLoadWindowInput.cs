/*
 * Carries the opening setting and the ViewModelSetup into the opening load window's view model,
 * whose constructor reads Setting.Openings.
 */
using TimberFrame.PanelCode.SubControls.OpeningControls.SubSetting;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Models
{
    public class OpeningLoadWindowInput
    {
        public OpeningSubSetting Setting { get; set; }
        public ViewModelSetup Input { get; set; }
    }

}
