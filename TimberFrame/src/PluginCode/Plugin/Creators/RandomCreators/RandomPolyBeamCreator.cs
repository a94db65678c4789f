/*
 * Turns each random poly part held by the view model into an inserted poly beam. For each entry,
 * the stored points become PolyPointQ values, the part is inserted in its zone and tagged with its
 * own GUID and a RANDOM type. Its user-defined attributes are then applied through
 * UdaRandomCreator, and the part is registered with PartTracker so later creators can find it. The
 * constructor must run first: it guarantees the collection exists so Create can iterate it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.UserDefinedCreators;
using TimberFrame.PluginCode.Plugin.Trackers;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators
{
    public class RandomPolyBeamCreator
    {
        #region Variables
        private readonly PluginInput _input;

        #endregion

        public RandomPolyBeamCreator(PluginInput input)
        {
            _input = input;

            // Replacing a null collection with an empty one lets Create run with nothing to do
            // instead of throwing on the foreach.
            if (_input.ViewModel.General.RandomPolyParts == null)
            {
                _input.ViewModel.General.RandomPolyParts = new ObservableCollection<RandomPolyBeamQ>();
            }
        }

        public void Create()
        {
            try
            {
                foreach (var randomPart in _input.ViewModel.General.RandomPolyParts)
                {
                    // A null CutOperations list is replaced with an empty one before the part is
                    // inserted.
                    if (randomPart.CutOperations == null)
                    {
                        randomPart.CutOperations = new System.Collections.Generic.List<CutOperation>();
                    }

                    var polyPoints = randomPart.Points.Select(s => new PolyPointQ(s)).ToList();
                    var polyPart = randomPart.Insert(polyPoints, randomPart.Zone);
                    // The part's own GUID is stored as RANDOM_GUID, so the tag matches the
                    // Identifier of the inserted part.
                    polyPart.SetUserProperty("RANDOM_GUID", polyPart.Identifier.GUID.ToString());
                    polyPart.SetUserProperty("TQ_PART_TYPE", "RANDOM");
                    new UdaRandomCreator(randomPart, polyPart).Create();
                    // Registration comes last, after all properties and attributes are set. An
                    // exception anywhere in the loop is caught outside it, so it stops processing
                    // of every remaining poly part.
                    PartTracker.AddRandomPart(polyPart);
                }
            }
            catch (Exception e)
            {

                this.LogError("Error in Create in RandomContourCreator", e);
            }
        }
    }
}
