/*
 * Holds a list of detail lines, created empty, that the detail panel exchanges with its
 * save-and-load panel as a preview or loaded set.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;

namespace TimberFrame.PanelCode.SubControls.DetailControls.SubSetting
{
    public class DetailLineSubSetting
    {
        public List<DetailLine> Details { get; set; }


        public DetailLineSubSetting()
        {
            Details = new List<DetailLine>();
        }
    }
}
