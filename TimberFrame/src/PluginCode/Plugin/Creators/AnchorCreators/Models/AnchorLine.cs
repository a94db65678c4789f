/*
 * Holds the settings of one anchor line: its two ends, the offsets and direction used to place
 * anchors, the spacing mode with its numbers, the default anchor and per-position anchor
 * overrides. GetDefault gives a new line with a fresh Guid and preset spacing values.
 * GetPlacingDirection turns the stored direction into one of the picker's axes.
 */
#region

using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Enums;

#endregion

namespace TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models
{
    #region

    #endregion

    public class AnchorLine
    {
        public Guid Guid { get; set; }

        public Vector3 NegativeEnd { get; set; }

        public Vector3 PositiveEnd { get; set; }

        public string Name { get; set; }

        public double PlaneOffset { get; set; }

        public double StartOffset { get; set; }

        public double EndOffset { get; set; }

        public PlacingDirection PlacingDirection { get; set; }

        public double OffsetInDirection { get; set; }

        public AnchorQ DefaultAnchorQ { get; set; }

        /// <summary>
        /// Index-aligned with anchor positions along the line. The creator appends default entries
        /// as needed and uses an entry only when it is marked as manually changed.
        /// </summary>
        public List<AnchorQ> Anchors { get; set; }

        public AnchorSpacingType AnchorSpacingType { get; set; }

        /// <summary>
        /// Read as consecutive gaps in ExactSpacing mode and as distances from the negative end in
        /// ExactSpacingAbsolute mode.
        /// </summary>
        public List<double> ExactDistances { get; set; }

        public int Number { get; set; }

        public double TargetSpacing { get; set; }

        public double FixedStartPosition { get; set; }

        public double FixedEndPosition { get; set; }

        /// <summary>
        /// Used for the loop anchors of ByNumberWithFixedStartEnd and for the end anchors of that
        /// mode and ByTargetSpacing. The other placements use zone six.
        /// </summary>
        public PluginCode.Plugin.Enums.Zone Zone { get; set; }

        public AnchorPlacing AnchorPlacing { get; set; }

        public string UdaComment { get; set; }

        /// <summary>
        /// With these defaults, exact spacing places four anchors, ByNumber places five, and target
        /// spacing uses steps of at most 450.
        /// </summary>
        public static AnchorLine GetDefault()
        {
            AnchorLine anchorLine = new AnchorLine
            {
                Guid = Guid.NewGuid(),
                Name = "ANKERLIJN",
                Anchors = new List<AnchorQ>(),
                TargetSpacing = 450,
                Number = 5,
                ExactDistances = new List<double> { 450, 450, 450 },
                DefaultAnchorQ = AnchorQ.GetDefault(),
                Zone = PluginCode.Plugin.Enums.Zone.Six
            };

            return anchorLine;
        }

        /// <summary>
        /// Any value not listed in the switch, or an exception, falls back to +AxisY.
        /// </summary>
        public UnitVector3 GetPlacingDirection(PluginSetup.PluginInput input)
        {
            try
            {
                switch (PlacingDirection)
                {
                    case PlacingDirection.PositiveX:
                        return input.PickerInput.AxisX;

                    case PlacingDirection.PositiveY:
                        return input.PickerInput.AxisY;

                    case PlacingDirection.PositiveZ:
                        return input.PickerInput.AxisZ;

                    case PlacingDirection.NegativeX:
                        return -input.PickerInput.AxisX;

                    case PlacingDirection.NegativeY:
                        return -input.PickerInput.AxisY;

                    case PlacingDirection.NegativeZ:
                        return -input.PickerInput.AxisZ;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in GetPlacingDirection in AnchorLine", exception);
            }

            return input.PickerInput.AxisY;
        }
    }
}
