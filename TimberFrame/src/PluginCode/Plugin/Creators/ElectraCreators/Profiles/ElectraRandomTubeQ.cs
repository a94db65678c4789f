/*
 * Describes a freely placed electrical tube as a polybeam profile, plus the settings the IRandomQ
 * contract carries: cut operations and targets, user attributes, zone, and horizontal and vertical
 * copy directions with their distances. GetDefault yields a D19 tube with a fresh Guid and empty
 * lists. GetCopyDirection turns a stored copy direction into one of the picker's axes. Identity
 * rests on the Guid string, so CloneRandom gives every copy a new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.PluginSetup;
using Newtonsoft.Json;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles
{
    public class ElectraRandomTubeQ : FramePolyBeamQ, IRandomQ
    {
        public List<Vector3> Points { get; set; }
        public string CutProfile { get; set; }
        public Zone Zone { get; set; }
        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
        public ObservableCollection<UserDefinedAttribute> RemovedUserDefinedAttributes { get; set; }
        public ObjectType ObjectType { get; set; }
        public List<CutOperation> CutOperations { get; set; }
        public CopyDirection HorizontalCopyDirection { get; set; }
        public List<double> HorizontalDistances { get; set; }
        public CopyDirection VerticalCopyDirection { get; set; }
        public List<double> VerticalDistances { get; set; }
        public List<IRandomQ> ArrayParts { get; set; }
        public bool UseFullArray { get; set; }
        public List<Guid> GuidsForCutting { get; set; }
        public string CutName { get; set; }
        public List<PartArray> ArrayedParts { get; set; }
        public double ExtraDiameterOffset { get; set; }

        /// <summary>
        /// A new Guid per call means two defaults are never Equal. Only the lists set here start
        /// empty; Points, both attribute collections, ArrayParts and GuidsForCutting stay null
        /// until assigned.
        /// </summary>
        public static ElectraRandomTubeQ GetDefault()
        {
            return new ElectraRandomTubeQ
            {
                Guid = System.Guid.NewGuid().ToString(),
                Name = "E-buis",
                Material = "PVS",
                Profile = "D19",
                Rotation = Rotation.Top,
                Plane = Plane.Left,
                Depth = Depth.Front,
                Class = 1,

                CutOperations = new List<CutOperation>(),
                VerticalCopyDirection = CopyDirection.PositiveX,
                VerticalDistances = new List<double>(),
                HorizontalCopyDirection = CopyDirection.PositiveY,
                HorizontalDistances = new List<double>(),
                ArrayedParts = new List<PartArray>()
            };
        }

        /// <summary>
        /// Negative values return the negated picker axis. A CopyDirection outside the six handled
        /// cases falls through to AxisX, and so does any exception thrown while reading the axes,
        /// after it is logged.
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
                }
            }
            catch (Exception exception)
            {
                this.LogError("Error in GetCopyDirection in RandomBeamQ", exception);
            }

            return input.PickerInput.AxisX;
        }

        /// <summary>
        /// Equal only to another ElectraRandomTubeQ whose Guid is non-empty and matches this Guid
        /// by ordinal string comparison. Any other object, including one with a null or empty Guid,
        /// gives false. If this instance's Guid is null the call throws, the exception is logged
        /// and false is returned.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is ElectraRandomTubeQ beamQ)
                {
                    if (String.IsNullOrEmpty(beamQ.Guid))
                    {
                        return false;
                    }

                    if (Guid.Equals(beamQ.Guid))
                    {
                        return true;
                    }
                }

            }
            catch (Exception exception)
            {
                this.LogError("Error in Equals in RandomPolyBeamQ", exception);
            }
            return false;
        }

        /// <summary>
        /// Returns the same value for every instance, which stays consistent with Equals whatever
        /// the Guids hold. Hash-based collections therefore fall back to calling Equals on every
        /// entry.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Copies through a Json.NET round-trip and then gives the clone a new Guid, so it is not
        /// Equal to the original or to earlier clones.
        /// </summary>
        public ElectraRandomTubeQ CloneRandom()
        {
            string serializedObject = JsonConvert.SerializeObject(this);
            ElectraRandomTubeQ clone = JsonConvert.DeserializeObject<ElectraRandomTubeQ>(serializedObject);
            clone.Guid = System.Guid.NewGuid().ToString();
            return clone;
        }
    }
}
