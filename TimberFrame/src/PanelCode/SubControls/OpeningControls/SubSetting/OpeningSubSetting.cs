/*
 * Holds a list of openings, created empty in the constructor so that a new instance does not start
 * with a null list.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.SubSetting
{
    public class OpeningSubSetting
    {
        public List<Opening> Openings { get; set; }

        public OpeningSubSetting() : base()
        {
            Openings = new List<Opening>();
        }
    }
}
