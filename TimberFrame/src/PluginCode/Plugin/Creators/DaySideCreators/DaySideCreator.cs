/*
 * Places the day-side pieces around a window or door opening, either by handing off to a
 * contour-based creator or by inserting four profile pieces along the opening's shifted edges. The
 * constructor decides which day-side and adjustment-frame settings apply, preferring the opening's
 * own when its overwrite flags are set. Create runs SetProfiles first, because the side pieces are
 * trimmed by the bottom and top pieces' widths. Every method except the constructor logs and
 * swallows its own exceptions, so one failing piece does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseLogics.OffsetLogics;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.DaySideCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateCreators.Models;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.DaySideCreators;
public class DaySideCreator
{
    private readonly PluginInput _input;
    private readonly Opening _opening;
    /// <summary>
    /// Day-side settings in effect: the window frame's, or the opening's own when
    /// OverwriteWindowDaySide is set. SetProfiles changes its profile entries in place.
    /// </summary>
    private readonly DaySide _daySide;
    /// <summary>
    /// Adjustment frame in effect, chosen the same way; its Create flag and piece widths decide the
    /// contour offsets and how door side pieces are lengthened.
    /// </summary>
    private readonly AdjustmentFrame _adjustmentFrame;


    public DaySideCreator(PluginInput input, Opening opening)
    {
        _input = input;
        _opening = opening;

        // Start from the window frame's adjustment frame; it is replaced below only if the opening
        // overrides it.
        _adjustmentFrame = _opening.WindowFrame.AdjustmentFrame;

        #region DaySide Setup

        // A missing day side is replaced by the default and stored back on the window frame, so
        // later reads of WindowFrame.DaySide, including the Create checks in CreateLeft and
        // CreateRight, do not hit null.
        if (opening.WindowFrame.DaySide == null)
            opening.WindowFrame.DaySide = DaySide.GetDefault();

        _daySide = _opening.WindowFrame.DaySide;

        // The override comes after the null check, so the opening's own DaySide is used as given,
        // with no default put in its place.
        if (opening.OverwriteWindowDaySide)
            _daySide = _opening.DaySide;

        #endregion

        #region AdjustmentFrame Setup

        if (opening.OverwriteWindowAdjustmentFrame)
            _adjustmentFrame = _opening.AdjustmentFrame;

        #endregion
    }

    #region Create

    public void Create()
    {
        try
        {
            #region Profiles

            // This must run before either path, because it fills profiles and plates from the
            // defaults and CreateAsProfiles reads the pieces' widths.
            SetProfiles();

            #endregion

            #region Create Day Side

            // Contour mode replaces the four profile pieces entirely, and the early return keeps
            // both from being created.
            if (_daySide.CreateAsContour)
            {
                new DaySideContourCreator(_input, _opening).Create();
                return;
            }

            CreateAsProfiles();

            #endregion
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in DaySideCreator", e);
        }
    }

    private void CreateAsProfiles()
    {
        try
        {
            // Shift the opening contour along the picker's Y axis by the full frame move value,
            // then by the summed thickness of the inside plates set to be created. For example,
            // plates of 12.5 and 15 add a shift of 27.5.
            var points = _opening.Contour.Translate(_input.ViewModel.General.GetMoveValueFullFrame() * _input.PickerInput.AxisY);

            #region Plates

            var insidePlates = _input.ViewModel.General.Frame.InsidePlates.Where(s => s.PlateQ.Create == true).ToList();
            var plateThickness = insidePlates.Sum(s => s.PlateQ.GetThickness());
            points = points.Translate(plateThickness * _input.PickerInput.AxisY);
            #endregion

            var offsets = new List<double>();
            // Offsets are listed as bottom, right, top, left, the same order in which the segments
            // are used below. Without an adjustment frame, a door gets only the first Play value
            // (0 if Play is empty) and a window gets an empty list.
            if (_adjustmentFrame.Create)
                offsets = new()
                {
                    _adjustmentFrame.BottomQ.GetWidth(),
                    _adjustmentFrame.RightQ.GetWidth(),
                    _adjustmentFrame.TopQ.GetWidth(),
                    _adjustmentFrame.LeftQ.GetWidth()
                };
            else
            {
                if (_opening.WindowType == WindowType.Door)
                    offsets.Add(_opening.WindowFrame.Play.FirstOrDefault());
            }
            points = new OffsetCreator(points, offsets).GetPoints();
            // Segments are taken by index as bottom, right, top, left, so the offset contour must
            // yield at least four segments in that order.
            var segments = points.ToLinkedSegmentList(true);

            // Doors get no bottom piece; CreateLeft and CreateRight make up for it by lengthening
            // the sides.
            if (_opening.WindowType == WindowType.Window)
                CreateBottom(segments[0]);
            CreateRight(segments[1]);
            CreateTop(segments[2]);
            CreateLeft(segments[3]);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateAsProfiles in DaySideCreator", e);
        }
    }

    private void SetProfiles()
    {
        try
        {
            #region Profiles

            // Each beam piece not marked as manually changed takes its values from DefaultQ.
            UpdateProfile(_daySide.BottomQ);
            UpdateProfile(_daySide.RightQ);
            UpdateProfile(_daySide.TopQ);
            UpdateProfile(_daySide.LeftQ);

            #region plates

            // Missing plate entries get their defaults, and a plate width below 1 becomes 120,
            // before the plate profiles are copied from DefaultQ. This runs whichever creation
            // path follows.
            if (_daySide.BottomPlateQ == null)
                _daySide.BottomPlateQ = DaySide.GetDefaultBottomPlate();
            if (_daySide.RightPlateQ == null)
                _daySide.RightPlateQ = DaySide.GetDefaultRightPlate();
            if (_daySide.TopPlateQ == null)
                _daySide.TopPlateQ = DaySide.GetDefaultTopPlate();
            if (_daySide.LeftPlateQ == null)
                _daySide.LeftPlateQ = DaySide.GetDefaultLeftPlate();

            if (_daySide.PlateWidth < 1)
                _daySide.PlateWidth = 120;

            UpdatePlateProfile(_daySide.BottomPlateQ);
            UpdatePlateProfile(_daySide.RightPlateQ);
            UpdatePlateProfile(_daySide.TopPlateQ);
            UpdatePlateProfile(_daySide.LeftPlateQ);

            #endregion

            #endregion
        }
        catch (Exception e)
        {
            this.LogError("Error in SetProfiles in DaySideCreator", e);
        }
    }

    private void UpdateProfile(Profiles.FrameBeamQ frameBeamQ)
    {
        try
        {
            // A piece flagged IsManuallyChanged is left exactly as the user set it.
            if (frameBeamQ.IsManuallyChanged)
                return;

            frameBeamQ.IsDefinedByProfile = _daySide.DefaultQ.IsDefinedByProfile;
            frameBeamQ.Profile = _daySide.DefaultQ.Profile;
            frameBeamQ.Material = _daySide.DefaultQ.Material;
            frameBeamQ.Width = _daySide.DefaultQ.Width;
            frameBeamQ.Height = _daySide.DefaultQ.Height;
            frameBeamQ.Name = _daySide.DefaultQ.Name;
            frameBeamQ.Finish = _daySide.DefaultQ.Finish;
            frameBeamQ.Class = _daySide.DefaultQ.Class;
            frameBeamQ.PartNumber = _daySide.DefaultQ.PartNumber;
            frameBeamQ.PartPrefix = _daySide.DefaultQ.PartPrefix;
        }
        catch (Exception e)
        {
            this.LogError("Error in UpdateProfile in DaySideCreator", e);
        }
    }

    private void UpdatePlateProfile(Profiles.FramePlateQ frameBeamQ)
    {
        try
        {
            if (frameBeamQ.IsManuallyChanged)
                return;

            frameBeamQ.Profile = _daySide.DefaultQ.Profile;
            frameBeamQ.Material = _daySide.DefaultQ.Material;
            // The default beam's Width is used as the plate's Thickness; IsDefinedByProfile is not
            // copied for plates.
            frameBeamQ.Thickness = _daySide.DefaultQ.Width;
            frameBeamQ.Name = _daySide.DefaultQ.Name;
            frameBeamQ.Finish = _daySide.DefaultQ.Finish;
            frameBeamQ.Class = _daySide.DefaultQ.Class;
            frameBeamQ.PartNumber = _daySide.DefaultQ.PartNumber;
            frameBeamQ.PartPrefix = _daySide.DefaultQ.PartPrefix;
        }
        catch (Exception e)
        {
            this.LogError("Error in UpdatePlateProfile in DaySideCreator", e);
        }
    }

    #region Create Profiles

    private void CreateBottom(Segment3 segment)
    {
        try
        {
            var offset = _daySide.GetOffsetBottom();
            // Move the piece off the contour along Y by the bottom offset, then trim its ends by
            // the bottom-left and bottom-right shortenings before inserting it into the day side's
            // zone.
            var segment3 = segment.Translate(offset * _input.PickerInput.AxisY);
            segment3 = segment3.ResizeFromBothSides(_daySide.ShorteningBottomLeft, _daySide.ShorteningBottomRight);
            _daySide.BottomQ.Insert(segment3, _daySide.Zone);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateBottom in DaySideCreator", e);
        }
    }

    private void CreateLeft(Segment3 segment)
    {
        try
        {
            // Trim the top piece's width at the start and the bottom piece's width at the end so
            // the side fits between them. For example, a 2000 edge with both widths at 45 becomes
            // 1910.
            var segment3 = segment.ResizeFromBothSides(_daySide.TopQ.GetWidth(), _daySide.BottomQ.GetWidth());

            // For a door there is no bottom piece, so negative resizes lengthen the side back down
            // by the widths that were not placed there. The adjustment frame check reads the
            // frame in use, which may be the opening's override, as the contour offsets above do;
            // the DaySide check reads the window frame's flag, under which OpeningCreator runs
            // this creator.
            if (_opening.WindowType == WindowType.Door)
            {
                // Continuing the example with an adjustment-frame bottom width of 20: the end
                // grows by 20 and then by 45, giving 1975, so the side reaches 20 past the end of
                // the original edge.
                if (_adjustmentFrame.Create)
                    segment3 = segment3.ResizeFromBothSides(0, -_adjustmentFrame.BottomQ.GetWidth());

                if (_opening.WindowFrame.DaySide.Create)
                    segment3 = segment3.ResizeFromBothSides(0, -_daySide.BottomQ.GetWidth());
            }

            var offset = _daySide.GetOffsetLeft();
            var newSegment = segment3.Translate(offset * _input.PickerInput.AxisY);
            // The user's shortenings are applied last, after the Y offset: ShorteningLeftTop acts
            // on the start and ShorteningLeft on the end.
            newSegment = newSegment.ResizeFromBothSides(_daySide.ShorteningLeftTop, _daySide.ShorteningLeft);
            _daySide.LeftQ.Insert(newSegment, _daySide.Zone);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateLeft in DaySideCreator", e);
        }
    }
    private void CreateTop(Segment3 segment)
    {
        try
        {
            // Same steps as CreateBottom, using the top offset with the top-right shortening on
            // the start and the top-left shortening on the end.
            var offset = _daySide.GetOffsetTop();
            var segment3 = segment.Translate(offset * _input.PickerInput.AxisY);
            segment3 = segment3.ResizeFromBothSides(_daySide.ShorteningTopRight, _daySide.ShorteningTopLeft);
            _daySide.TopQ.Insert(segment3, _daySide.Zone);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateTop in DaySideCreator", e);
        }
    }

    private void CreateRight(Segment3 segment)
    {
        try
        {
            // Mirror of CreateLeft: here the bottom width trims the start and the top width the
            // end, so the door lengthening below acts on the start.
            var segment3 = segment.ResizeFromBothSides(_daySide.BottomQ.GetWidth(), _daySide.TopQ.GetWidth());

            if (_opening.WindowType == WindowType.Door)
            {
                if (_adjustmentFrame.Create)
                    segment3 = segment3.ResizeFromBothSides(-_adjustmentFrame.BottomQ.GetWidth(), 0);

                if (_opening.WindowFrame.DaySide.Create)
                    segment3 = segment3.ResizeFromBothSides(-_daySide.BottomQ.GetWidth(), 0);
            }

            var offset = _daySide.GetOffsetRight();
            var newSegment = segment3.Translate(offset * _input.PickerInput.AxisY);
            // ShorteningRight acts on the start, near the bottom piece, and ShorteningRightTop
            // acts on the end.
            newSegment = newSegment.ResizeFromBothSides(_daySide.ShorteningRight, _daySide.ShorteningRightTop);
            _daySide.RightQ.Insert(newSegment, _daySide.Zone);
        }
        catch (Exception e)
        {
            this.LogError("Error in CreateRight in DaySideCreator", e);
        }
    }

    #endregion

    #endregion
}
