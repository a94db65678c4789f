/*
 * Cuts a housing into the bottom track parts using the opening's sill cut settings. The
 * constructor makes sure a sill cut exists, so Create can read it without null checks. When the
 * cut is enabled, a temporary part is inserted along the first edge of the opening contour and
 * used to cut each bottom track from PartTracker. The edge is first shifted along the picker's Z
 * axis by the window frame's first play offset. The temporary part is deleted afterwards.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.BIM.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using Britemex.Logger;

using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Profiles;
using TimberFrame.PluginCode.Plugin.Statics;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.Plugin.Creators.OpeningSillCutCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;

namespace TimberFrame.PluginCode.Plugin.Creators.OpeningSillCutCreators
{
    public class OpeningSillCutCreator
    {
        readonly PluginInput _input;
        readonly Opening _opening;

        public OpeningSillCutCreator(PluginInput input, Opening opening)
        {
            _input = input;
            _opening = opening;
            // Because the default has Create set to false, filling it in here cuts nothing unless
            // a caller enables it.
            if (_opening.SillCut == null) { _opening.SillCut = OpeningSillCut.GetDefault(); }
        }

        public void Create()
        {
            try
            {
                if (!_opening.SillCut.CutQ.Create) { return; }
                // An empty material falls back to the same value that the default uses.
                if (string.IsNullOrEmpty(_opening.SillCut.CutQ.Material)) { _opening.SillCut.CutQ.Material = "ANTIMATERIAL"; } 

                var contour = _opening.Contour;
                var line = new Segment3(contour[0], contour[1]);
                // Math.Abs keeps the shift in the positive AxisZ direction, so a play offset of
                // -12 moves the edge 12 along AxisZ.
                line = line.Translate(Math.Abs(_opening.WindowFrame.GetPlayOffsets()[0]) * _input.PickerInput.AxisZ);
                
                var housing = _opening.SillCut.CutQ.Insert(line, Zone.None);

                var buttomTracks = PartTracker.GetBottomTracks();
                // Every bottom track is cut by the same housing part.
                foreach (var part in buttomTracks) { part.CutPartWithPart(housing); }

                // The housing only serves as the cutting body and is removed once all tracks have
                // been cut.
                housing.Delete();
            }
            catch (Exception e) { this.LogError("Error in Create in OpeningSillCutCreator", e); }
        }
    }
}
