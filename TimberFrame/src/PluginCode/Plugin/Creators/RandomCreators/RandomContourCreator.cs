/*
 * Builds a model contour part for each random contour in the view model from its points and zone,
 * tags it with its own GUID and a RANDOM part type, runs the user-defined attribute creator on it,
 * and registers it with PartTracker. The constructor makes sure the contour collection exists
 * before Create loops over it.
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
    internal class RandomContourCreator
    {
        #region Variables
        private readonly PluginInput _input;

        #endregion

        /// <summary>
        /// A null collection is replaced with an empty one, so both this class and the cut creator
        /// can loop over it.
        /// </summary>
        public RandomContourCreator(PluginInput input)
        {
            _input = input;

            if (_input.ViewModel.General.RandomContours == null)
            {
                _input.ViewModel.General.RandomContours = new ObservableCollection<RandomContourQ>();
            }
        }

        public void Create()
        {
            // An exception from any contour ends the loop, so later contours are not created; the
            // error is only logged, not rethrown.
            try
            {
                foreach (var randomPart in _input.ViewModel.General.RandomContours)
                {
                    // A null cut-operation list is replaced with an empty one before the contour
                    // is inserted.
                    if (randomPart.CutOperations == null)
                    {
                        randomPart.CutOperations = new System.Collections.Generic.List<CutOperation>();
                    }

                    var polyPoints = randomPart.Points.Select(s => new PolyPointQ(s)).ToList();
                    var contourPart = randomPart.Insert(polyPoints, randomPart.Zone);
                    // Tagged and tracked here so that RandomCutCreator can find this contour by
                    // its GUID later.
                    contourPart.SetUserProperty("RANDOM_GUID", contourPart.Identifier.GUID.ToString());
                    contourPart.SetUserProperty("TQ_PART_TYPE", "RANDOM");
                    new UdaRandomCreator(randomPart, contourPart).Create();
                    // The part is registered only after it has been inserted, tagged and given its
                    // attributes.
                    PartTracker.AddRandomPart(contourPart);
                }
            }
            catch (Exception e)
            {

                this.LogError("Error in Create in RandomContourCreator", e);
            }
        }
    }
}
