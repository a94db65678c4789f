/*
 * Result that CopyWindowViewModel.OK passes to Window.Close, holding new beam copies and new tube
 * copies; the constructor creates both lists empty, so a fresh instance holds no null list.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;

namespace TimberFrame.PanelCode.SubWindows.CopyWindows.Models
{
    public class CopyWindowOutput
    {
        public List<RandomBeamQ> RandomBeams { get; set; }
        public List<ElectraRandomTubeQ> ElectraBeams { get; set; }
        public CopyWindowOutput()
        {
            RandomBeams = new List<RandomBeamQ>();
            ElectraBeams = new List<ElectraRandomTubeQ>();
        }
    }
}
