/*
 * Input for the UDA window's view model. A null attribute list there is replaced with an empty
 * one.
 */
using System.Collections.ObjectModel;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PanelCode.SubWindows.UdaWindows.Models
{
    public class UdaWindowInput
    {
        public ViewModelSetup Input { get; set; }

        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
    }
}
