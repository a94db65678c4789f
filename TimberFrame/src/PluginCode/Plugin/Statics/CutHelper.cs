/*
 * Cuts timber frame parts in the model with Tekla boolean operations, only when the axis-aligned
 * bounding boxes of the two parts overlap. CutWithPoints builds a temporary contour plate from
 * points. The part-to-part methods go through InsertBoolean, which first tries CreateCutBeam and
 * otherwise uses the cutting part itself as the operative part. CreateCutBeam places a short
 * helper beam where the cutting part's center line crosses the layer's plane. Cutting parts carry
 * class BlOpCl and material ANTIMATERIAL, and errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.Framework.BaseExtensions;
using IntersectionPlane3 = Tekla.Common.Geometry.IntersectionPlane3;
using Segment3 = Tekla.Common.Geometry.Segment3;
using Plane3 = Tekla.Common.Geometry.Plane3;

namespace TimberFrame.PluginCode.Plugin.Statics
{
    static class CutHelper
    {
        public static void CutWithPoints(Part? fatherPart, List<Vector3> points, double width, Framework.BaseObjects.Parts.Depth depth)
        {
            try
            {
                if (fatherPart is null) return;
                // Plate thickness is the width rounded to whole units plus 5, e.g. 44.6 gives
                // "50"; DepthOffset -2.5 is half of that extra 5.
                ContourPlate cut = new()
                {
                    Profile = { ProfileString = $"{(width.Round(0) + 5)}" },
                    Class = "BlOpCl",
                    Name = "CUT",
                    Material = { MaterialString = "ANTIMATERIAL" },
                    Position = { Depth = (Tekla.Structures.Model.Position.DepthEnum)depth, DepthOffset = -2.5 }
                };

                foreach (var vector3 in points)
                {
                    cut.AddContourPoint(new ContourPoint(vector3.ToPoint(), null));
                }

                // If the plate cannot be inserted, nothing else happens.
                if (cut.Insert())
                {
                    var fatherPartAABB = fatherPart.GetAABB();
                    var cutAABB = cut.GetAABB();

                    // Without overlap, the plate is deleted at once. With overlap, it is deleted
                    // only after the boolean is inserted, so a failed boolean leaves the plate in
                    // the model.
                    if (fatherPartAABB.Collide(cutAABB))
                    {
                        var booleanPart = new BooleanPart()
                        {
                            Father = fatherPart,
                            OperativePart = cut
                        };
                        if (booleanPart.Insert())
                        {
                            cut.Delete();
                        }
                    }
                    else
                    {
                        cut.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(fatherPart, "Error in CutWithPoints in CutHelper", ex);
            }
        }

        public static void CutWithPart(List<Part?> possibleParts, Part? operativePart)
        {
            try
            {
                foreach (var possiblePart in possibleParts)
                {
                    // Skips the operative part so it does not cut itself. The result of
                    // InsertBoolean is ignored, so one failed cut does not stop the rest.
                    if (possiblePart.Identifier.GUID.Equals(operativePart.Identifier.GUID))
                        continue;
                    InsertBoolean(operativePart, possiblePart);
                }
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CutWithPart in CutHelper", ex);
            }
        }

        /// <summary>
        /// Extension form that uses the operative part directly, with no helper beam and no
        /// deletion afterwards. The operative's class and material are set on the object before the
        /// boolean is built.
        /// </summary>
        public static void CutPartWithPart(this Part? fatherPart, Part? operativePart)
        {
            try
            {
                AABB? operativeAABB = operativePart.GetAABB();
                AABB? fatherAABB = fatherPart.GetAABB();

                if (operativeAABB != null && fatherAABB != null)
                {
                    if (operativeAABB.Collide(fatherAABB))
                    {
                        operativePart.Class = "BlOpCl";
                        operativePart.Material.MaterialString = "ANTIMATERIAL";

                        var booleanPart = new BooleanPart()
                        {
                            Father = fatherPart,
                            OperativePart = operativePart
                        };
                        booleanPart.Insert();
                    }
                }
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CutWithPart in CutHelper", ex);
            }
        }

        /// <summary>
        /// Single-pair form; InsertBoolean takes the operative part first, so the arguments are
        /// swapped here.
        /// </summary>
        public static void CutWithPart(Part? fatherPart, Part? operativePart)
        {
            try
            {
                InsertBoolean(operativePart, fatherPart);
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CutWithPart in CutHelper", ex);
            }
        }

        /// <summary>
        /// Returns true when a cut was made. A null box or no overlap gives false, and a successful
        /// CreateCutBeam ends here. Otherwise the operative part itself is marked as a cutter and
        /// used in a BooleanPart.
        /// </summary>
        private static bool InsertBoolean(Part? operativePart, Part? fatherPart)
        {
            try
            {
                var operativeAABB = operativePart.GetAABB();
                var fatherAABB = fatherPart.GetAABB();

                if (operativeAABB != null && fatherAABB != null)
                {
                    if (operativeAABB.Collide(fatherAABB))
                    {
                        if (operativePart is Part op)
                        {
                            var cutBeamResult = CreateCutBeam(op, fatherPart);
                            if (cutBeamResult)
                                return true;
                        }
                        operativePart.Class = "BlOpCl";
                        operativePart.Material.MaterialString = "ANTIMATERIAL";

                        var booleanPart = new BooleanPart()
                        {
                            Father = fatherPart,
                            OperativePart = operativePart
                        };
                        if (booleanPart.Insert())
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in InsertBoolean in CutHelper", ex);
            }
            
            return false;
        }

        private static bool CreateCutBeam(Part cutBeam, Part layerPart)
        {
            try
            {
                // The layer plane has the layer's local Y axis as its normal and passes through
                // the first point of the layer's center line.
                var layerVect = layerPart.GetCenterLine(false).Cast<Tekla.Structures.Geometry3d.Point>().ToList().ToVector3List();
                var layerCoordinateSystem = layerPart.GetCoordinateSystem();
                var layerPlane = new Plane3(layerCoordinateSystem.AxisY.ToUnitVector3(), layerVect[0]);

                // The cutting part's center line is split into consecutive segments, each tested
                // against the layer plane in order; the first that crosses it and cuts
                // successfully ends the search.
                var vectors = cutBeam.GetCenterLine(false).Cast<Tekla.Structures.Geometry3d.Point>().ToList().ToVector3List();
                var segments = vectors.ToLinkedSegmentList(false);

                foreach (var segment in segments)
                {
                    var pointResult = IntersectionPlane3.IntersectionWith(layerPlane, segment);
                    if (pointResult.HasValue)
                    {
                        var height = layerPart.GetAttributeProperty<double>("HEIGHT");
                        // Helper segment built from the hit point, the segment's direction and the
                        // layer's HEIGHT attribute. A HEIGHT of 0 gives zero length and ends the
                        // search with false.
                        var cutSegment = new Segment3(pointResult.Value, segment.Direction, height);

                        if (cutSegment.Length() == 0)
                            return false;

                        var profileString = cutBeam.Profile.ProfileString;
                        // The helper beam takes the cutting part's profile and rotation and sits
                        // centred on its line through MIDDLE depth and plane.
                        var beam = new Beam(cutSegment.NegativeEnd.ToPoint(), cutSegment.PositiveEnd.ToPoint())
                        {
                            Name = "CUTPART",
                            Profile = { ProfileString = profileString },
                            Material = { MaterialString = "ANTIMATERIAL" },
                            Position =
                            {
                                Depth = Position.DepthEnum.MIDDLE,
                                Plane = Position.PlaneEnum.MIDDLE,
                                Rotation = cutBeam.Position.Rotation,
                                RotationOffset = cutBeam.Position.RotationOffset
                            },
                            Class = "BlOpCl"
                        };
                        beam.Insert();
                        var operativeBoolean = new BooleanPart()
                        {
                            Father = layerPart,
                            OperativePart = beam
                        };
                        // The helper beam is deleted only after a successful boolean. If the
                        // boolean fails, the beam stays and the next segment is tried.
                        if (operativeBoolean.Insert())
                        {
                            beam.Delete();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Britemex.Logger.BaseLogger.Extensions.ExtendIHost.LogError(ex, "Error in CreateCutBeam in CutHelper", ex);
            }

            // Reached when no segment crosses the plane or every attempt failed, which lets
            // InsertBoolean fall back to a direct cut.
            return false;
        }
    }
}
