/*
 * Holds FrameToken entries in an observable list that the constructor creates empty, so Tokens
 * starts non-null and bound views are notified of additions and removals.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using TimberFrame.DashboardCode.TokenCreators.Models;

namespace TimberFrame.DashboardCode.Controls.SubSettings
{
    public class JsonTokenSetting
    {
        public ObservableCollection<FrameToken> Tokens { get; set; }

        public JsonTokenSetting()
        {
            Tokens = new ObservableCollection<FrameToken>();
        }
    }
}
