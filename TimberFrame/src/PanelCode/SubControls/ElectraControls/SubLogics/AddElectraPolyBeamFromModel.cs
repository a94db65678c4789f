/*
 * Builds an ElectraRandomTubeQ with a point path from a part taken from the Tekla model. The
 * constructor ensures the view model's ElectraRandomTubes list exists; Add then reads the part,
 * using a PolyBeam's contour points directly or building a three-point path for a plain Beam, and
 * records the host stud's start point when the beam is that stud. Add returns null for any other
 * part type or on an exception, so callers must check the result.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.Framework.BaseObjects.Casters;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using Tekla.Structures.Datatype;
using Tekla.Structures.Geometry3d;
using Beam = Tekla.Structures.Model.Beam;
using Point = Tekla.Structures.Geometry3d.Point;
using Britemex.Logger.BaseLogger.Extensions;

#endregion

namespace TimberFrame.PanelCode.SubControls.ElectraControls.SubLogics;

public class AddElectraPolyBeamFromModel
{
    #region Fields

    private readonly ViewModelSetup _input;
    private readonly Tekla.Structures.Model.Part _polyBeamQ;

    #endregion

    public AddElectraPolyBeamFromModel(ViewModelSetup input, Tekla.Structures.Model.Part polyBeamQ)
    {
        _input = input;
        _polyBeamQ = polyBeamQ;
        // Creating the list here means code reading ElectraRandomTubes after construction does not
        // meet null; an existing list is left untouched.
        if (_input.ViewModel.General.ElectraRandomTubes == null)
        {
            _input.ViewModel.General.ElectraRandomTubes = [];
        }
    }

    public ElectraRandomTubeQ? Add()
    {
        try
        {
            if (_polyBeamQ is PolyBeam polyBeam)
            {
                var electraConstPath = polyBeam.ToPolyBeamQ<ElectraRandomTubeQ>();
                var polyPointList = polyBeam.Contour.ContourPoints.Cast<Point>().ToVector3List();
                electraConstPath.Points = polyPointList;
                return electraConstPath;

            }

            if (_polyBeamQ is Beam beam)
            {
                var electraBeam = beam.ToPolyBeamQ<ElectraRandomTubeQ>();
                if (beam.ObjectId == _input.ViewModel.BaseModel.HostStudId)
                {
                    // Formats the start point with two decimals and appends three zero values, so
                    // a start at 1200, 0, 350 gives "1200.00;0.00;350.00 0.000 0.000 0.000".
                    _input.ViewModel.General.ElectraHostPoints = $"{beam.StartPoint.X:F2};{beam.StartPoint.Y:F2};{beam.StartPoint.Z:F2} 0.000 0.000 0.000";
                }
                // Both points sit at half the beam width in the beam's local coordinates, one at
                // zero and one at the beam length along Z, and are passed through GetRealPoint
                // before the path is built.
                var start = new Point(0, beam.Width / 2, 0);
                var end = new Point(0, beam.Width / 2, beam.Length);
                start = _input.Plugin.GeometryCaster.GetRealPoint(beam, start);
                end = _input.Plugin.GeometryCaster.GetRealPoint(beam, end);
                var beamLine = new Segment3(start.ToVector3(), end.ToVector3());
                // The path always has exactly three points: start, the segment's Origin, then end.
                var beamFacePath = new List<Vector3> { start.ToVector3(), beamLine.Origin, end.ToVector3() };
                electraBeam.Points = beamFacePath;
                return electraBeam;
            }

            return null;
        }
        catch (Exception ex)
        {

            this.LogError("Error in Add in AddElectraPolyBeamFromModel",ex);
            return null;
        }
    }
}
