/*
 * Places one draggable point handle on an opening, at the opening's center in global coordinates
 * shifted 50 units along the Y axis. When a drag ends, the handle location is shifted back by the
 * same 50 and projected onto a plane through the first global input point. The projected point is
 * stored in local coordinates as the opening's new center. For windows the top level is also
 * shifted by the vertical movement. A delete request removes the opening from the view model list.
 * A drag or a delete ends with a plugin update.
 */
using System;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators
{
    public class OpeningManipulator : Manipulator
    {
        #region----> Constructors

        /// <inheritdoc />
        public OpeningManipulator(ViewModelSetup input, Opening opening) : base(null)
        {
            _input = input;
            _opening = opening;
            // Plane with AxisY as its normal through the first global input point; dragged centers
            // are projected onto it so the opening stays in that plane.
            _baseLine = new Plane3(input.AxisY, _input.GlobalPoints[0]);
        }

        #endregion

        #region---> Methods

        /// <inheritdoc />
        protected override void OnInitialize()
        {
            try
            {
                var globalPoint = _input.MatrixToGlobal.Transform(_opening.CenterPoint);
                // The 50-unit offset along Y lifts the handle off the opening; the drag handler
                // subtracts the same 50, so the two values must stay equal.
                globalPoint += 50 * _input.AxisY;

                CreateNegativeHandlePoint(_opening, globalPoint);
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in OpeningManipulator", error);
            }
        }

        private void CreateNegativeHandlePoint(Opening opening, Vector3 point)
        {
            try
            {
                var pointHandle = HandleInteractor.CreatePointHandle(
                    point,
                    HandleLocationType.Normal,
                    HandleTargetType.Basic,
                    HandleCursorType.Crosshair
                );

                pointHandle.Priority = 1;
                // The opening is kept in Tag so each event handler can tell which opening the
                // handle belongs to.
                pointHandle.Tag = opening;
                pointHandle.Visible = true;
                pointHandle.DragConfiguration.DrawDragDistance = true;
                pointHandle.DragConfiguration.DrawTolerationBehavior = true;
                pointHandle.Events.DragEnded += OnNegativeHandleDragEnded;
                pointHandle.Events.SelectedChanged += OnPointHandleSelected;
                pointHandle.Events.DeleteRequested += OnDeleteRequested;
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in OpeningManipulator", error);
            }
        }

        /// <summary>
        /// Returns true only when the handle is tagged with an opening that was removed and the
        /// plugin updated; any other sender, or a caught exception, returns false.
        /// </summary>
        private bool OnDeleteRequested(IHandle sender, HandleEventArgs eventArgs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    if (handle.Tag is Opening opening)
                    {
                        _input.ViewModel.General.Openings.Remove(opening);
                        _input.UpdatePlugin();
                        return true;
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnDeleteRequested in OpeningManipulator", error);
            }

            return false;
        }

        private void OnPointHandleSelected(IHandle sender, HandleSelectionEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    if (handle.Tag is Opening opening)
                    {
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnPointHandleSelected in OpeningManipulator", error);
            }
        }


        private void OnNegativeHandleDragEnded(ITranslationHandle sender, HandleDragEndedEventArgs eventargs)
        {
            try
            {
                if (sender is IPointHandle handle)
                {
                    if (handle.Tag is Opening opening)
                    {
                        var originalGlobalPoint = opening.CenterPoint;
                        var globalPoint = _input.MatrixToGlobal.Transform(originalGlobalPoint);
                        // Removes the display offset added in OnInitialize to recover the point on
                        // the opening itself.
                        var snappablePoint = handle.Location - (50 * _input.AxisY);

                        // The old global center minus the handle location, so its Z part is the
                        // downward movement: a center at Z 1000 dragged until the handle sits at Z
                        // 1300 gives moved.Z = -300, and TopLevel then rises by 300. The Y offset
                        // still in the handle location does not touch Z as long as AxisY has no
                        // vertical part.
                        var moved = globalPoint - handle.Location;
                        // The opening is looked up by reference, so it must be the same object
                        // that sits in the list; otherwise IndexOf gives -1, the indexer throws,
                        // and the catch logs it.
                        var index = _input.ViewModel.General.Openings.IndexOf(opening);

                        var projectedPoint = _baseLine.ClosestPointTo(snappablePoint);
                        _input.ViewModel.General.Openings[index].CenterPoint = _input.MatrixToLocal.Transform(projectedPoint);

                        // Only window types carry the vertical move into TopLevel; other types
                        // keep their top level when dragged.
                        if (_opening.WindowType == WindowType.Window)
                        {
                            var topLevelEffected = moved.Z.Round(0);
                            _input.ViewModel.General.Openings[index].TopLevel -= topLevelEffected;
                        }

                        _input.UpdatePlugin();
                    }
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in OnNegativeHandleDragEnded in OpeningManipulator", error);
            }
        }

        #endregion

        #region---> Properties

        private readonly ViewModelSetup _input;

        private readonly Opening _opening;

        private readonly Plane3 _baseLine;

        #endregion
    }
}
