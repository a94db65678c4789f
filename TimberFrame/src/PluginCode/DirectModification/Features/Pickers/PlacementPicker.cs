/*
 * Collects the points for a new frame with a multi-point pick. The first two points give the
 * width, and an optional third gives the height as its distance from the second point. While the
 * user hovers, OnPickTolerated draws a preview box from the current points and the frame depth,
 * with measurements. Picking completes when a third point is picked, or when picking ends with two
 * points. Either way the picker stops, the drawings are cleared and OnPickPointsCompletedEvent
 * receives the width's two ends. Points build up until Reset is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.DirectModification.Features.Pickers
{
    public class PlacementPicker
    {
        private readonly MainWindowViewModel _viewModel;
        /// <summary>
        /// Opened once in the constructor and cleared before each preview and on completion.
        /// </summary>
        public readonly IGraphicsContext Graphics;
        private readonly IPickerService _picker;
        /// <summary>
        /// Replaced with a new list by Reset, not cleared, after a frame is placed.
        /// </summary>
        private List<Vector3> _pickedPoints;
        public event Action<List<Vector3>> OnPickPointsCompletedEvent;
        /// <summary>
        /// Height used only by the preview. It starts at the frame height and is updated while the
        /// third point is hovered. Reset leaves it unchanged.
        /// </summary>
        private double _possibleHeight;
        
        public PlacementPicker(FeatureActivationEventArgs eventArgs, MainWindowViewModel viewModel)
        {
            _viewModel = viewModel;

            Graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            _picker = eventArgs.Connection.Picker;
            _pickedPoints = new List<Vector3>();
            _possibleHeight = _viewModel.General.Frame.Height;
        }

        public void StartPicking(string message)
        {
            try
            {
                // Picked points go to OnPointPicked, ending to OnPickEnding, undo to OnPickUndone
                // and hovering to OnPickTolerated, which draws the preview.
                var config = _picker.StartMultiPick(PickType.PickPoints, new LocalizedString(message),
                    OnPointPicked,
                    OnPickEnding,
                    OnPickUndone,
                    OnPickTolerated);
                // Feedback is shown for snaps to all four toleration kinds: points, faces, objects
                // and lines.
                config.Configuration.TolerationListenerConfiguration.Points =TolerationDefinitionValue.ShowFeedback;
                config.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.ShowFeedback;
                config.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.ShowFeedback;
                config.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.ShowFeedback;
            }
            catch (Exception e)
            {
                this.LogError("Error in StartPicking in PlacementPicker", e);
            }
        }
        
        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                // An interrupted pick only clears the preview, and the picked points are kept.
                if (args.Interrupted)
                {
                    Graphics.Clear();
                    return;
                }
                
                // Ending with two points completes with the frame's current height. Ending with
                // none or one point does nothing.
                if (_pickedPoints.Count == 2)
                {
                    Vector3Extensions.RemoveDuplicates(_pickedPoints, GeometryTolerance.Graphics);
                    _picker.StopPicking();
                    Graphics.Clear();
                    var width = new Segment3(_pickedPoints[0], _pickedPoints[1]);
                    // The points are passed in the order of the segment's ends, not necessarily
                    // the order they were picked.
                    OnPickPointsCompletedEvent?.Invoke(new List<Vector3>(){width.NegativeEnd, width.PositiveEnd});
                }

                // A third point is normally handled at once by OnPointPicked. This branch covers
                // ending while three points are held.
                if (_pickedPoints.Count == 3)
                {
                    Vector3Extensions.RemoveDuplicates(_pickedPoints, GeometryTolerance.Graphics);
                    _picker.StopPicking();
                    Graphics.Clear();
                    var width = new Segment3(_pickedPoints[0], _pickedPoints[1]);
                    // The height is the rounded distance from the second to the third point. For
                    // example, (3000,0,0) to (3000,0,2612.4) gives 2612.
                    _viewModel.General.Frame.Height = DistanceVector3.DistanceTo(_pickedPoints[1], _pickedPoints[2]).Round();
                    OnPickPointsCompletedEvent?.Invoke(new List<Vector3>(){width.NegativeEnd, width.PositiveEnd});
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickEnding in PlacementPicker", e);
            }
        }

        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            try
            {
                var pickedPoint = args.Point.BehavedPoint;
                _pickedPoints.Add(pickedPoint);
                
                // The third point completes placement right away, without waiting for the user to
                // end picking.
                if (_pickedPoints.Count == 3)
                {
                    Vector3Extensions.RemoveDuplicates(_pickedPoints, GeometryTolerance.Graphics);
                    _picker.StopPicking();
                    Graphics.Clear();
                    var width = new Segment3(_pickedPoints[0], _pickedPoints[1]);
                    // The height is written into the shared view model, so CreateFeature reads
                    // this value when it builds the frame's rectangle.
                    _viewModel.General.Frame.Height = DistanceVector3.DistanceTo(_pickedPoints[1], _pickedPoints[2]).Round();
                    OnPickPointsCompletedEvent?.Invoke(new List<Vector3>(){width.NegativeEnd, width.PositiveEnd});
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPointPicked in PlacementPicker",e);
            }
        }

        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            try
            {
                // Undo drops the last picked point and does nothing when no point is held.
                if (_pickedPoints.Count > 0)
                {
                    Graphics.Clear();
                    _pickedPoints.RemoveAt(_pickedPoints.Count - 1);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickUndone in PlacementPicker",e);
            }
        }
        
            private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
                try
                {
                    Graphics.Clear();
                    // The preview follows the snapped position of the hovered point.
                    var point = args.SnappedPoint.SnappedPoint.Point;

                    if (_pickedPoints.Count > 0)
                    {

                        if (_pickedPoints.Count > 0)
                        {
                            
                            // With one point held, the width runs from the first point to the
                            // hovered point.
                            var width = new Segment3(_pickedPoints.First(), point);
                            // With two points held, the width is fixed, and the hovered point,
                            // with its Z rounded, sets the preview height.
                            if (_pickedPoints.Count == 2)
                            {
                                point = new Vector3(point.X, point.Y, ExtendDouble.Round(point.Z));
                                var height = DistanceVector3.DistanceTo(_pickedPoints[1], point);
                                _possibleHeight = ExtendDouble.Round(height);
                                width = new Segment3(_pickedPoints[0], _pickedPoints[1]);
                            }
                            // The preview rectangle uses the same corner order as CreateFeature:
                            // bottom start, bottom end, top end, top start.
                            var heightt = width.Translate(_possibleHeight * UnitVector3.UnitZ);

                            var pointss = new List<Vector3>
                            {
                                width.NegativeEnd,
                                width.PositiveEnd,
                                heightt.PositiveEnd,
                                heightt.NegativeEnd,
                            };

                            // The box depth is the full frame move value. The back face is the
                            // front face shifted by that amount against the front face's normal.
                            var moveValue = _viewModel.General.GetMoveValueFullFrame();
                            var normal = new Face3(pointss).Normal;
                            var frontPoints = pointss 
                            ;
                            var backPoints = ExtendVector3List.Translate(pointss, -moveValue * normal);
                            // Each side face joins one edge of the front face to the matching edge
                            // of the back face by corner index.
                            var bottomPoints = new List<Vector3>
                            {
                                frontPoints[0],
                                frontPoints[3], 
                                backPoints[3],
                                backPoints[0]
                            };
                            var topPoints = new List<Vector3>
                            {
                                frontPoints[1], 
                                frontPoints[2], 
                                backPoints[2],
                                backPoints[1]
                            };
                            var leftPoints = new List<Vector3>
                            {
                               frontPoints[3], 
                               frontPoints[2], 
                               backPoints[2], 
                               backPoints[3]
                            };
                            var rightPoints = new List<Vector3>
                            {
                               frontPoints[0], 
                               frontPoints[1], 
                               backPoints[1], 
                               backPoints[0]
                            };
                            

                            Graphics.DrawMesh(frontPoints);
                            Graphics.DrawMesh(backPoints);
                            Graphics.DrawMesh(bottomPoints);
                            Graphics.DrawMesh(topPoints);
                            Graphics.DrawMesh(leftPoints);
                            Graphics.DrawMesh(rightPoints);
                            Graphics.DrawLine(width);
                            AdvancedGraphicFactory.DrawMeasurement(Graphics, width);

                            // The height measurement is drawn only while the third point is being
                            // hovered.
                            if (_pickedPoints.Count == 2)
                            {
                                var height2 = new Segment3(_pickedPoints[1], point);
                                AdvancedGraphicFactory.DrawMeasurement(Graphics, height2);
                            }
                        }
                    }
                }
                catch (Exception )
                {
                }
        }

        public void StopPicking()
        {
            _picker.StopPicking();
        }
        
        /// <summary>
        /// Only the points are reset, and the picker and its graphics context stay in use for the
        /// next StartPicking.
        /// </summary>
        public void Reset()
        {
            _pickedPoints = new List<Vector3>();
        }
    }
}
