/*
 * Exposes the front view dimensioning through MEF as an IObjectDimensioningPlugin under the
 * DimensioningType "TekniqTimberFrameDimension". CreateObjectDimensioningModel switches the model
 * work plane to the first projection plane, finds the dimensioned assembly, and lets
 * FrontViewDimension fill a DimensioningPlane, which it returns inside a new
 * ObjectDimensioningModel. The user's work plane is saved first and restored in finally on every
 * path.
 */
using Tekla.Structures.ObjectDimensioningModel;
using Tekla.Structures.Model;
using Tekla.Structures.ObjectDimensioningPluginInterface;
using TimberDimensions.DimensioningCode.FrontViewDimensions.Models;
using TimberFrame.Framework.BaseExtensions.Collectors;
using TimberFrame.Framework.BaseExtensions;
using System.ComponentModel.Composition;
using Fusion;
using System;
using System.Linq;
using Britemex.Logger;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberDimensions.DimensioningCode.FrontViewDimensions
{
    [Export(typeof(IObjectDimensioningPlugin))]
    [ExportMetadata("DimensioningType", "TekniqTimberFrameDimension")]
    public class FrontViewDimensionPlugin : IObjectDimensioningPlugin
    {
        /// <summary>
        /// Create the dimensions on the front side of the assembly.
        /// </summary>
        /// <param name="mainPartId"></param>
        /// <param name="projectionRule"></param>
        /// <param name="ruleName"></param>
        public ObjectDimensioningModel CreateObjectDimensioningModel(int mainPartId, ObjectProjectionRule projectionRule, string ruleName)
        {
            var dimensioningModel = new ObjectDimensioningModel();
            
            var model = new Model();
            // Captured before any change, so finally can restore it even when the method returns
            // early or throws.
            var oldWorkPlane = model.GetWorkPlaneHandler().GetCurrentTransformationPlane();

            try
            {
                // The logger is only activated when some Fusion feature has a host; otherwise that
                // step is skipped.
                var host = Fusion.App.Current.Features.FirstOrDefault(feature => feature.Host != null)?.Host;
                if (host != null)
                {
                    host.ActivateLogger("FrontViewDimensionPlugin");
                }
                this.LogInfo("test");
                //Set workplane
                var workPlane = projectionRule.Planes[0].Plane.GetCoordinateSystem();
                model.SetWorkPlane(workPlane);

                var assembly = TimberFrame.Framework.BaseExtensions.ExtendMainPartId.GetDimensionedAssembly(mainPartId);
                if (assembly == null)
                {
                    this.LogError("No assembly could be found in FrontViewDimensionPlugin");
                    // Returns null rather than an empty model; the finally block still restores
                    // the work plane.
                    return null;
                }
                //Gets primary
                DimensioningPlane dimensioningPlane = new DimensioningPlane(projectionRule.Planes[0]);
                var primaryPart = assembly.GetMainPart();
                primaryPart.Select();
                // Dimensions are made only for a beam main part; otherwise the plane is still
                // added, empty.
                if (primaryPart is Beam part)
                {
                    var coordinateSystem = primaryPart.GetCoordinateSystem();

                    var dimensionModel = new DimensionModel()
                    {
                        Assembly = assembly,
                        MainPart = part,
                        CoordinateSystem = coordinateSystem,
                        DimensioningPlane = dimensioningPlane
                    };
                    new FrontViewDimension(dimensionModel).Create();
                }
                dimensioningModel.DimensionedPlanes.Add(dimensioningPlane);
            }
            catch (System.Exception exception)
            {
                // After an exception the returned model may lack the dimensioning plane, because
                // the Add at the end of the try is skipped when an earlier step fails.
                this.LogError("Error in CreateObjectDimensioningModel in FrontViewDimensionPlugin",exception);
            }
            finally
            {
                // Reset the work plane to what the user had selected before this method got called
                model.GetWorkPlaneHandler().SetCurrentTransformationPlane(oldWorkPlane);
            }
            
            return  dimensioningModel;

        }

        
    }
}
