/*
 * Inserts one beam for each SingleNailLine of a NailLine group and registers it with PartTracker.
 * Each stored segment still carries the group's start and end offsets. Horizontal and vertical
 * lines have those offsets undone before the line's own offsets and perpendicular shift are
 * applied.
 */
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators
{
    public class SingleNailLineCreator
    {
        private readonly PluginInput _input;
        private readonly NailLine _nailLine;


        public SingleNailLineCreator(PluginInput input, NailLine nailLine)
        {
            _input = input;
            _nailLine = nailLine;
        }

        public void Create()
        {
            // An exception stops the loop, so lines after a failing one are not inserted; the
            // exception is logged.
            try
            {
                foreach (var singleNailLine in _nailLine.NailLines)
                {
                    var segment = new Segment3(singleNailLine.NegativeEnd, singleNailLine.PositiveEnd);

                    // Example: a group start offset of 25 and a line start offset of 40 give a
                    // resize by -25, restoring the untrimmed length, and then a resize by 40. A
                    // horizontal line then moves by its perpendicular offset along picker Z.
                    if (segment.Direction.ParallelTo(_input.PickerInput.AxisX, GeometryTolerance.Graphics))
                    {
                        segment = segment.ResizeFromBothSides(-_nailLine.HorizontalLineStartOffset,
                            -_nailLine.HorizontalLineEndOffset);
                        segment = segment.ResizeFromBothSides(singleNailLine.HorizontalLineStartOffset,
                            singleNailLine.HorizontalLineEndOffset);
                        segment = segment.Translate(
                            singleNailLine.HorizontalLinePerpendicularOffset * _input.PickerInput.AxisZ);
                    }

                    // Vertical lines get the same treatment with the vertical offsets and shift
                    // along picker X; a line parallel to neither axis is inserted unchanged.
                    if (segment.Direction.ParallelTo(_input.PickerInput.AxisZ, GeometryTolerance.Graphics))
                    {
                        segment = segment.ResizeFromBothSides(-_nailLine.VerticalLineStartOffset,
                            -_nailLine.VerticalLineEndOffset);
                        segment = segment.ResizeFromBothSides(singleNailLine.VerticalLineStartOffset,
                            singleNailLine.VerticalLineEndOffset);
                        segment = segment.Translate(
                            singleNailLine.VerticalLinePerpendicularOffset * _input.PickerInput.AxisX);
                    }

                    // Inserted in the line's zone with its own profile copy.
                    var beam = singleNailLine.NailLineQ.Insert(segment, singleNailLine.Zone);
                    PartTracker.AddNailLine(beam);
                }
            }
            catch (System.Exception e)
            {
                this.LogError("Error in Create in SingleNailLineCreator", e);
            }
        }
    }
}
