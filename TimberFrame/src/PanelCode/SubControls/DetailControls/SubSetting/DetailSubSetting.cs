/*
 * Holds a list of details, created empty, that the detail panel exchanges with its save-and-load
 * panel as a preview or loaded set.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;

namespace TimberFrame.PanelCode.SubControls.DetailControls.SubSetting
{
    public class DetailSubSetting
    {
        public List<Detail> Details { get; set; }

        public DetailSubSetting()
        {
            Details = new List<Detail>();
        }
    }
}
