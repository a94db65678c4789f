/*
 * Builds copies of one beam or one tube and returns them by closing the window with a
 * CopyWindowOutput. OK reads the object from the input and converts its points from local to
 * global coordinates with MatrixToGlobal. It then shifts them along the axis picked by
 * GetCopyDirection, once per entry in Distances, and converts each shifted set back with
 * MatrixToLocal before storing it on a clone. With CopyDirection None, a single clone at the
 * original position is produced instead. Cancel closes with null, so the caller gets either an
 * output object or null.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.PanelCode.SubWindows.CopyWindows.Models;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubWindows.CopyWindows
{
    /// <summary>
    /// Setters go through SetValue from WindowViewModel, and Window is the window this model closes
    /// with its result.
    /// </summary>
    public class CopyWindowViewModel : WindowViewModel
    {
        private readonly CopyWindowInput _input;
        /// <summary>
        /// None means one clone in place; any other value selects a signed axis of the input setup.
        /// </summary>
        private CopyDirection _copyDirection;
        /// <summary>
        /// These are steps, not absolute positions: each copy starts from where the previous one
        /// ended.
        /// </summary>
        private List<double> _distances;
        public CopyDirection CopyDirection { get => _copyDirection; set => SetValue(ref _copyDirection, value); }
        public List<double> Distances { get => _distances; set => SetValue(ref _distances, value); }
        public CopyWindowViewModel(CopyWindowInput windowInput)
        {
            try
            {
                _input = windowInput;
                // Starts empty, so OK with a direction other than None produces no copies until
                // distances are added.
                Distances = new List<double>();
            }
            catch (Exception ex)
            {
                this.LogError("Error in CopyWindowViewModel in CopyWindowViewModel", ex);
            }
        }
        [CommandHandler]
        public void OK(object parameter)
        {
            try
            {
                var output = new CopyWindowOutput();
                if (_input.RandomQ is RandomBeamQ instance)
                {
                    var negative = _input.Input.MatrixToGlobal.Transform(instance.NegativeEnd);
                    var positive = _input.Input.MatrixToGlobal.Transform(instance.PositiveEnd);
                    if (CopyDirection == CopyDirection.None)
                    {
                        var newInstance = instance.CloneRandom();
                        newInstance.NegativeEnd = instance.NegativeEnd;
                        newInstance.PositiveEnd = instance.PositiveEnd;
                        output.RandomBeams.Add(newInstance);
                    }
                    else
                    {
                        var copyDirection = GetCopyDirection();
                        var segment = new Segment3(negative, positive);
                        foreach (var distance in Distances)
                        {
                            // The segment is reassigned, so offsets accumulate: distances 300 and
                            // 200 give copies at 300 and 500 from the original.
                            segment = segment.Translate(distance * copyDirection);
                            var newInstance = instance.CloneRandom();
                            // Ends are converted back to the local system in which the original
                            // stores its ends.
                            newInstance.NegativeEnd = _input.Input.MatrixToLocal.Transform(segment.NegativeEnd);
                            newInstance.PositiveEnd = _input.Input.MatrixToLocal.Transform(segment.PositiveEnd);
                            output.RandomBeams.Add(newInstance);
                        }
                    }

                }
                // A separate check, not else: an object of neither type closes the window with two
                // empty lists.
                if (_input.RandomQ is ElectraRandomTubeQ instance1)
                {
                    var points = instance1.Points.Select(s => _input.Input.MatrixToGlobal.Transform(s)).ToList();
                    if (CopyDirection == CopyDirection.None)
                    {
                        var newInstance = instance1.CloneRandom();
                        // ToList gives the clone its own list rather than sharing the original's.
                        newInstance.Points = instance1.Points.ToList();
                        output.ElectraBeams.Add(newInstance);
                    }
                    else
                    {
                        var copyDirection = GetCopyDirection();
                        foreach (var distance in Distances)
                        {
                            // Same accumulation as for beams; every point of the tube moves by the
                            // same vector.
                            points = points.Select(s => s + (distance * copyDirection)).ToList();
                            var newInstance = instance1.CloneRandom();
                            newInstance.Points = points.Select(s => _input.Input.MatrixToLocal.Transform(s)).ToList();
                            output.ElectraBeams.Add(newInstance);
                        }
                    }
                }
                // On an exception, the error is logged and the window stays open.
                Window.Close(output);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OK in CopyWindowViewModel", ex);
            }
        }
        [CommandHandler]
        public void Cancel(object parameter)
        {
            try
            {
                // Null tells the caller that nothing is to be copied.
                Window.Close(null);
            }
            catch (Exception ex)
            {
                this.LogError("Error in Cancel in CopyWindowViewModel", ex);
            }
        }
        /// <summary>
        /// Maps CopyDirection to the setup's axes, negated for the Negative values; None, any other
        /// value, or an exception falls back to AxisX.
        /// </summary>
        public UnitVector3 GetCopyDirection()
        {
            try
            {
                switch (CopyDirection)
                {
                    case CopyDirection.PositiveX:
                        return _input.Input.AxisX;
                    case CopyDirection.PositiveY:
                        return _input.Input.AxisY;
                    case CopyDirection.PositiveZ:
                        return _input.Input.AxisZ;
                    case CopyDirection.NegativeX:
                        return -_input.Input.AxisX;
                    case CopyDirection.NegativeY:
                        return -_input.Input.AxisY;
                    case CopyDirection.NegativeZ:
                        return -_input.Input.AxisZ;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in GetCopyDirection in CopyWindowViewModel", ex);
            }
            return _input.Input.AxisX;
        }
    }
}
