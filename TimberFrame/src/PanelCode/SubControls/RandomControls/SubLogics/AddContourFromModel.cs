/*
 * Turns a Tekla ContourPlate into a RandomContourQ, copying its outline points as vectors and
 * every boolean cut attached to it. Before reading the booleans, it makes sure the view model's
 * General.RandomContours collection exists. The converted contour is returned to the caller, not
 * added to that collection here. If any step throws, the error is logged and Add returns null.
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

public class AddContourFromModel
{
    private readonly ViewModelSetup _input;
    private readonly ContourPlate _contourPlateQ;

    public AddContourFromModel(ViewModelSetup input,ContourPlate contourPlateQ)
    {
        _input = input; 
        _contourPlateQ = contourPlateQ;
    }

    public RandomContourQ? Add()
    {
        try
        {
            var contourQ = _contourPlateQ.ToContourPlateQ<RandomContourQ>();
            // Cast<Point> lets the contour points pass to ToVector3List, which takes Point values.
            contourQ.Points = _contourPlateQ.Contour.ContourPoints.Cast<Point>().ToVector3List();

            // The collection is created only when it is null; an existing collection, whether
            // empty or filled, is left untouched.
            if (_input.ViewModel.General.RandomContours == null)
            {
                _input.ViewModel.General.RandomContours = new ObservableCollection<RandomContourQ>();
            }

            var booleanEnum = _contourPlateQ.GetBooleans();

            // Each boolean's operative part goes into the list for its type: Beam, PolyBeam or
            // ContourPlate. Entries that are not BooleanPart objects, and parts of any other type,
            // are skipped.
            while (booleanEnum.MoveNext())
            {
                if (booleanEnum.Current is not BooleanPart boolean) continue;

                if (boolean.OperativePart is Beam b)
                {
                    contourQ.BooleanBeams.Add(b.ToBeamQ<BeamQ>());
                }

                if (boolean.OperativePart is PolyBeam pb)
                {
                    contourQ.BooleanPolyBeams.Add(pb.ToPolyBeamQ<PolyBeamQ>());
                }

                if (boolean.OperativePart is ContourPlate cp)
                {
                    contourQ.BooleanContours.Add(cp.ToContourPlateQ<ContourPlateQ>());
                }
            }

            return contourQ;
        }
        catch (Exception e)
        {
            this.LogError("Error in Add in AddContourFromModel", e);
        }

        // Reached only after a logged exception; any collection already created above stays in the
        // view model.
        return null;
    }
}
