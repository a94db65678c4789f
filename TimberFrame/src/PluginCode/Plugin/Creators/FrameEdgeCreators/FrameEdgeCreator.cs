/*
 * Builds the frame edge along each top beam that PartTracker records. For each one it places a
 * temporary cutter beam below the offset top line, cuts that cutter from every overlapping part
 * listed for cutting, deletes it, and inserts one or two edge beams on the same line. Settings
 * come from the view model's FrameEdge, which the constructor fills with defaults when missing, so
 * Create relies on construction having run. Create calls CutParts, which runs InsertBoolean per
 * part; InsertBoolean first tries the short cutter from CreateCutBeam, then the whole cutter. Each
 * step logs and swallows its own errors.
 */
using System;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.FrameEdgeCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Trackers;

namespace TimberFrame.PluginCode.Plugin.Creators.FrameEdgeCreators
{
    public class FrameEdgeCreator   
    {
        private readonly PluginInput _input;
        private readonly Frame _frame;
        private readonly FrameEdge _frameEdge;

        /// <summary>
        /// Writes default settings back onto the view model when the FrameEdge or its second edge
        /// beam is missing, so later readers see these same objects.
        /// </summary>
        public FrameEdgeCreator(PluginInput input)
        {
            _input = input;
            _frame = input.ViewModel.General.Frame;
            if (input.ViewModel.General.Frame.FrameEdge == null) input.ViewModel.General.Frame.FrameEdge = FrameEdge.GetDefault();
            _frameEdge = input.ViewModel.General.Frame.FrameEdge;
            if (_frameEdge.FrameSecondEdgeTopBeamQ == null) _frameEdge.FrameSecondEdgeTopBeamQ = FrameEdge.GetDefaultTop();
        }

