/*
 * Returned when the UDA window closes with OK: the edited attributes plus those marked by Delete.
 */
using System.Collections.ObjectModel;

namespace TimberFrame.PanelCode.SubWindows.UdaWindows.Models
{
    public class UdaWindowOutput
    {
        public ObservableCollection<UserDefinedAttribute> Attributes { get; set; }
        public ObservableCollection<UserDefinedAttribute> RemovedAttributes { get; set; }
    }
}
