/*
 * Holds RandomToken settings in an observable list that the constructor creates empty, so Tokens
 * is non-null until reassigned and bound views see changes.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using TimberFrame.DashboardCode.TokenCreators.Models;

namespace TimberFrame.DashboardCode.Controls.SubSettings
{
    public class JsonTokenRandomSetting
    {
        public ObservableCollection<RandomToken> Tokens { get; set; }

        public JsonTokenRandomSetting()
        {
            Tokens = new ObservableCollection<RandomToken>();
        }
    }
}