        public void Create()
        {
            try
            {
                // With GetDefault settings this returns at once, since Create starts out false.
                if (_frameEdge.Create == false) return;

                var model = new Model();
                var topTracks = PartTracker.GetTopTracks();
                foreach (var teklaPart in topTracks)
                {
                    if (teklaPart == null) continue;

                    // Only beams give a line to follow; other tracked parts are passed over.
                    if (teklaPart is Beam beam)
                    {
                        var beamLine = new Segment3(beam.StartPoint.ToVector3(), beam.EndPoint.ToVector3());
                        // All edge pieces are built from this line, which is the top beam shifted
                        // along the picker's Y axis by the full frame move value.
                        var translatedBeam = beamLine.Translate(_input.ViewModel.General.GetMoveValueFullFrame() * _input.PickerInput.AxisY);

                        // Unless the user edited an edge beam, its size follows the edge settings:
                        // the edge Width becomes its Height and ProfileWidth its Width.
                        if (!_frameEdge.FrameEdgeTopBeamQ.IsManuallyChanged)
                        {
                            _frameEdge.FrameEdgeTopBeamQ.Height = _frameEdge.Width;
                            _frameEdge.FrameEdgeTopBeamQ.Width = _frameEdge.ProfileWidth;
                        }
                        if (_frameEdge.FrameSecondEdgeTopBeamQ.Create && !_frameEdge.FrameSecondEdgeTopBeamQ.IsManuallyChanged)
                        {
                            _frameEdge.FrameSecondEdgeTopBeamQ.Height = _frameEdge.Width;
                            _frameEdge.FrameSecondEdgeTopBeamQ.Width = _frameEdge.ProfileWidth;
                        }

                        // The drop is Height plus the width of each edge beam built. For example,
                        // Height 200 with a first edge beam whose GetWidth is 38 and no second
                        // beam gives 238, so the cutter profile reads "238*100".
                        var height = _frameEdge.Height;
                        height += _frameEdge.FrameEdgeTopBeamQ.GetWidth();
                        if (_frameEdge.FrameSecondEdgeTopBeamQ.Create) height += _frameEdge.FrameSecondEdgeTopBeamQ.GetWidth();
                        var translatedToTopBeam = translatedBeam.Translate(height * -_input.PickerInput.AxisZ);

                        // The cutter starts from the top-beam template, then gets the cut name,
                        // ANTIMATERIAL and a profile built from the drop and the edge Width.
                        var frameBeamQ = FrameEdge.GetDefaultTop();
                        frameBeamQ.Name = _frameEdge.CutName;
                        frameBeamQ.Material = "ANTIMATERIAL";
                        frameBeamQ.Height = height;
                        frameBeamQ.Width = _frameEdge.Width;
                        frameBeamQ.Profile = $"{height}*{_frameEdge.Width}";
                        var teklaBeam = frameBeamQ.Insert(translatedToTopBeam);
                        CutParts(teklaBeam);

                        // The dummy ends keep the line the first edge beam is inserted on.
                        _frameEdge.FrameEdgeTopBeamQ.DummyNegativeEnd = translatedToTopBeam.NegativeEnd;
                        _frameEdge.FrameEdgeTopBeamQ.DummyPositiveEnd = translatedToTopBeam.PositiveEnd;
                        _frameEdge.FrameEdgeTopBeamQ.Insert(translatedToTopBeam, _frame.Zone);

                        if (_frameEdge.FrameSecondEdgeTopBeamQ.Create)
                        {
                            var move = _frameEdge.FrameEdgeTopBeamQ.GetWidth();
                            // The second edge beam's line is raised along Z by the first beam's
                            // width, which stacks it on the first.
                            var secondEdgeLine = translatedToTopBeam.Translate(move * _input.PickerInput.AxisZ);
                            _frameEdge.FrameSecondEdgeTopBeamQ.DummyNegativeEnd = secondEdgeLine.NegativeEnd;
                            _frameEdge.FrameSecondEdgeTopBeamQ.DummyPositiveEnd = secondEdgeLine.PositiveEnd;
                            _frameEdge.FrameSecondEdgeTopBeamQ.Insert(secondEdgeLine, _frame.Zone);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                this.LogError("Error in Create in FrameEdgeCreator", e);
            }
        }

        /// <summary>
        /// Cuts every part listed for cutting except the frame's TopQ (matched by GUID string) and
        /// contour plates, then deletes the cutter.
        /// </summary>
        private void CutParts(Part teklaPart)
        {
            try
            {
                var allPartsForCutting = PartTracker.GetAllPartsForCutting();
                foreach (var part in allPartsForCutting)
                {
                    if (part.Identifier.GUID.ToString().Equals(_frame.TopQ.Guid)) continue;
                    if (part is ContourPlate) continue;
                    InsertBoolean(teklaPart, part);
                }

                teklaPart.Delete();
            }
            catch (Exception e)
            {
                this.LogError("Error in CutParts in RandomCutCreator", e);
            }
        }

        /// <summary>
        /// Returns true only when a cut was placed. A part is never cut by itself, and parts with a
        /// missing or non-overlapping bounding box are skipped. Otherwise the whole cutter is
        /// classed BlOpCl and used as the operative part on the layer part.
        /// </summary>
        private bool InsertBoolean(Part teklaPart, Part layerPart)
        {
            try
            {
                var teklaPartAABB = teklaPart.GetAABB();
                var cutPartAABB = layerPart.GetAABB();

                if (teklaPart.Identifier.GUID.Equals(layerPart.Identifier.GUID)) return false;
                if (teklaPartAABB != null && cutPartAABB != null)
                {
                    if (teklaPartAABB.Collide(cutPartAABB))
                    {
                        if (teklaPart is Beam cutBeam)
                        {
                            var cutBeamIsAdded = CreateCutBeam(cutBeam, layerPart);
                            if (cutBeamIsAdded) return true;
                        }

                        teklaPart.Class = "BlOpCl";

                        var boolean = new BooleanPart
                        {
                            Father = layerPart,
                            OperativePart = teklaPart,
                        };

                        if (boolean.Insert()) return true;
                    }
                }

            }
            catch (Exception e)
            {
                this.LogError("Error in InsertBoolean in RandomCreator", e);
            }

            return false;
        }

        private bool CreateCutBeam(Beam cutBeam, Part layerPart)
        {
            try
            {
                var layerPartLine = layerPart.GetCenterLine(false).Cast<Point>().ToList().ToVector3List();
                var layerPartCoordinateSystem = layerPart.GetCoordinateSystem();
                // The cutting plane passes through the first point of the layer part's centre
                // line, with the layer part's local Y axis as its normal.
                var layerPartPlane = new Plane3(layerPartCoordinateSystem.AxisY.ToUnitVector3(), layerPartLine[0]);

                var cutPartLine = cutBeam.GetCenterLine(false).Cast<Point>().ToList().ToVector3List().ToSegment();
                // With no crossing between the cutter's centre line and that plane, the method
                // returns false and InsertBoolean falls back to the whole cutter.
                var vector = IntersectionPlane3.IntersectionWith(layerPartPlane, cutPartLine);
                if (vector != null)
                {
                    var height = layerPart.GetAttributeProperty<double>("HEIGHT");
                    // The short cutter starts at the crossing and follows the cutter's direction
                    // for the layer part's HEIGHT attribute. It keeps the cutter's name, profile
                    // and rotation, and is centred in depth and plane.
                    var cutWidth = new Segment3(vector.Value, cutPartLine.Direction, height);
                    var beam = new Beam(cutWidth.NegativeEnd.ToPoint(), cutWidth.PositiveEnd.ToPoint());
                    beam.Name = cutBeam.Name;
                    beam.Profile = cutBeam.Profile;
                    beam.Position.Depth = Position.DepthEnum.MIDDLE;
                    beam.Position.Plane = Position.PlaneEnum.MIDDLE;
                    beam.Position.Rotation = cutBeam.Position.Rotation;
                    beam.Position.RotationOffset = cutBeam.Position.RotationOffset;
                    beam.Class = "BlOpCl";
                    beam.Insert();

                    var boolean = new BooleanPart
                    {
                        Father = layerPart,
                        OperativePart = beam
                    };
                    // Only after a successful boolean is the short beam deleted and true returned.
                    if (boolean.Insert())
                    {
                        beam.Delete();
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
    }
}
