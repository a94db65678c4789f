/*
 * One tree node: a label, the JSON token it came from (null on roots), its child nodes, and
 * selection and expansion flags.
 */
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace TimberFrame.DashboardCode.SubSettingCreators.Models
{
    public class TreeViewViewModel
    {
        public ObservableCollection<TreeViewViewModel> Items { get; set; }
        public string Name { get; set; }
        public JToken JToken { get; set; }
        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }

        public TreeViewViewModel(string name, JToken jToken)
        {
            Name = name;
            JToken = jToken;
            // Children start empty; the tree creators fill Items as they walk the JSON.
            Items = new ObservableCollection<TreeViewViewModel>();
        }
    }
}
