/*
 * Holds a list of window frames, created empty in the constructor so that a new instance does not
 * start with a null list.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PanelCode.SubControls.OpeningControls.SubSetting
{
    public class WindowSubSetting
    {
        public List<WindowFrame> WindowFrames { get; set; }

        public WindowSubSetting() : base()
        {
            WindowFrames = new List<WindowFrame>();
        }
    }
}
