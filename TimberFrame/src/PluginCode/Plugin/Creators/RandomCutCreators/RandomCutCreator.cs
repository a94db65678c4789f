/*
 * Applies the cutting behaviour of random parts and random contours to the parts PartTracker
 * offers for cutting. For Cut and PartAndCut entries, every overlapping target gets a BooleanPart
 * whose father is the target. The operative part is a short cut beam built along the random beam
 * where its centre line crosses the target's plane; if no such beam is made, the random part
 * itself serves. A Cut entry's own part is then deleted once any boolean succeeded, while
 * PartAndCut keeps it. SplitByParts entries are handed to RandomSplitBeamCreator. Each successful
 * boolean writes its GUID back into the entry's Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Casters;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCutCreators
{
    internal class RandomCutCreator
    {
        #region Variables
        private readonly PluginInput _input;
        #endregion

        public RandomCutCreator(PluginInput input)
        {
            _input = input;
        }

        #region Main Methods

        /// <summary>
        /// Fetches the cutting candidates once and shares the same list between random parts and
        /// contours, so both passes test against an identical set.
        /// </summary>
        public void Create()
        {
            try
            {
                var possibleParts = PartTracker.GetAllPartsForCutting();

                CutRandomParts(possibleParts);
                CutRandomContours(possibleParts);
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in RandomCreator", e);
            }
        }

        /// <summary>
        /// Only parts typed Cut, PartAndCut or SplitByParts are processed here; plain parts are
        /// ignored.
        /// </summary>
        public void CutRandomParts(List<Part> possibleParts)
        {
            try
            {
                foreach (var randomPart in _input.ViewModel.General.RandomParts)
                {
                    if (randomPart.ObjectType == ObjectType.Cut ||
                        randomPart.ObjectType == ObjectType.PartAndCut ||
                        randomPart.ObjectType == ObjectType.SplitByParts)
                    {
                        CutParts(randomPart, possibleParts);

                        // Each array copy is cut as its own entry, with the same candidate list,
                        // after the main entry.
                        foreach (var repeatRandomPart in randomPart.ArrayParts)
                        {
                            CutParts(repeatRandomPart, possibleParts);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CutRandomParts in RandomCreator", e);
            }
        }

        public void CutRandomContours(List<Part> possibleParts)
        {
            try
            {
                // Contours are not filtered by type here; CutParts acts only on Cut, PartAndCut
                // and SplitByParts and does nothing for other types.
                foreach (var randomPart in _input.ViewModel.General.RandomContours)
                {
                    CutParts(randomPart, possibleParts);
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CutRandomParts in RandomCreator", e);
            }
        }

        /// <summary>
        /// Finds the entry's inserted part by its Guid and returns at once if PartTracker has none.
        /// It then narrows the candidates and either cuts them with booleans or splits the part.
        /// </summary>
        private void CutParts(IRandomQ randomPart, List<Part> possibleParts)
        {
            try
            {
                // A copy is used so the filtering below never changes the list shared by the other
                // entries.
                var selectedParts = new List<Part>(possibleParts);
                var hasIntersection = false;
                var layerPart = PartTracker.GetRandomPartWithGuid(randomPart.Guid);

                if (layerPart == null) return;

                // Filter the parts that need to be checked based on the ID from the list
                if (randomPart.GuidsForCutting != null)
                {
                    // Parts are collected in the order of GuidsForCutting, and GUIDs with no
                    // matching candidate are skipped. A duplicate GUID adds the same part twice,
                    // and an empty list leaves nothing to cut, while a null list keeps every
                    // candidate.
                    var filteredParts = new List<Part>();
                    foreach (var guid in randomPart.GuidsForCutting)
                    {
                        var part = selectedParts.FirstOrDefault(s => s.Identifier.GUID.Equals(guid));
                        if (part != null)
                        {
                            filteredParts.Add(part);
                        }
                    }
                    selectedParts = filteredParts;
                }

                if (randomPart.ObjectType == ObjectType.Cut ||
                    randomPart.ObjectType == ObjectType.PartAndCut)
                {
                    foreach (var checkPart in selectedParts)
                    {
                        // The entry's own part is among the candidates and must not cut itself.
                        if (checkPart.Identifier.GUID.Equals(layerPart.Identifier.GUID)) continue;

                        // The entry's own part is passed as the operative part and the candidate
                        // as the father. layerPart was fetched before this loop, so it stays valid
                        // even though InsertBoolean overwrites randomPart.Guid with the boolean's
                        // GUID.
                        var res = InsertBoolean(layerPart, checkPart, randomPart);

                        if (res)
                        {
                            hasIntersection = true;
                        }
                    }

                    // Deleting the operative part happens only after all booleans are inserted. A
                    // Cut entry that touched nothing keeps its part.
                    if (randomPart.ObjectType == ObjectType.Cut)
                    {
                        if (hasIntersection)
                        {
                            layerPart.Delete();
                        }
                    }
                }

                if (randomPart.ObjectType == ObjectType.SplitByParts)
                {
                    // Splitting applies only when the entry's part is a Beam; other part types are
                    // left unchanged.
                    if (layerPart is Beam originalBeam)
                    {
                        var randomBeamCreator = new RandomSplitBeamCreator(_input, randomPart, originalBeam);
                        randomBeamCreator.Create();
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CutParts in RandomCutCreator", e);
            }
        }

        /// <summary>
        /// Here teklaPart is the operative (random) part and layerPart is the father being cut. The
        /// method returns true when a cut beam or a direct boolean was inserted. It returns false
        /// when the bounding boxes do not collide, when either box is null, or on failure.
        /// </summary>
        private bool InsertBoolean(Part teklaPart, Part layerPart, IRandomQ randomPart)
        {

            try
            {
                var aabbLayerPart = layerPart.GetAABB();
                var aabbTeklaPart = teklaPart.GetAABB();

                if (aabbLayerPart != null && aabbTeklaPart != null)
                {
                    if (aabbTeklaPart.Collide(aabbLayerPart))
                    {
                        // For a beam, a short cut beam is tried first. If that returns false, the
                        // code falls through and uses the whole part as the operative part.
                        if (teklaPart is Beam beam)
                        {
                            var cutBeamCreated = CreateCutBeam(beam, layerPart, randomPart);
                            if (cutBeamCreated) return true;
                        }


                        // An empty or null CutName falls back to CUTPART.
                        var cutName = "CUTPART";
                        if (!string.IsNullOrEmpty(randomPart.CutName))
                        {
                            cutName = randomPart.CutName;
                        }

                        // The random part's class, material, name and profile are set on this
                        // object just before it becomes the operative part of the boolean.
                        teklaPart.Class = "BlOpCl";
                        teklaPart.Material.MaterialString = "ANTIMATERIAL";
                        teklaPart.Name = cutName;
                        teklaPart.Profile.ProfileString = randomPart.CutProfile;

                        var booleanPart = new BooleanPart
                        {
                            Father = layerPart,
                            OperativePart = teklaPart
                        };

                        if (booleanPart.Insert())
                        {
                            // A later success overwrites this value, so after the loop Guid holds
                            // the last inserted boolean's GUID.
                            randomPart.Guid = booleanPart.Identifier.GUID.ToString();
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in InsertBoolean in RandomCreator", e);
            }

            return false;
        }

        /// <summary>
        /// Builds a temporary beam along cutBeam's centre line where that line crosses layerPart's
        /// plane, uses it as the operative part, and deletes the helper once the boolean exists.
        /// </summary>
        private bool CreateCutBeam(Beam cutBeam, Part layerPart, IRandomQ randomPart)
        {
            try
            {
                var layerPoints = layerPart.GetCenterLine(false).Cast<Point>().ToVector3List();
                var layerCoordinateSystem = layerPart.GetCoordinateSystem();
                // The plane passes through the first centre-line point of the part being cut, with
                // that part's local Y axis as its normal.
                var layerPlane = new Tekla.Common.Geometry.Plane3(layerCoordinateSystem.AxisY.ToUnitVector3(), layerPoints[0]);
                var teklaBeamLine = cutBeam.GetCenterLine(false).Cast<Point>().ToVector3List().ToSegment();
                // A null result means the random beam's centre line does not meet that plane, and
                // the method returns false.
                var intersection = Tekla.Common.Geometry.IntersectionPlane3.IntersectionWith(layerPlane, teklaBeamLine);

                if (intersection != null)
                {
                    var layerPartHeight = layerPart.GetAttributeProperty<double>("HEIGHT");
                    // The segment runs along the random beam's direction from the intersection
                    // point and is sized by the cut part's HEIGHT attribute.
                    var intersectingLine = new Tekla.Common.Geometry.Segment3(intersection.Value, teklaBeamLine.Direction, layerPartHeight);

                    // A zero length, for example when HEIGHT reads as 0, gives no usable beam, so
                    // the caller falls back to the whole-part boolean.
                    if (intersectingLine.Length() == 0)
                    {
                        return false;
                    }

                    var cutName = "CUTPART";
                    if (!string.IsNullOrEmpty(randomPart.CutName))
                    {
                        cutName = randomPart.CutName;
                    }

                    // Create a new beam for the layer part boolean
                    var newBeam = new Beam(intersectingLine.NegativeEnd.ToPoint(), intersectingLine.PositiveEnd.ToPoint())
                    {
                        Name = cutName,
                        Profile =
                        {
                            ProfileString = randomPart.CutProfile
                        },

                        Material =
                        {
                            MaterialString = "ANTIMATERIAL"
                        },
                        Position =
                        {
                            Depth = Position.DepthEnum.BEHIND,
                            Plane = Position.PlaneEnum.MIDDLE,
                            Rotation = cutBeam.Position.Rotation,
                            RotationOffset = cutBeam.Position.RotationOffset
                        },
                        Class = "BlOpCl"
                    };

                    // The helper must be inserted before it can serve as an operative part.
                    newBeam.Insert();

                    var booleanPart = new BooleanPart
                    {
                        Father = layerPart,
                        OperativePart = newBeam
                    };

                    // The helper beam is deleted only after the boolean is inserted.
                    if (booleanPart.Insert())
                    {
                        randomPart.Guid = booleanPart.Identifier.GUID.ToString();
                        newBeam.Delete();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in CreateCutBeam in RandomCutCreator", e);
            }

            return false;
        }
        #endregion
    }
}
