
using System.Security.Policy;
using System.Windows.Media.Animation;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Clipper;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateCreators
{
    /// <summary>
    /// Empty abstract base for plate creators; it holds no members, so derived creators share only
    /// the type.
    /// </summary>
    public abstract class BasePlateCreator
    {
    }
}
