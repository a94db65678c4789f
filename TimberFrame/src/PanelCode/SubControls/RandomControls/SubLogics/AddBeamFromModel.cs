/*
 * Turns a Tekla model Beam into a RandomBeamQ, copying its two end points and every boolean cut
 * attached to it. A caller builds it with a ViewModelSetup and the beam, then calls Add to get the
 * converted object. If any step throws, the error is logged and Add returns null, so callers must
 * check for null.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseObjects.Casters;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.RandomControls.SubLogics;

public class AddBeamFromModel
{
    private readonly ViewModelSetup _input;
    private readonly Beam _beam;

    public AddBeamFromModel(ViewModelSetup input,Beam beam)
    {
        _input = input;
        _beam = beam;
    }

    public RandomBeamQ? Add()
    {
        try
        {
            var beamQ = _beam.ToBeamQ<RandomBeamQ>();
            // The model start point becomes the negative end and the end point the positive end,
            // so the stored direction matches the beam's direction in the model.
            beamQ.NegativeEnd = _beam.StartPoint.ToVector3();
            beamQ.PositiveEnd = _beam.EndPoint.ToVector3();
            var booleanEnum = _beam.GetBooleans();

            // Each boolean's operative part is copied into the list for its type: Beam, PolyBeam
            // or ContourPlate. Other types are skipped.
            while (booleanEnum.MoveNext())
            {
                // Entries that are not BooleanPart objects are skipped rather than failing the
                // whole conversion.
                if (booleanEnum.Current is not BooleanPart boolean) continue;
                
                if(boolean.OperativePart is Beam b)
                {
                    beamQ.BooleanBeams.Add(b.ToBeamQ<BeamQ>());
                }

                if (boolean.OperativePart is PolyBeam pb)
                {
                    beamQ.BooleanPolyBeams.Add(pb.ToPolyBeamQ<PolyBeamQ>());
                }

                if (boolean.OperativePart is ContourPlate cp)
                {
                    beamQ.BooleanContours.Add(cp.ToContourPlateQ<ContourPlateQ>());
                }
            }

            return beamQ;
        }
        catch (Exception e)
        {
            this.LogError("Error in Add in AddBeamFromModel", e);
        }

        return null;
    }
}
