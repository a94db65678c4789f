/*
 * Gathers what a direct-manipulation feature needs for one activation: the plugin's main-window
 * view model, the stored session state, both input polygons in global coordinates, and a local
 * coordinate system along the line between the first two input points. The axes and matrices come
 * from a temporary beam that is inserted along that line, queried and then deleted. UpdatePlugin
 * stores the view model before running the base update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TimberFrame.Framework.BaseDirectModification.Setup;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using TimberFrame.PluginCode.DirectModification.Session;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;

namespace TimberFrame.PluginCode.DirectModification.Base
{
    public class ViewModelSetup : DirectModificationSetup
    {
        
        
        public MainWindowViewModel ViewModel { get; set; }
        public SessionData SessionData { get; set; }

        public Matrix MatrixToLocal { get; }
        public Matrix MatrixToGlobal { get; }
        public CoordinateSystem3 CoordinateSystem { get; set; }
        public UnitVector3 AxisX { get; }

        public UnitVector3 AxisY { get; }

        public UnitVector3 AxisZ { get; }
        
        public List<Vector3> GlobalPoints { get; set; }
        public List<Vector3> GlobalPolygonPoints { get; set; }

        public TimberFrame.Framework.BaseObjects.Casters.PluginCasters Plugin { get; } = new TimberFrame.Framework.BaseObjects.Casters.PluginCasters();


        /// <summary>
        /// Expects at least two inputs and at least two points in the first polygon; with fewer,
        /// the indexing below throws.
        /// </summary>
        public ViewModelSetup(Component component, FeatureActivationEventArgs eventArgs) : base(component, eventArgs)
        {
            ViewModel = GetViewModel();

            var session = new Session.Session(Session);
            var sessionData = session.LoadSession();

            if (sessionData == null)
            {
                sessionData = new SessionData();
            }


            var input = component.GetInput();
            var points = input[0].GetPolygon().ToVector3List();
            var polygonPoints = input[1].GetPolygon().ToVector3List();
            // The zero-sized profile and FRONT rotation make the beam serve only as a carrier for
            // a coordinate system whose X axis follows the line from the first to the second input
            // point.
            var beam = new Beam(points[0].ToPoint(),  points[1].ToPoint())
            {
                Profile = new Profile
                {
                    ProfileString = "0*0"
                },
                Position = new Position()
                {
                    Rotation = Position.RotationEnum.FRONT
                }
            };
            // The beam is inserted so that GetCoordinateSystem can report its axes, and it is
            // deleted at the end of the constructor so it does not stay in the model.
            beam.Insert();
            beam.Select();
            var coordinateSystem = beam.GetCoordinateSystem();
            this.CoordinateSystem = coordinateSystem.ToCoordinateSystem3();
            this.AxisX = coordinateSystem.ToCoordinateSystem3().UnitX;
            this.AxisY = coordinateSystem.ToCoordinateSystem3().UnitY;
            this.AxisZ = coordinateSystem.ToCoordinateSystem3().UnitZ;
            // MatrixToLocal maps global points into the beam system and MatrixToGlobal maps them
            // back, so a point passed through both comes back unchanged.
            this.MatrixToLocal = MatrixFactory.ToCoordinateSystem(coordinateSystem);
            this.MatrixToGlobal = MatrixFactory.FromCoordinateSystem(coordinateSystem);
            SessionData = sessionData;
            GlobalPoints = points;
            GlobalPolygonPoints = polygonPoints;
            beam.Delete();

        }

        private MainWindowViewModel GetViewModel()
        {
            return Component.GetMainWindowViewModel<MainWindowViewModel>();
        }


        public override void UpdatePlugin()
        {
            // The view model line is stored before the base class performs its update.
            Component.AppendLineToDatabase(ViewModel);
            base.UpdatePlugin();
        }
    }
}
