/*
 * Turns a Tekla PolyBeam into a RandomPolyBeamQ, copying its path points as vectors and every
 * boolean cut attached to it. Before reading the booleans, it makes sure the view model's
 * General.RandomPolyParts collection exists. The converted poly beam is returned to the caller,
 * not added to that collection here. If any step throws, the error is logged and Add returns null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseObjects.Casters;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.RandomControls.SubLogics;

public class AddPolyBeamFromModel
{
    private readonly ViewModelSetup _input;
    private readonly PolyBeam _polyBeamQ;

    public AddPolyBeamFromModel(ViewModelSetup input,PolyBeam polyBeamQ)
    {
        _input = input; 
        _polyBeamQ = polyBeamQ;
    }

    public RandomPolyBeamQ? Add()
    {
        try
        {
            var polyBeamQ = _polyBeamQ.ToPolyBeamQ<RandomPolyBeamQ>();
            // Cast<Point> lets the poly beam's contour points pass to ToVector3List, which takes
            // Point values.
            polyBeamQ.Points = _polyBeamQ.Contour.ContourPoints.Cast<Point>().ToVector3List();

            // The collection is created only when it is null; an existing one is left untouched.
            if (_input.ViewModel.General.RandomPolyParts == null)
            {
                _input.ViewModel.General.RandomPolyParts = new ObservableCollection<RandomPolyBeamQ>();
            }

            var booleanEnum = _polyBeamQ.GetBooleans();

            // Each boolean's operative part goes into the list for its type: Beam, PolyBeam or
            // ContourPlate. Entries that are not BooleanPart objects, and parts of any other type,
            // are skipped.
            while (booleanEnum.MoveNext())
            {
                if (booleanEnum.Current is not BooleanPart boolean) continue;

                if (boolean.OperativePart is Beam b)
                {
                    polyBeamQ.BooleanBeams.Add(b.ToBeamQ<BeamQ>());
                }

                if (boolean.OperativePart is PolyBeam pb)
                {
                    polyBeamQ.BooleanPolyBeams.Add(pb.ToPolyBeamQ<PolyBeamQ>());
                }

                if (boolean.OperativePart is ContourPlate cp)
                {
                    polyBeamQ.BooleanContours.Add(cp.ToContourPlateQ<ContourPlateQ>());
                }
            }

            return polyBeamQ;
        }
        catch (Exception e)
        {
            this.LogError("Error in Add in AddPolyBeamFromModel", e);
        }

        return null;
    }
}
