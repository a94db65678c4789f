/*
 * Describes a beam that the user places freely, with its cut profile, zone, attributes and
 * settings for copying it in rows or a grid. It also gives a factory for defaults, turns
 * copy-direction settings into axis vectors of the picked coordinate system, and makes fresh
 * copies for each arrayed beam. Identity rests on the Guid string alone, which CloneRandom
 * replaces so a copy is never Equals to its source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.PluginSetup;
using Newtonsoft.Json;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles
{
    public class RandomBeamQ : FrameBeamQ, IRandomQ
    {
        public string CutProfile { get; set; }
        public Zone Zone { get; set; }
        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
        public ObservableCollection<UserDefinedAttribute> RemovedUserDefinedAttributes { get; set; }

        public ObjectType ObjectType { get; set; }
        public CopyDirection HorizontalCopyDirection { get; set; }
        public List<double> HorizontalDistances { get; set; }
        public CopyDirection VerticalCopyDirection { get; set; }
        public List<double> VerticalDistances { get; set; }
        public List<IRandomQ> ArrayParts { get; set; }
        public bool UseFullArray { get; set; }
        public List<Guid> GuidsForCutting { get; set; }
        public string CutName { get; set; }
        public List<PartArray> ArrayedParts { get; set; }

        /// <summary>
        /// Builds a new instance with a fresh Guid, fixed default name, material, profile and
        /// placement, and empty cut, distance and array lists so callers can add to them without
        /// null checks.
        /// </summary>
        public static RandomBeamQ GetDefault()
        {
            return new RandomBeamQ
            {
                Guid = System.Guid.NewGuid().ToString(),
                Name = "RANDOM",
                Material = "VUREN",
                Profile = "100*100",
                Rotation = Rotation.Top,
                Plane = Plane.Left,
                Depth = Depth.Front,
                Class = 1,
                Zone = Zone.Zero,
                CutOperations = new(),
                VerticalCopyDirection = CopyDirection.PositiveX,
                VerticalDistances = new(),
                HorizontalCopyDirection = CopyDirection.PositiveY,
                HorizontalDistances = new(),
                ArrayParts = new(),
                ArrayedParts = new()
            };
        }

        /// <summary>
        /// Maps a copy direction to the picker's X, Y or Z axis; the negative variants return the
        /// negated axis.
        /// </summary>
        public UnitVector3 GetCopyDirection(PluginInput input, CopyDirection copyDirection)
        {
            try
            {
                switch (copyDirection)
                {
                    case CopyDirection.PositiveX:
                        return input.PickerInput.AxisX;
                    case CopyDirection.PositiveY:
                        return input.PickerInput.AxisY;
                    case CopyDirection.PositiveZ:
                        return input.PickerInput.AxisZ;
                    case CopyDirection.NegativeX:
                        return -input.PickerInput.AxisX;
                    case CopyDirection.NegativeY:
                        return -input.PickerInput.AxisY;
                    case CopyDirection.NegativeZ:
                        return -input.PickerInput.AxisZ;
                    // Any value without a case, such as None, falls through to the X axis below.
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in GetCopyDirection in RandomBeamQ", exception);
            }

            // Both the unmatched case and a caught exception end here and return the positive X
            // axis.
            return input.PickerInput.AxisX;
        }

        /// <summary>
        /// Two beams are equal only when the other is a RandomBeamQ with a non-empty Guid that
        /// matches this Guid as a string; every other case returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is RandomBeamQ other)
                {
                    if (string.IsNullOrEmpty(other.Guid))
                    {
                        return false;
                    }

                    // If this instance's own Guid is null, this call throws; the catch logs it and
                    // the method returns false.
                    if (Guid.Equals(other.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in Equals in RandomBeamQ", exception);
            }
            return false;
        }

        /// <summary>
        /// Every instance hashes to 0, so equal objects always share a hash code; hashed
        /// collections then rely on Equals for each lookup.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Copies the beam by a JSON round trip, so the clone gets new objects for each serialized
        /// member rather than shared references.
        /// </summary>
        public RandomBeamQ CloneRandom()
        {
            string jsonString = JsonConvert.SerializeObject(this);
            var clone = JsonConvert.DeserializeObject<RandomBeamQ>(jsonString);
            // A fresh Guid keeps the clone from being Equals to the original.
            clone.Guid = System.Guid.NewGuid().ToString();
            return clone;
        }
    }
}
