/*
 * Checks that a leading plate exists, then walks the view model's random parts and inserts each
 * stud among them. Each stud segment is stretched to the wall outline, given the frame's finish,
 * material, name and default profile, inserted in the frame zone, fitted at both ends to the
 * polygon geometry and registered with OutsideProfileCreator. One try block covers the whole loop.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.FrameCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateProfileCreators;
using TimberFrame.PluginCode.Plugin.Creators.PolygonGeometyCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Models;
using TimberFrame.PluginCode.Plugin.Profiles.Enums;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCreators
{
    /// <summary>
    /// Inserts the studs the user placed by hand, taking profile, material and finish from the
    /// frame settings.
    /// </summary>
    public class ManualStanchionCreator : BaseStanchionCreator
    {
        private readonly PluginInput _input;
        private readonly List<Vector3> _points;
        private readonly Frame _frame;
        private readonly PolygonGeometry _geometry;


        /// <summary>
        /// The frame and polygon geometry are read from the view model once here, and Create works
        /// from these stored references.
        /// </summary>
        public ManualStanchionCreator(PluginInput input, List<Vector3> points)
        {
            _input = input;
            _points = points;

            _frame = input.ViewModel.General.Frame;
            _geometry = input.ViewModel.General.PolygonGeometry;
        }


        public void Create()
        {
            try
            {
                // A leading plate must exist, though its value is only used as this check.
                var widthOfOutsidePlates = GetLeadingPlate(_input);

                // Returning here inserts no hand-placed studs at all, even though their own
                // geometry does not depend on the plate.
                if (widthOfOutsidePlates == null)
                {
                    this.LogError("No plate could be found to act as an leading plate in GetLeadingPlateWidth in StanchionByDistanceCreator");
                    return;
                }


                var randomStanchions = _input.ViewModel.General.RandomParts;
                foreach (var item in randomStanchions)
                {
                    // Random parts of other types are skipped by this loop.
                    if (item.PartType == PartType.Stanchion)
                    {
                        // Each hand-drawn stud is stretched to meet the wall outline before
                        // insertion.
                        var stanchionSegment = new StanchionSegment(new Segment3(item.NegativeEnd, item.PositiveEnd))
                        {
                            StanchionPosition = StanchionPosition.Middle
                        };

                        // Only the extended segment is used from here on; the part's own ends just
                        // seed the search for the outline crossings.
                        var segment3 = StanchionHelper.FindIntersections(stanchionSegment.GetSegment(), _geometry);
                        // These assignments change the shared list item itself, so its earlier
                        // finish, material and name are overwritten.
                        item.Finish = _frame.StanchionQ.Finish;
                        item.Material = _frame.Material;
                        item.Name = _frame.StanchionQ.Name;
                        // Profile is reset from the frame defaults, so a size set on the part
                        // itself is replaced.
                        item.SetProfile(_frame.DefaultProfileWidth, _frame.DefaultProfileHeight);
                        var beam = item.Insert(segment3, _frame.Zone);
                        // Fittings at both ends trim the stud to a sloped or shaped outline edge.
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, beam, segment3.PositiveEnd);
                        _input.ViewModel.General.PolygonGeometry.InsertFitting(_input, beam, segment3.NegativeEnd);

                        OutsideProfileCreator.AddSegment(beam);
                    }
                }
            }
            catch (Exception e)
            {
                // Because the try block wraps the whole loop, a failure on one stud also skips
                // every stud after it.
                this.LogError("Error in Create in ManualStanchionCreator", e);
            }
        }
    }
}
