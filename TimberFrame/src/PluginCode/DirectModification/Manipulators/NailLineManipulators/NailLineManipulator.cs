/*
 * Each sub-line's two ends are converted from local panel coordinates to global ones through the
 * setup's matrix, and a segment handle is built between them with the sub-line stored in its Tag.
 * The handles are drawn in the disabled colour and do not snap; their SelectedChanged event goes
 * to OnSegmentSelected, which reads the Tag back and sends that sub-line to the host's nail line
 * sender. The setup and the nail line given at construction are the only state shared by these
 * steps, and errors are logged rather than thrown.
 */
using System;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.NailLineManipulators
{
    /// <summary>
    /// Shows each sub-line of a nail line as a selectable segment; selecting one passes it to the
    /// host.
    /// </summary>
    public class NailLineManipulator : Manipulator
    {
        #region---> Constructors

        /// <inheritdoc />
        public NailLineManipulator(ViewModelSetup input, NailLine nailLine) : base(null)
        {
            _input = input;
            _nailLine = nailLine;
        }

        #endregion

        #region---> Methods

        /// <inheritdoc />
        protected override void OnInitialize()
        {
            try
            {
                // A nail line without sub-lines makes no handles. CreateSegmentHandle catches its
                // own errors, so only a failing transform stops the loop, and later sub-lines then
                // get no handle.
                foreach (var subLine in _nailLine.NailLines)
                {
                    // The sub-line ends are stored in local panel coordinates, while handles are
                    // placed in global coordinates.
                    var negativeEnd = _input.MatrixToGlobal.Transform(subLine.NegativeEnd);
                    var positiveEnd = _input.MatrixToGlobal.Transform(subLine.PositiveEnd);
                    var globalSegment = new Segment3(negativeEnd, positiveEnd);
                    CreateSegmentHandle(globalSegment, subLine);
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in NailLineManipulator", error);
            }
        }

        private void CreateSegmentHandle(Segment3 segment, SingleNailLine nailLine)
        {
            try
            {
                var segmentHandle = HandleInteractor.CreateSegmentHandle(
                    segment,
                    HandleLocationType.Interactor,
                    HandleTargetType.Plane,
                    false,
                    HandleCursorType.Crosshair
                );
                // The Tag is the only link from a handle back to its sub-line when the selection
                // event fires.
                segmentHandle.Tag = nailLine;
                segmentHandle.Type.Color = HandleColor.Disabled;
                // Snapping is off and the colour set to disabled, so the handle acts as a
                // selector.
                segmentHandle.Snappable = false;
                segmentHandle.DragConfiguration.Snapping.SnapStep = Tekla.BIM.DirectManipulation.Services.Toleration.SnapStepType.Foot;
                segmentHandle.DragConfiguration.DrawDragDistance = true;
                segmentHandle.DragConfiguration.DrawTolerationBehavior = true;
                segmentHandle.DragConfiguration.Snapping.SetTolerationBehavior(new Line3());
                segmentHandle.KeepsSelection = false;
                // Every handle shares this one handler, which tells the sub-lines apart by the
                // Tag.
                segmentHandle.Events.SelectedChanged += OnSegmentSelected;
            }
            catch (Exception error)
            {
                this.LogError("Error in CreateSegmentHandle in PolygonSegmentManipulator", error);
            }
        }

        private void OnSegmentSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            // Senders that are not segment handles are ignored.
            if (sender is ISegmentHandle handle)
            {
                // SelectedChanged fires for deselection too; only a selection is passed on.
                if (handle.Selected)
                {
                    var tag = handle.Tag;
                    // A handle whose Tag is not a SingleNailLine sends nothing to the host.
                    if (tag is SingleNailLine sinleLine)
                    {
                        // With no host the call is skipped through the null-conditional.
                        _input.Host?.Invoke<Communicators.Communicator.BritemexTimberFrame_NailLineSender>(
                            m => m.Invoke(sinleLine)
                        );
                    }
                }
            }
        }

        #endregion

        #region---> Properties

        private readonly ViewModelSetup _input;

        private readonly NailLine _nailLine;

        #endregion
    }
}
