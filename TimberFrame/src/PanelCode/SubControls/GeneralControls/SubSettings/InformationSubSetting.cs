/*
 * Holder for an RcValue collection that is passed through the save and load panel.
 */
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models;

namespace TimberFrame.PanelCode.SubControls.GeneralControls.SubSettings
{
    public class InformationSubSetting
    {
        public System.Collections.ObjectModel.ObservableCollection<RcValue> RcValues { get; set; }
    }
}
