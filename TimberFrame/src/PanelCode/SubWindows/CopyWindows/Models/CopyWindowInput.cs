/*
 * Input for CopyWindowViewModel: the setup supplying the axes and the local/global matrices, plus
 * the single beam or tube to copy.
 */
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;

namespace TimberFrame.PanelCode.SubWindows.CopyWindows.Models
{
    public class CopyWindowInput
    {
        public ViewModelSetup Input { get; set; }
        public IRandomQ RandomQ { get; set; }
    }
}
