/*
 * Puts two draggable point handles on the two ends of one anchor line and writes the user's edits
 * back into the view model. The stored ends are in local coordinates, so they go through
 * MatrixToGlobal to place the handles, and dragged positions come back through MatrixToLocal.
 * Dragging an end replaces that end, deleting a handle removes the whole line, and selecting the
 * negative-end handle adds two dimension manipulators for typing a distance from the wall's start
 * or end. Every successful edit finishes with _input.UpdatePlugin(), and each step logs and
 * swallows its own exceptions.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.AnchorManipulators
{
    /// <summary>
    /// Represents a manipulator for handling anchor.
    /// </summary>
    /// <remarks>
    /// This class is responsible for initializing and managing the negative handle point manipulator for anchor.
    /// It provides methods for handling the negative handle point manipulator and updating the anchor.
    /// </remarks>
    public class AnchorManipulator : Manipulator
    {
        /// <summary>
        /// Shared setup that all handlers read: transformation matrices, axes, the two
        /// GlobalPoints, the view model and UpdatePlugin.
        /// </summary>
        private readonly ViewModelSetup _input;
        /// <summary>
        /// The line these handles edit; the same instance is stored in each handle's Tag, and the
        /// handlers work from the tag rather than this field.
        /// </summary>
        private readonly AnchorLine _anchorLine;

        /// <summary>
        /// Initializes a new instance of the AnchorManipulator class.
        /// </summary>
        /// <param name="input">The view model <see cref="ViewModelSetup"/>.</param>
        /// <param name="anchorLine">The anchorLine <see cref="AnchorLine"/>.</param>
        public AnchorManipulator(ViewModelSetup input, AnchorLine anchorLine)
            : base(null)
        {
            _input = input;
            _anchorLine = anchorLine;
        }

        /// <summary>
        /// Called when the manipulator is initialized.<br/>
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // Anchor ends are kept in local coordinates, while handles live in global model
                // space.
                Vector3 negativePoint = _anchorLine.NegativeEnd.Transform(_input.MatrixToGlobal);
                Vector3 positivePoint = _anchorLine.PositiveEnd.Transform(_input.MatrixToGlobal);

                // Each create method has its own try/catch, so a failure while building the
                // negative handle is logged there and the positive handle is still created.
                this.CreateNegativeHandlePoint(_anchorLine, negativePoint);
                this.CreatePositiveHandlePoint(_anchorLine, positivePoint);
            }
            catch (Exception exc)
            {
                // Logging here keeps an exception from propagating out of OnInitialize.
                this.LogError("Error in OnInitialize in AnchorManipulator", exc);
            }
        }

        private void CreateNegativeHandlePoint(AnchorLine opening, Tekla.Common.Geometry.Vector3 point)
        {
            try
            {
                IPointHandle handle = this.HandleInteractor.CreatePointHandle(point, HandleLocationType.BottomLeftFront, HandleTargetType.RepresentationBoundingValue, HandleCursorType.Grab);
                // The tag lets the shared handlers recover which anchor line a handle belongs to.
                handle.Tag = opening;
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                // Only the negative handle subscribes OnSelectedChanged, so only selecting this
                // end produces dimension manipulators; both selection handlers run in subscription
                // order.
                handle.Events.DragEnded += this.OnNegativeHandleDragEnded;
                handle.Events.SelectedChanged += this.OnPointHandleSelected;
                handle.Events.DeleteRequested += this.OnDeleteRequested;
                handle.Events.SelectedChanged += this.OnSelectedChanged;
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in AnchorManipulator", exc);
            }
        }

        private void OnSelectedChanged(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    object tag = handle.Tag;
                    if (tag is AnchorLine opening)
                    {
                        //Get cursor point of dimension with zero
                        var point1 = handle.Location;

                        //Global variables for dimension zero from input
                        var lineStart = new Plane3(_input.AxisX, _input.GlobalPoints[0]);

                        // Projects the handle onto the plane through the first global point with
                        // normal AxisX; the segment from the handle to that foot measures the
                        // handle's distance along X from the wall start, e.g. 1200 units.
                        var startPoint2 = DistancePlane3.ClosestPointTo(lineStart, point1);

                        var dimensionStartPlane = new Segment3(point1, startPoint2);

                        // The dimension is drawn offset along -AxisY, with no owning manipulator.
                        var dimension = ManipulatorFactory.CreateDimensionManipulator(ManipulatorManager, null, dimensionStartPlane, -_input.AxisY);
                        dimension.VisibleInputDirection = DimensionInputDirection.All;
                        dimension.MeasureChanged += dim =>
                        {
                            // The typed value, rounded to a whole number, becomes the new X of the
                            // negative end, with Y and Z kept; the positive end is placed 500
                            // further along X. Typing 1234.6 gives NegativeEnd.X 1235 and
                            // PositiveEnd.X 1735.
                            opening.NegativeEnd = new Tekla.Common.Geometry.Vector3(dim.Dimension.Round(0), opening.NegativeEnd.Y, opening.NegativeEnd.Z);
                            var positiveEnd = dim.Dimension.Round(0) + 500;
                            opening.PositiveEnd = new Tekla.Common.Geometry.Vector3(positiveEnd, opening.NegativeEnd.Y, opening.NegativeEnd.Z);
                            // The model is rebuilt after every measure change, not only when
                            // selection ends.
                            _input.UpdatePlugin();
                        };


                        //Global variables for dimension end from input
                        var lineEnd = new Plane3(_input.AxisX, _input.GlobalPoints[1]);

                        // Same construction against the plane through the second global point,
                        // giving the distance from the wall end.
                        var endPoint2 = DistancePlane3.ClosestPointTo(lineEnd, point1);

                        var dimensionEndPlane = new Segment3(point1, endPoint2);

                        var dimensionEnd = ManipulatorFactory.CreateDimensionManipulator(ManipulatorManager, null, dimensionEndPlane, -_input.AxisY);
                        // Only the end side of this dimension accepts input.
                        dimensionEnd.VisibleInputDirection = DimensionInputDirection.End;
                        dimensionEnd.MeasureChanged += dim =>
                        {
                            // Converts a distance from the wall end into X from the wall start: X
                            // = rounded wall length minus the typed value, rounded afterwards.
                            // With length 6000 and 1500 typed, NegativeEnd.X is 4500 and
                            // PositiveEnd.X is 5000.
                            double originalDimension = _input.GlobalPoints[0].DistanceTo(_input.GlobalPoints[1]).Round(0);
                            var endwallX = originalDimension - dim.Dimension;
                            opening.NegativeEnd = new Tekla.Common.Geometry.Vector3(endwallX.Round(0), opening.NegativeEnd.Y, opening.NegativeEnd.Z);
                            var positiveEnd = endwallX.Round(0) + 500;
                            opening.PositiveEnd = new Tekla.Common.Geometry.Vector3(positiveEnd, opening.NegativeEnd.Y, opening.NegativeEnd.Z);
                            _input.UpdatePlugin();
                        };
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure while building the dimensions is logged and the selection change
                // otherwise proceeds.
                this.LogError("Error in OnSelectedChanged in AnchorManipulator", exc);
            }

        }

        private void CreatePositiveHandlePoint(AnchorLine opening, Tekla.Common.Geometry.Vector3 point)
        {
            try
            {
                // This handle has no OnSelectedChanged subscription, so selecting the positive end
                // shows no dimension manipulators.
                IPointHandle handle = this.HandleInteractor.CreatePointHandle(point, HandleLocationType.BottomLeftBack, HandleTargetType.RepresentationBoundingValue, HandleCursorType.Grab);
                handle.Tag = opening;
                handle.Visible = true;
                handle.DragConfiguration.DrawDragDistance = true;
                handle.DragConfiguration.DrawTolerationBehavior = true;
                handle.Events.DragEnded += this.OnPositiveHandleDragEnded;
                handle.Events.SelectedChanged += this.OnPointHandleSelected;
                handle.Events.DeleteRequested += this.OnDeleteRequested;
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnInitialize in AnchorManipulator", exc);
            }
        }

        /// <summary>
        /// Returns true only after the tagged anchor line was removed and the plugin updated; it
        /// returns false when the sender is not a point handle tagged with an AnchorLine or when
        /// either step threw.
        /// </summary>
        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventArgs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    if (handle.Tag is AnchorLine opening)
                    {
                        // Removes the whole line, both ends, by the tagged instance, so deleting
                        // either handle has the same effect.
                        _input.ViewModel.General.AnchorLines.Remove(opening);
                        _input.UpdatePlugin();
                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnDeleteRequested in AnchorManipulator", exc);
            }

            return false;
        }

        private void OnPointHandleSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    object tag = handle.Tag;
                    if (tag is AnchorLine opening)
                    {
                    }
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnPointHandleSelected in AnchorManipulator", exc);
            }
        }

        /// <summary>
        /// Writes the dropped handle position back as the negative end, converted to local
        /// coordinates.
        /// </summary>
        private void OnNegativeHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    // Unlike the dimension path, the full location replaces the end, so Y and Z
                    // change as well as X.
                    if (handle.Tag is AnchorLine opening)
                    {
                        /*Find the index*/
                        var index = _input.ViewModel.General.AnchorLines.IndexOf(opening);

                        /*Change the value*/
                        _input.ViewModel.General.AnchorLines[index].NegativeEnd = handle.Location.Transform(_input.MatrixToLocal);

                        /*Call the plugin to update*/
                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnNegativeHandleDragEnded in AnchorManipulator", exc);
            }
        }
        /// <summary>
        /// Mirror of the negative-end handler that writes PositiveEnd instead; the two ends are not
        /// kept 500 apart on this path.
        /// </summary>
        private void OnPositiveHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    if (handle.Tag is AnchorLine opening)
                    {
                        /*Find the index*/
                        var index = _input.ViewModel.General.AnchorLines.IndexOf(opening);

                        /*Change the value*/
                        _input.ViewModel.General.AnchorLines[index].PositiveEnd = handle.Location.Transform(_input.MatrixToLocal);

                        /*Call the plugin to update*/
                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception exc)
            {
                this.LogError("Error in OnPositiveHandleDragEnded in AnchorManipulator", exc);
            }
        }
    }
}
