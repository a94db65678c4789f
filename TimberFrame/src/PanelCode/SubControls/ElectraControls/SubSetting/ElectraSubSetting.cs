/*
 * Holds the list of ElectraMainGroup entries, which the constructor sets to an empty list rather
 * than leaving it null.
 */
#region

using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;

#endregion

namespace TimberFrame.PanelCode.SubControls.ElectraControls.SubSetting;

public class ElectraSubSetting
{
    public List<ElectraMainGroup> MainGroups { get; set; }

    public ElectraSubSetting()
    {
        MainGroups = [];
    }
}
