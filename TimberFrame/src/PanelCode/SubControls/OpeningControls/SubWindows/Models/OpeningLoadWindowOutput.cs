/*
 * Result of the opening load window: the chosen load option and the openings list taken from the
 * input setting.
 */
using System.Collections.Generic;
using TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.SubWindows.Models
{
    public class OpeningLoadWindowOutput
    {
        public LoadOpeningOption LoadOpeningOption { get; set; }
        public List<Opening> Openings { get; set; }
    }
}
