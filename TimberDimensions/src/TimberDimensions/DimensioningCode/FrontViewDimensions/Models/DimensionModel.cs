/*
 * Carries the assembly, main part, dimensioning plane, coordinate system and assembly dimension
 * setting that front-view dimensioning works with.
 */
using Tekla.Structures.Model;
using Tekla.Structures.ObjectDimensioningModel;

using Tekla.Structures.Geometry3d;
using TimberFrame.DashboardCode.DrawingControls.Models;

namespace TimberDimensions.DimensioningCode.FrontViewDimensions.Models
{
    public class DimensionModel
    {
        public Assembly Assembly { get; set; }
        public Part MainPart { get; set; }
        public DimensioningPlane DimensioningPlane { get; set; }

        public CoordinateSystem CoordinateSystem { get; set; }

        public AssemblyDimensionSetting Setting { get; set; }


        /// <summary>
        /// Setting is filled by LoadSetting on each construction. The other properties stay null
        /// until a caller assigns them.
        /// </summary>
        public DimensionModel()
        {
            Setting = AssemblyDimensionSetting.LoadSetting();
        }
    }

}
