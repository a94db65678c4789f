/*
 * Wraps a single attribute collection so the UDA window can save and load it as one object.
 */
using System.Collections.ObjectModel;

namespace TimberFrame.PanelCode.SubWindows.UdaWindows.Models
{
    public class SubModel
    {
        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
    }
}
