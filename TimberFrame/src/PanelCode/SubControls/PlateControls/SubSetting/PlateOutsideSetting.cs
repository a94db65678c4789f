/*
 * Holds the Plate list for the outside setting; a new instance starts with an empty list instead
 * of null.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;

namespace TimberFrame.PanelCode.SubControls.PlateControls.SubSetting
{
    public class PlateOutsideSetting
    {
        public List<Plate> Plates { get; set; }

        public PlateOutsideSetting()
        {
            Plates = new List<Plate>();
        }
    }
}
