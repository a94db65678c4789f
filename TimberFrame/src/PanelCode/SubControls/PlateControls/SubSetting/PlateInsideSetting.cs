/*
 * Holds the Plate list for the inside setting; the constructor gives each new instance an empty,
 * non-null list.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;

namespace TimberFrame.PanelCode.SubControls.PlateControls.SubSetting
{
    public class PlateInsideSetting
    {
        public List<Plate> Plates { get; set; }

        public PlateInsideSetting()
        {
            Plates = new List<Plate>();
        }
    }
}
