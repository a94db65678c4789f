/*
 * Declares an empty settings class whose constructor does nothing.
 */
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.NailLineControls.SubSetting
{
    public class NailLineSubSetting
    {
        public NailLineSubSetting()
        {
        }
    }
}
