using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Windows.Media.Animation;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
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
    /// Base for plate creators: the openings of the wall as they lie on a plate.
    /// </summary>
    public abstract class BasePlateCreator
    {
        /// <summary>
        /// The windows' contours on the plate's face, grown by the plate's opening offsets of its
        /// zone (as the board and stud creators keep clear of openings).
        /// </summary>
        protected List<List<Vector3>> GetOpeningPoints(PluginInput input, Plate plate, List<Vector3> plateContourPoints)
        {
            return GetOpeningPoints(input, plate, plateContourPoints, WindowType.Window);
        }

        /// <summary>The doors' contours on the plate's face, grown likewise.</summary>
        protected List<List<Vector3>> GetOpeningDoorPoints(PluginInput input, Plate plate, List<Vector3> plateContourPoints)
        {
            return GetOpeningPoints(input, plate, plateContourPoints, WindowType.Door);
        }

        private static List<List<Vector3>> GetOpeningPoints(PluginInput input, Plate plate, List<Vector3> plateContourPoints, WindowType windowType)
        {
            var plane = new Face3(plateContourPoints).Plane;
            return input.ViewModel.General.Openings
                .Where(opening => opening.WindowType == windowType)
                .Select(opening => new OffsetCreator(opening.Contour.Select(plane.ClosestPointTo).ToList(),
                    opening.GetPlateOffsets(plate).Select(offset => -offset).ToList()).GetPoints())
                .ToList();
        }
    }
}
