/*
 * Places detail label parts on opening profiles in the open Tekla model and rebuilds the view
 * model's detail list. Create matches each detail to an opening, picks the profile for the
 * detail's location and calls AddDetail. AddDetail reads that beam's center line, inserts a label
 * part at the detail's offset along it and writes the detail number to a user-defined attribute.
 * Details with no opening Guid, or with no opening to fall back on, are left out of the rebuilt
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Models;
using TimberFrame.PluginCode.Plugin.Creators.DetailCreators.Profiles;
using TimberFrame.PluginCode.PluginSetup;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.DetailCreators
{
    public class DetailCreator
    {
        private readonly PluginInput _input;
        private readonly Model _model;

        public DetailCreator(PluginInput input)
        {
            _input = input;
            // Connects to the currently open Tekla Structures model, which AddDetail queries by
            // profile Guid.
            _model = new Model();
        }

        public void Create()
        {
            try
            {
                var details = new List<Detail>();

                foreach (var detail in _input.ViewModel.General.Details)
                {
                    // A detail tied to no opening is skipped, and so dropped from the list.
                    if (detail.OpeningGuid == Guid.Empty) continue;

                    // A detail whose opening Guid matches no opening falls back to the first
                    // opening. The detail is dropped with a warning only when there are no
                    // openings at all.
                    var opening = _input.ViewModel.General.Openings.FirstOrDefault(s => s.Guid.Equals(detail.OpeningGuid));

                    if (opening == null)
                    {
                        opening = _input.ViewModel.General.Openings.FirstOrDefault();
                    }

                    if (opening != null)
                    {
                        switch (detail.DetailLocation)
                        {
                            // Bottom and top profiles are used only when they are created. Right
                            // and left use the first profile of their list, and an empty list
                            // throws. The outer catch logs that error, and Details is then left
                            // unchanged for the whole call.
                            case Enums.DetailLocation.OpeningBottom:
                                if (opening.BottomQ.Create)
                                    AddDetail(detail, opening.BottomQ);
                                break;
                            case Enums.DetailLocation.OpeningRight:
                                AddDetail(detail, opening.RightProfiles.First());
                                break;
                            case Enums.DetailLocation.OpeningTop:
                                if (opening.TopQ.Create)
                                    AddDetail(detail, opening.TopQ);
                                break;
                            case Enums.DetailLocation.OpeningLeft:
                                AddDetail(detail, opening.LeftProfiles.First());
                                break;
                        }

                        // The detail is kept whenever an opening was found, even if its profile
                        // was not created or no beam was found for it.
                        details.Add(detail);
                    }
                    else
                    {
                        ExtendIHost.LogWarning(this,
                            "Geen opening gevonden die past bij het detail. Detail wordt verwijderd in Create in DetailCreator");
                    }
                }

                _input.ViewModel.General.Details = details;
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in Create in DetailCreator", e);
            }
        }

        private void AddDetail(Detail detail, BaseBeamQ profile)
        {
            try
            {
                // A profile with no matching beam in the model is skipped without a message.
                var beam = _model.SelectModelObject(new Identifier(profile.Guid)) as Beam;

                if (beam == null) return;

                var centerLine = beam.GetCenterLine(false).Cast<Point>().ToVector3List();
                var segment = centerLine.ToSegment();

                // The start point is the center line origin moved by OffsetOnLine along the
                // direction. For example, with origin (0,0,0), direction (1,0,0) and an offset of
                // 500, the start point is (500,0,0).
                var startPoint = segment.Origin + detail.OffsetOnLine * segment.Direction;
                var detailSegment = new Segment3(startPoint, segment.Direction, 1);

                var detailBeam = detail.DetailQ.Insert(detailSegment, Plugin.Enums.Zone.None);

                detailBeam.SetUserProperty("proIfcEntityOvrd", "None");

                // The location is stored before the detail number check, so details without a
                // number still record where they were placed.
                detail.Location = startPoint;

                if (string.IsNullOrEmpty(detail.DetailNumber)) return;

                // The number is written only when both the detail number and the attribute name
                // are set. A missing number returns quietly, while a missing attribute name logs a
                // warning.
                if (!string.IsNullOrEmpty(_input.ViewModel.General.DetailUserDefinedAttribute))
                {
                    detailBeam.SetUserProperty(_input.ViewModel.General.DetailUserDefinedAttribute, detail.DetailNumber);
                }
                else
                {
                    ExtendIHost.LogWarning(this,
                        "Userdefined attribute is empty, can't write the detail number to an UDA.");
                }
            }
            catch (Exception e)
            {
                ExtendIHost.LogError(this, "Error in AddDetail in DetailCreator", e);
            }
        }
    }
}
