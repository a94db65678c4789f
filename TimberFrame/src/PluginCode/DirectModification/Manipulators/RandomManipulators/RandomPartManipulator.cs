/*
 * Gives a straight random beam three direct-manipulation handles in the model view: a point handle
 * on each end and a gray segment handle over the whole beam. Ends are stored in local coordinates
 * and converted to global for the handles. Every edit converts the new positions back to local,
 * writes them into the matching entry of the view model's RandomParts list and asks the plugin to
 * update. Highlighting the segment handle also builds a linear dimension whose typed measure can
 * move one or both ends, and deleting an end handle removes the part from RandomParts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.RandomManipulators
{
    public class RandomPartManipulator : Manipulator
    {
        private readonly ViewModelSetup _input;

        /// <summary>
        /// The beam this manipulator was built for; handles carry it in their Tag, while
        /// OnMeasureChanged uses this field directly.
        /// </summary>
        private readonly RandomBeamQ _part;

        /// <summary>
        /// Holds only the most recent dimension manipulator, so the next highlight change can
        /// dispose it before building another.
        /// </summary>
        private LinearDimensionManipulator _dimensions;

        public RandomPartManipulator(ViewModelSetup input, RandomBeamQ part)
        {
            _input = input;
            _part = part;
        }

        protected override void OnInitialize()
        {
            try
            {
                // Both ends are converted once here so the end handles and the segment handle
                // start from the same global points.
                var backSide = _input.MatrixToGlobal.Transform(_part.NegativeEnd);
                var frontSide = _input.MatrixToGlobal.Transform(_part.PositiveEnd);
                CreateNegativeHandlePoint(_part, backSide);
                CreatePositiveHandlePoint(_part, frontSide);
                CreateSegmentHandle(_part, new Segment3(backSide, frontSide));
            }
            catch (Exception)
            {
            }
        }

        private void CreateNegativeHandlePoint(RandomBeamQ randomBeam, Vector3 point)
        {
            try
            {
                // First marks this handle as the beam's start; the positive-end handle below uses
                // Last.
                var pointHandle = HandleInteractor.CreatePointHandle(point, HandleLocationType.First,
                HandleTargetType.Points, HandleCursorType.Translate);
                // The Tag is how the shared event handlers find which beam a handle belongs to.
                pointHandle.Tag = randomBeam;
                pointHandle.Visible = true;
                pointHandle.DragConfiguration.DrawDragDistance = true;
                pointHandle.DragConfiguration.DrawTolerationBehavior = true;
                pointHandle.Events.DragEnded += OnNegativeHandleDragEnded;
                pointHandle.Events.SelectedChanged += OnPointHandleSelected;
                pointHandle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception)
            {
            }
        }

        private void CreatePositiveHandlePoint(RandomBeamQ randomBeam, Vector3 point)
        {
            try
            {
                var pointHandle = HandleInteractor.CreatePointHandle(point, HandleLocationType.Last,
                    HandleTargetType.Points, HandleCursorType.Translate);
                pointHandle.Tag = randomBeam;
                pointHandle.Visible = true;
                pointHandle.DragConfiguration.DrawDragDistance = true;
                pointHandle.DragConfiguration.DrawTolerationBehavior = true;
                pointHandle.Events.DragEnded += OnPositiveHandleDragEnded;
                pointHandle.Events.SelectedChanged += OnPointHandleSelected;
                pointHandle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the tagged beam from RandomParts, refreshes the plugin and returns true; a
        /// sender that is not a point handle tagged with a RandomBeamQ is left alone and false is
        /// returned. Only the two end handles subscribe to this event.
        /// </summary>
        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventargs)
        {
            if (sender is IPointHandle pointHandle)
                if (pointHandle.Tag is RandomBeamQ plate)
                {
                    _input.ViewModel.General.RandomParts.Remove(plate);
                    _input.UpdatePlugin();
                    return true;
                }

            return false;
        }

        private void OnPointHandleSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle pointHandle)
                    if (pointHandle.Tag is RandomBeamQ plate)
                    { }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPointHandleSelected in RandomPartManipulator", ex);
            }
        }

        /// <summary>
        /// Writes only the negative end, taken from the handle's final global location converted to
        /// local. Unlike the segment handle, no minimum drag length is checked, so any finished
        /// drag updates the plugin.
        /// </summary>
        private void OnNegativeHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle pointHandle)
                    if (pointHandle.Tag is RandomBeamQ part)
                    {
                        // IndexOf matches the tagged instance; if the part is no longer in
                        // RandomParts it returns -1, the indexer throws and the error is logged
                        // without any update.
                        var index = _input.ViewModel.General.RandomParts.IndexOf(part);
                        _input.ViewModel.General.RandomParts[index].NegativeEnd =
                            _input.MatrixToLocal.Transform(pointHandle.Location);
                        _input.UpdatePlugin();
                    }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnNegativeHandleDragEnded in RandomPartManipulator", ex);
            }
        }

        /// <summary>
        /// Same steps as the negative-end handler, writing PositiveEnd instead.
        /// </summary>
        private void OnPositiveHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle pointHandle)
                    if (pointHandle.Tag is RandomBeamQ part)
                    {
                        var index = _input.ViewModel.General.RandomParts.IndexOf(part);
                        _input.ViewModel.General.RandomParts[index].PositiveEnd =
                            _input.MatrixToLocal.Transform(pointHandle.Location);
                        _input.UpdatePlugin();
                    }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPositiveHandleDragEnded in RandomPartManipulator", ex);
            }
        }

        private void CreateSegmentHandle(RandomBeamQ randomBeam, Segment3 segment)
        {
            try
            {
                var segmentHandle = HandleInteractor.CreateSegmentHandle(segment, HandleLocationType.Center,
                HandleTargetType.None);

                segmentHandle.Type.Color = HandleColor.Gray;
                segmentHandle.Tag = randomBeam;
                segmentHandle.Snappable = false;
                segmentHandle.DragConfiguration.Snapping.SnapStep = SnapStepType.Coarse;

                segmentHandle.DragConfiguration.DrawDragDistance = false;
                segmentHandle.DragConfiguration.DrawTolerationBehavior = true;

                segmentHandle.KeepsSelection = false;
                // Dragging the segment moves both ends together in OnDragEnded, while highlighting
                // it builds the length dimension.
                segmentHandle.Events.DragEnded += OnDragEnded;
                segmentHandle.Events.HighlightChanged += OnHighlightChanged;
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateSegmentHandle in RandomPartManipulator", ex);
            }
        }

        private void OnDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventArgs)
        {
            try
            {
                // Interrupted drags and translations of 0.5 or less are ignored; for example a
                // translation of length 0.3 returns here and leaves the beam unchanged, while 0.6
                // rewrites both ends.
                if (eventArgs.Interrupted || eventArgs.Translation.Length <= 0.5)
                    return;
                if (sender is ISegmentHandle segmentHandle)
                    if (segmentHandle.Tag is RandomBeamQ part)
                    {
                        var index = _input.ViewModel.General.RandomParts.IndexOf(part);
                        // Both ends are read from the handle's segment after the drag, so they are
                        // rewritten together from the moved segment.
                        _input.ViewModel.General.RandomParts[index].NegativeEnd =
                            _input.MatrixToLocal.Transform(segmentHandle.Segment.NegativeEnd);
                        _input.ViewModel.General.RandomParts[index].PositiveEnd =
                            _input.MatrixToLocal.Transform(segmentHandle.Segment.PositiveEnd);
                        _input.UpdatePlugin();
                    }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnDragEnded in RandomPartManipulator", ex);
            }
        }

        /// <summary>
        /// Each highlight change builds a linear dimension along the segment so the beam length can
        /// be typed in; the one built before is disposed.
        /// </summary>
        private void OnHighlightChanged(IHandle sender, HandleStateEventArgs<bool> eventargs)
        {
            try
            {
                if (sender is ISegmentHandle segmentHandle)
                {
                    // When the beam runs along Z, UnitZ as the dimension direction would lie along
                    // the measured line itself, so UnitY is used instead; any other beam keeps
                    // UnitZ.
                    var normal = segmentHandle.Segment.Direction;
                    var dimensionalDirection = UnitVector3.UnitZ;
                    if (ParallelUnitVector3.ParallelTo(dimensionalDirection, normal))
                    {
                        dimensionalDirection = UnitVector3.UnitY;
                    }

                    _dimensions?.Dispose();
                    var dimensions = ManipulatorFactory.CreateLinearDimensionManipulator(ManipulatorManager, null,
                        segmentHandle.StartPoint, segmentHandle.EndPoint, dimensionalDirection);
                    _dimensions = dimensions;

                    // The segment as it is at this moment is kept in the Tag; OnMeasureChanged
                    // compares against it to tell which end a typed measure moved.
                    dimensions.Tag = segmentHandle.Segment;

                    dimensions.MeasureChanged += OnMeasureChanged;

                    dimensions.Configuration.SnapStep = SnapStepType.None;

                    // Both dimension ends are enabled, so a typed measure may move either end, and
                    // OnMeasureChanged checks each one separately.
                    dimensions.StartPoint.Enabled = true;
                    dimensions.EndPoint.Enabled = true;

                    dimensions.MinOffset = 10;
                    dimensions.MaxOffsetThreshold = 5;
                    dimensions.MaxOffset = 100;

                    dimensions.InputDirection = DimensionInputDirection.Direct;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnHighlightChanged in RandomPartManipulator", ex);
            }
        }

        /// <summary>
        /// Reads the dimension's new segment, compares each end with the segment saved in the Tag
        /// and writes back only the ends that moved more than 0.01. For example, if the end point
        /// moved 250 and the start point 0.004, only PositiveEnd changes.
        /// </summary>
        private void OnMeasureChanged(DimensionManipulatorBase obj)
        {
            try
            {
                var backSide = obj.Segment.NegativeEnd;
                var frontSide = obj.Segment.PositiveEnd;
                if (obj.Tag is Segment3 originalSegment)
                {
                    // The index comes from _part rather than from the Tag, so this handler edits
                    // the beam this manipulator was built for.
                    var index = _input.ViewModel.General.RandomParts.IndexOf(_part);
                    var distanceNeg = backSide.DistanceTo(originalSegment.NegativeEnd);
                    if (distanceNeg > 0.01)
                    {
                        _input.ViewModel.General.RandomParts[index].NegativeEnd = _input.MatrixToLocal.Transform(backSide);
                    }
                    var distancePos = frontSide.DistanceTo(originalSegment.PositiveEnd);
                    if (distancePos > 0.01)
                    {
                        _input.ViewModel.General.RandomParts[index].PositiveEnd =
                            _input.MatrixToLocal.Transform(frontSide);
                    }

                    // UpdatePlugin runs even when neither end passed the 0.01 test.
                    _input.UpdatePlugin();
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnMeasureChanged in RandomPartManipulator", ex);
            }
        }
    }
}
