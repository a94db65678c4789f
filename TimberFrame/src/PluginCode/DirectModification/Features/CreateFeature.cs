/*
 * Places new timber frame components from picked points. The picker reports the two ends of the
 * frame's width. The handler then builds the component input: the two positions and a polygon. The
 * polygon is the upright rectangle over the width at the frame height, or the view model's stored
 * contour mapped to global coordinates when that contour differs from the rectangle. After a
 * successful insert it writes the view model to the database, modifies the component, commits, and
 * restarts picking so that frames can be placed one after another.
 */
using Fusion;
using Tekla.BIM.DirectManipulation.Features;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Features.Pickers;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using System.Linq;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;

namespace TimberFrame.PluginCode.DirectModification.Features
{
    public class CreateFeature : DirectManipulationFeature
    {
        private MainWindowViewModel _viewModel;
        /// <summary>
        /// The number and name must match those of the Component built in OnActivated, or the
        /// create command would not activate this feature for it.
        /// </summary>
        private readonly ObjectTypeDescription _objectDescription = new ObjectTypeDescription(-100000, "Britemex_Timber_Frame");
        
        protected override ActivationDefinitionCollection<FeatureActivationDefinition> GetActivationDefinitions()
        {
            return new ActivationDefinitionCollection<FeatureActivationDefinition>
            {
                FeatureActivationDefinition.RequireCreateCommand(_objectDescription)
            };
        }
        
        protected override void OnActivated(FeatureActivationEventArgs eventArgs)
        {
            try
            {
                // Uses the host of the first feature that has one; with no host, the logger is not
                // activated and placement still goes on.
                var host = App.Current.Features.FirstOrDefault(feature => feature.Host != null)?.Host; ;
                host?.ActivateLogger("Britemex_Timber_Frame");
                var plugin = new Component
                {
                    Name = "Britemex_Timber_Frame",
                    Number = -100000
                };
                // If no view model is stored for the plugin, a fresh one is built and validated,
                // so the picker and the input below get usable defaults.
                _viewModel = plugin.GetMainWindowViewModel<MainWindowViewModel>();
                if (_viewModel == null)
                {
                    _viewModel = new MainWindowViewModel();
                    _viewModel.Validate();
                }

                var picker = new PlacementPicker(eventArgs, _viewModel);
                // Runs once for each completed pick; points holds the width's two ends in the
                // order the picker takes from its segment.
                picker.OnPickPointsCompletedEvent += (List<Vector3> points) =>
                    {
                        var inputs = new ComponentInput();
                        var width = new Segment3(points[0], points[1]);
                        // The top edge is the width lifted along global Z by the frame height. For
                        // example, a width from (0,0,0) to (3000,0,0) with height 2600 gives a top
                        // edge from (0,0,2600) to (3000,0,2600), and the list runs bottom start,
                        // bottom end, top end, top start.
                        var height = width.Translate(_viewModel.General.Frame.Height * UnitVector3.UnitZ);
                        var pointsList = new List<Vector3>
                        {
                            width.NegativeEnd,
                            width.PositiveEnd,
                            height.PositiveEnd,
                            height.NegativeEnd,
                        };
                        inputs.AddTwoInputPositions(points[0].ToPoint(), points[1].ToPoint());
                        if (_viewModel.General.PolygonGeometry != null && _viewModel.General.PolygonGeometry.PolygonContour.Any())
                        {
                            // The stored contour is held relative to the frame, so it is mapped
                            // into global coordinates with the system built from the picked
                            // points.
                            var matrix = GetMatrixToGlobal(points);
                            var sizeContourPointsAfterFirstTransform = _viewModel.General.PolygonGeometry.PolygonContour.Select(s => ExtendVector3List.Transform(matrix, s)).ToList();
                            // When the mapped contour matches the plain rectangle within the
                            // tolerance of AreListsEqual, the rectangle is used instead.
                            if (!AreListsEqual(pointsList, sizeContourPointsAfterFirstTransform))
                            {
                                inputs.AddInputPolygon(new Polygon(){Points = sizeContourPointsAfterFirstTransform.ToPointArrayList()});
                            }
                            else
                            {
                                inputs.AddInputPolygon(new Polygon(){Points = pointsList.ToPointArrayList()});
                            }
                        }else
                            inputs.AddInputPolygon(new Polygon(){Points =pointsList.ToPointArrayList()});
                        plugin.SetComponentInput(inputs);
                        
                        // If Insert returns false, the database is not updated and picking is not
                        // restarted.
                        if (plugin.Insert())
                        {
                            plugin.UpdateDatabase(_viewModel);
                            plugin.Modify();
                            new Tekla.Structures.Model.Model().CommitChanges();
                            // Reset empties the picked points so the next frame starts from zero
                            // points, while this handler stays subscribed.
                            picker.Reset();
                            picker.StartPicking("Kies 2 of drie punten voor de frame afmetingen.");
                        }
                        
                    }
                ;

                picker.StartPicking("Kies 2 of drie punten voor de frame afmetingen.");
            }
            catch (Exception e)
            {
                this.LogError("Error in OnActivated in CreateFeature", e);
            }
        }

        /// <summary>
        /// Builds the transform by briefly inserting a zero-size beam between the two points,
        /// reading its coordinate system, and deleting it again. Each call changes the model in
        /// this way.
        /// </summary>
        private Matrix GetMatrixToGlobal(List<Vector3> points)
        {
            var beam = new Beam(points[0].ToPoint(), points[1].ToPoint())
            {
                Profile = new Profile()
                {
                    ProfileString = "0*0"
                },
                Position = new Position()
                {
                    Rotation = Position.RotationEnum.FRONT
                }
            };
            
            beam.Insert();
            // Select reloads the inserted beam from the model before its coordinate system is
            // read.
            beam.Select();
            var viewModelCoordinateSystem = beam.GetCoordinateSystem();
            var toGlobalMatrix = MatrixFactory.FromCoordinateSystem(viewModelCoordinateSystem);
            beam.Delete();

            return toGlobalMatrix;
        }
        
        protected override void OnRefreshSuggested(FeatureActivationEventArgs eventArgs)
        {
        }
        
        /// <summary>
        /// Compares the lists point by point, in order, after rounding each coordinate to a whole
        /// unit. A difference of up to 1 on any axis still counts as equal. For example, X values
        /// of 1000.4 and 1001.6 round to 1000 and 1002, a difference of 2, so the lists differ.
        /// </summary>
        private bool AreListsEqual(List<Vector3> list1, List<Vector3> list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }

            for (var i = 0; i < list1.Count; i++)
            {
                if (Math.Abs(Math.Round(list1[i].X) - Math.Round(list2[i].X)) > 1 || //Should not be bigger than 1 enabling snapping to if smaller than 1 mm
                    Math.Abs(Math.Round(list1[i].Y) - Math.Round(list2[i].Y)) > 1 ||
                    Math.Abs(Math.Round(list1[i].Z) - Math.Round(list2[i].Z)) > 1)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
