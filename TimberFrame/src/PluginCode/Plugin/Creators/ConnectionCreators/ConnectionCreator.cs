/*
 * Cuts seats for stanchion beams into the horizontal members they stand on or meet, and adds a
 * fitting at each stanchion end that gets a seat. Create gathers the stanchions from the frame's
 * start/end beams, the opening beams and a static list of registered GUIDs. It then builds
 * candidate faces for the bottom side, the top side or both. For each stanchion end it finds a
 * candidate face within 15, projects the stanchion's end outline onto an offset copy of that face,
 * and turns the result into a temporary contour plate. A BooleanPart uses that plate to cut the
 * candidate's part, and on success the plate is swapped for a fitting on the stanchion. The static
 * SetDefault and AddStanchion fill the shared GUID list that Create reads.
 */
namespace TimberFrame.PluginCode.Plugin.Creators.ConnectionCreators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TimberFrame.Framework.BaseLogics.OffsetLogics;
    using Framework.BaseExtensions;
    using Models;
    using Profiles;
    using Statics;
    using Tekla.Structures;
    using Tekla.Structures.Geometry3d;
    using Point = Tekla.Common.Geometry.Vector3;
    using Britemex.Logger.BaseLogger.Extensions;
    using Tekla.BIM.Geometry;
    using Tekla.Structures.Model;
    using Tekla.Common.Geometry;
    using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
    using TimberFrame.PluginCode.Plugin.Trackers;
    using TimberFrame.PluginCode.PluginSetup;
    using Tekla.Structures.Model.UI;

    /// <summary>
    /// Apart from the static GUID list, each instance only holds references taken from the plugin
    /// input when it is built.
    /// </summary>
    public class ConnectionCreator
    {
        /// <summary>
        /// Plugin input supplying the view model (connection settings, frame, openings, plane
        /// offset) and the picker geometry (start point and X/Y/Z axes).
        /// </summary>
        private readonly PluginInput _input;
        /// <summary>
        /// Connection settings read once in the constructor. If ConnectionModel is still null at
        /// that point, Create throws on its first check, and the catch there only logs it.
        /// </summary>
        private readonly ConnectionModel _connection;
        /// <summary>
        /// Handle to the running Tekla model. Every SelectModelObject lookup by GUID in this class
        /// goes through it.
        /// </summary>
        private readonly Model _model;

        /// <summary>
        /// The ConnectionModel reference is captured here, so SetDefault has to run before
        /// construction for a freshly created default model to be used.
        /// </summary>
        public ConnectionCreator(PluginInput input)
        {
            this._input = input;
            this._connection = this._input.ViewModel.General.ConnectionModel;
            this._model = new Model();
        }

        /// <summary>
        /// Entry point. It runs bottom work only when Create is set and top work only when
        /// CreateTop is set, using the same stanchion list for both. Any exception is logged and
        /// stops the remaining work for this call.
        /// </summary>
        public void Create()
        {
            try
            {
                if (!this._connection.Create && !this._connection.CreateTop)
                {
                    return;
                }

                // Stanchions are collected from several sources without removing duplicates, so a
                // beam listed twice gets processed twice.
                var selectedStanchions = new List<Beam>();
                if (this._connection.CreateOnStartStanchions)
                {
                    this.AddStartBeam(selectedStanchions, this._input.ViewModel.General.Frame.StartQ);
                    this.AddStartBeam(selectedStanchions, this._input.ViewModel.General.Frame.SecondStartQ);
                }

                if (this._connection.CreateOnEndStanchions)
                {
                    this.AddStartBeam(selectedStanchions, this._input.ViewModel.General.Frame.EndQ);
                    this.AddStartBeam(selectedStanchions, this._input.ViewModel.General.Frame.SecondEndQ);
                }

                // GUIDs registered through AddStanchion are added after the opening beams. A GUID
                // that no longer resolves to a Beam is silently skipped.
                selectedStanchions.AddRange(this._input.ViewModel.General.GetOpeningBeams());
                foreach (var guid in _stanchions)
                {
                    var stanchion = this._model.SelectModelObject(new Identifier(guid)) as Beam;
                    if (stanchion != null)
                    {
                        selectedStanchions.Add(stanchion);
                    }
                }

                // Bottom faces are built from bottom tracks and top faces from top tracks. Each
                // side's faces are only computed when that side is requested.
                if (this._connection.Create)
                {
                    var faces = this.GetBottomFaces(this._model);
                    this.CreateBottomConnection(faces, selectedStanchions);
                }

                if (this._connection.CreateTop)
                {
                    var faces = this.GetTopFaces(this._model);
                    this.CreateTopConnection(faces, selectedStanchions);
                }
            }
            catch (Exception e)
            {
                this.LogError(methodName: "Error in Create in ConnectionCreator", e);
            }
        }

        /// <summary>
        /// Resolves a frame beam by its GUID and appends it only if the model object is a Beam.
        /// Missing or non-beam objects are ignored.
        /// </summary>
        private void AddStartBeam(List<Beam> stanchions, FrameBeamQ frameBeam)
        {
            var startStanchion = this._model.SelectModelObject(new Identifier(frameBeam.Guid)) as Beam;
            if (startStanchion != null)
            {
                stanchions.Add(startStanchion);
            }
        }

        /// <summary>
        /// Collects candidate faces for bottom connections, in this order: bottom tracks, then
        /// opening top beams and their extra top profiles, then the connection's BottomStart and
        /// BottomEnd beams. GetClosestFace takes the first entry within range, so this order
        /// decides which part gets cut when two are close. If something throws, the faces gathered
        /// so far are still returned.
        /// </summary>
        private List<ConnectionFace> GetBottomFaces(Model model)
        {
            var allFaces = new List<ConnectionFace>();
            try
            {
                var bottomTracks = PartTracker.GetBottomTracks();
                foreach (var beam in bottomTracks)
                {
                    // Null tracks and tracks with an invalid identifier, for example deleted
                    // parts, are skipped before any solid is requested.
                    if (beam == null)
                    {
                        continue;
                    }

                    if (!beam.Identifier.IsValid())
                    {
                        continue;
                    }

                    var solid = beam.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var faces = solid.GetSolidFaces().ToList();
                    // Keeps only the faces whose area is within 5 of the largest. For example,
                    // with face areas 60000, 60000, 9000 and 9000 the threshold is 59995, so only
                    // the two broad faces remain.
                    var biggestFace = faces.Max(s => s.Area()) - 5;
                    var filteredFaces = faces.Where(s => s.Area() > biggestFace).ToList();
                    allFaces.Add(new ConnectionFace()
                    {
                        Faces = filteredFaces,
                        Part = beam,
                    });
                }

                // Only openings whose top beam is marked for creation contribute faces, and their
                // extra top profiles are only considered under the same condition.
                foreach (var opening in this._input.ViewModel.General.Openings)
                {
                    if (opening.TopQ.Create)
                    {
                        var element = model.SelectModelObject(new Identifier(opening.TopQ.Guid)) as Beam;
                        if (element != null)
                        {
                            var openingFaces = this.GetOpeningFace(element);
                            allFaces.Add(new ConnectionFace()
                            {
                                Faces = openingFaces,
                                Part = element,
                            });
                        }

                        // Reads TopProfiles by index up to NumberOfExtraTopProfiles. A shorter
                        // list makes the indexer throw, and the catch below then ends collection
                        // early.
                        if (opening.NumberOfExtraTopProfiles > 0)
                        {
                            for (int i = 0; i < opening.NumberOfExtraTopProfiles; i++)
                            {
                                var topProfile = opening.TopProfiles[i];
                                var xtraTopProfile = model.SelectModelObject(new Identifier(topProfile.Guid)) as Beam;
                                if (xtraTopProfile != null)
                                {
                                    var openingFaces = this.GetOpeningFace(xtraTopProfile);
                                    allFaces.Add(new ConnectionFace()
                                    {
                                        Faces = openingFaces,
                                        Part = xtraTopProfile,
                                    });
                                }
                            }
                        }
                    }
                }

                // The connection's BottomStart and BottomEnd beams are optional. Each one adds its
                // broad faces only if its GUID resolves to a Beam.
                var point = model.SelectModelObject(new Identifier(this._connection.BottomStartGuid)) as Beam;
                if (point != null)
                {
                    var solid = point.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var faces = solid.GetSolidFaces().ToList();
                    var biggestFace = faces.Max(s => s.Area()) - 5;
                    var filteredFaces = faces.Where(s => s.Area() > biggestFace).ToList();
                    allFaces.Add(new ConnectionFace()
                    {
                        Faces = filteredFaces,
                        Part = point,
                    });
                }

                var point2 = model.SelectModelObject(new Identifier(this._connection.BottomEndGuid)) as Beam;
                if (point2 != null)
                {
                    var solid = point2.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var faces = solid.GetSolidFaces().ToList();
                    var biggestFace = faces.Max(s => s.Area()) - 5;
                    var filteredFaces = faces.Where(s => s.Area() > biggestFace).ToList();
                    allFaces.Add(new ConnectionFace()
                    {
                        Faces = filteredFaces,
                        Part = point2,
                    });
                }
            }
            catch (Exception e)
            {
                // On failure the partial list is still returned, so CreateBottomConnection runs
                // against whatever faces were collected.
                this.LogError(methodName: "Error in GetBottomFaces in ConnectionCreator", e);
            }

            return allFaces;
        }

        /// <summary>
        /// Takes the broad faces of an opening beam, using the same within-5 area filter, and
        /// replaces each one with an offset copy built by OffsetCreator. Callers store these offset
        /// faces in place of the beam's real faces.
        /// </summary>
        private List<Face3> GetOpeningFace(Beam topOpening)
        {
            var openingFaces = topOpening.GetSolid(Solid.SolidCreationTypeEnum.NORMAL).GetSolidFaces().ToList();
            var biggestFace = openingFaces.Max(s => s.Area()) - 5;
            var filteredFaces = openingFaces.Where(s => s.Area() > biggestFace).ToList();
            var filteredFacesNew = new List<Face3>();
            foreach (var face3 in filteredFaces)
            {
                // Points are reordered from StartPointForReordering along AxisX before offsetting,
                // so the positional offset list is applied to the face's corners in a known order.
                var reordered = face3.Points.GetReorderedPointsInDirection(
                    this._input.PickerInput.StartPointForReordering,
                    this._input.PickerInput.AxisX);
                // Offset list of four values (0, -100, 0, -100) given in the reordered point
                // order. The third OffsetCreator argument is 0 here.
                var offsets = new List<double>
                {
                    0, -100, 0, -100,
                };
                var offsetPoints = new OffsetCreator(reordered, offsets, 0).GetPoints();
                filteredFacesNew.Add(new Face3(offsetPoints));
            }

            return filteredFacesNew;
        }

        /// <summary>
        /// Mirror of GetBottomFaces for the top side: top tracks, then opening bottom beams and
        /// their extra bottom profiles, then the TopStart and TopEnd beams, in that priority order.
        /// Partial results are returned on failure.
        /// </summary>
        private List<ConnectionFace> GetTopFaces(Model model)
        {
            var allFaces = new List<ConnectionFace>();
            try
            {
                var bottomTracks = PartTracker.GetTopTracks();
                foreach (var beam in bottomTracks)
                {
                    if (beam == null)
                    {
                        continue;
                    }

                    if (!beam.Identifier.IsValid())
                    {
                        continue;
                    }

                    var solid = beam.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var faces = solid.GetSolidFaces().ToList();
                    var biggestFace = faces.Max(s => s.Area()) - 5;
                    var filteredFaces = faces.Where(s => s.Area() > biggestFace).ToList();
                    allFaces.Add(new ConnectionFace()
                    {
                        Faces = filteredFaces,
                        Part = beam,
                    });
                }

                foreach (var opening in this._input.ViewModel.General.Openings)
                {
                    if (opening.BottomQ.Create)
                    {
                        var element = model.SelectModelObject(new Identifier(opening.BottomQ.Guid)) as Beam;
                        if (element != null)
                        {
                            // Inline version of the GetOpeningFace steps, with the same area
                            // filter, reordering and (0, -100, 0, -100) offsets, applied to the
                            // opening's bottom beam.
                            var openingFaces = element.GetSolid(Solid.SolidCreationTypeEnum.NORMAL).GetSolidFaces().ToList();
                            var biggestFace = openingFaces.Max(s => s.Area()) - 5;
                            var filteredFaces = openingFaces.Where(s => s.Area() > biggestFace).ToList();
                            var filteredFacesNew = new List<Face3>();
                            foreach (var face3 in filteredFaces)
                            {
                                var reordered = face3.Points.GetReorderedPointsInDirection(
                                    this._input.PickerInput.StartPointForReordering,
                                    this._input.PickerInput.AxisX);
                                var offsets = new List<double>
                                {
                                    0, -100, 0, -100,
                                };
                                var offsetPoints = new OffsetCreator(reordered, offsets, 0).GetPoints();
                                filteredFacesNew.Add(new Face3(offsetPoints));
                            }

                            allFaces.Add(new ConnectionFace()
                            {
                                Faces = filteredFacesNew,
                                Part = element,
                            });
                        }

                        // Extra bottom profiles are indexed up to NumberOfExtraBottomProfiles,
                        // with the same list-length dependence as the top variant.
                        if (opening.NumberOfExtraBottomProfiles > 0)
                        {
                            for (int i = 0; i < opening.NumberOfExtraBottomProfiles; i++)
                            {
                                var topProfile = opening.BottomProfiles[i];
                                var xtraTopProfile = model.SelectModelObject(new Identifier(topProfile.Guid)) as Beam;
                                if (xtraTopProfile != null)
                                {
                                    var openingFaces = this.GetOpeningFace(xtraTopProfile);
                                    allFaces.Add(new ConnectionFace()
                                    {
                                        Faces = openingFaces,
                                        Part = xtraTopProfile,
                                    });
                                }
                            }
                        }
                    }
                }

                // The TopStart and TopEnd beams contribute their unmodified broad faces when their
                // GUIDs resolve.
                var point = model.SelectModelObject(new Identifier(this._connection.TopStartGuid)) as Beam;
                if (point != null)
                {
                    var solid = point.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var faces = solid.GetSolidFaces().ToList();
                    var biggestFace = faces.Max(s => s.Area()) - 5;
                    var filteredFaces = faces.Where(s => s.Area() > biggestFace).ToList();
                    allFaces.Add(new ConnectionFace()
                    {
                        Faces = filteredFaces,
                        Part = point,
                    });
                }

                var point2 = model.SelectModelObject(new Identifier(this._connection.TopEndGuid)) as Beam;
                if (point2 != null)
                {
                    var solid = point2.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var faces = solid.GetSolidFaces().ToList();
                    var biggestFace = faces.Max(s => s.Area()) - 5;
                    var filteredFaces = faces.Where(s => s.Area() > biggestFace).ToList();
                    allFaces.Add(new ConnectionFace()
                    {
                        Faces = filteredFaces,
                        Part = point2,
                    });
                }
            }
            catch (Exception e)
            {
                // Faces gathered before the exception are kept and returned below.
                this.LogError(methodName: "Error in GetTopFaces in ConnectionCreator", e);
            }

            return allFaces;
        }

        /// <summary>
        /// For each stanchion: takes its lower end, removes fittings near it, and finds a bottom
        /// candidate face within 15. It then projects the corners of the stanchion face nearest
        /// that face onto a copy offset by -100, and cuts the candidate part with a plate Depth+2
        /// thick. Stanchions without a nearby face, or with fewer than three projected corners, are
        /// skipped. An exception ends the loop for the remaining stanchions.
        /// </summary>
        private void CreateBottomConnection(List<ConnectionFace> faces, List<Beam> stanchions)
        {
            try
            {
                foreach (var stanchion in stanchions)
                {
                    var line = stanchion.GetCenterLine(false)
                        .Cast<Tekla.Structures.Geometry3d.Point>()
                        .ToList()
                        .ToVector3List()
                        .ToSegment();
                    // Makes NegativeEnd the lower point of the center line, so every later use of
                    // NegativeEnd refers to the bottom end.
                    if (line.NegativeEnd.Z > line.PositiveEnd.Z)
                    {
                        line = new Segment3(line.PositiveEnd, line.NegativeEnd);
                    }

                    // Deletes Fitting booleans whose plane origin lies near the bottom end, so the
                    // fitting created below is the only one there. Other boolean types are left
                    // alone.
                    var booleans = stanchion.GetBooleans();
                    while (booleans.MoveNext())
                    {
                        if (booleans.Current is Fitting fitting)
                        {
                            var distance = fitting.Plane.Origin.ToVector3().DistanceTo(line.NegativeEnd);
                            var length = line.Length();
                            // The 200 range is clamped to the stanchion length. For example, a 150
                            // long stanchion loses fittings within 150 of its lower end, while a
                            // 3000 long one loses only those within 200.
                            var cut = 200d;
                            if (cut > length)
                            {
                                cut = length;
                            }

                            if (distance < cut)
                            {
                                fitting.Delete();
                            }
                        }
                    }

                    // Finds the first candidate (in GetBottomFaces order) whose nearest face is
                    // within 15 of the lower end.
                    var closestFace = this.GetClosestFace(faces, line.NegativeEnd);
                    if (closestFace == null)
                    {
                        continue;
                    }

                    var face = closestFace.Faces.First();
                    var solid = stanchion.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var allSolidFaces = solid.GetSolidFaces().ToList();
                    // Picks the stanchion face whose corner centroid is closest to the candidate
                    // face. Because the comparison is strict, a tie keeps the later face.
                    var wantedSolidFace = allSolidFaces.Aggregate((s1, s2) =>
                        face.DistanceTo(s1.Points.GetCentroid()) < face.DistanceTo(s2.Points.GetCentroid()) ? s1 : s2);
                    var points = wantedSolidFace.Points.ToList();
                    var intersects = new List<Point>();
                    // Offset copy of the candidate face, using an empty per-side list and a single
                    // -100 argument. The stanchion corners are projected onto this copy rather
                    // than onto the face itself.
                    var offsetFace = new OffsetCreator(
                        closestFace.Faces.First().Points.ToList(),
                        new List<double>(),
                        -100).GetPoints();
                    foreach (var point in points)
                    {
                        // Each corner gives a 250 long segment built with AxisZ. Corners whose
                        // segment misses the offset face add no point.
                        var central = new Segment3(point, this._input.PickerInput.AxisZ, 250);
                        var intersection = new Face3(offsetFace).IntersectionWith(central, false, GeometryTolerance.Graphics);
                        if (intersection != null)
                        {
                            intersects.Add(intersection.Value);
                        }
                    }

                    // Fewer than three points cannot form a contour plate, so this stanchion is
                    // skipped.
                    if (intersects.Count < 3)
                    {
                        continue;
                    }

                    // The reorder origin takes X and Z from the picked start point and Y from
                    // PlaneOffset, so the intersection points are ordered along AxisY from the
                    // wall plane.
                    var startPoint = new Point(this._input.PickerInput.StartPoint.X,
                        this._input.ViewModel.General.PlaneOffset,
                        this._input.PickerInput.StartPoint.Z);
                    var secondSort = intersects.GetReorderedPointsInDirection(startPoint,
                        this._input.PickerInput.AxisY);
                    // A nonzero angle between the face normal and the stanchion direction (beyond
                    // graphics tolerance) adds an extra -8 to both play offsets. Only an exactly
                    // parallel stanchion avoids it.
                    var rotation = face.Normal.AngleTo(line.Direction);
                    var yOffset = 0d;
                    var xOffset = 0d;
                    if (!rotation.Zero(GeometryTolerance.Graphics))
                    {
                        xOffset = -8;
                        yOffset = -8;
                    }

                    // Per-side offsets in the reordered point order. For example, PlayLeft 3 and
                    // PlayRight 2 on an angled stanchion give (-11, -5, -10, -5).
                    var offsets = new List<double>
                    {
                        -this._connection.PlayLeft + yOffset, -5, -this._connection.PlayRight + xOffset, -5,
                    };
                    var finalPoints = new OffsetCreator(secondSort, offsets, 0).GetPoints();
                    var polygon = new ContourPlate()
                    {
                        Name = this._connection.Name,
                    };
                    // Plate thickness is Depth + 2. Together with DepthOffset -2 below, the plate
                    // reaches past the face it cuts.
                    polygon.Profile.ProfileString = $"{this._connection.Depth + 2}";
                    polygon.Class = "BlOpCl";
                    polygon.Material.MaterialString = "BlOpCl";
                    // BEHIND places the plate thickness on the opposite side from the FRONT used
                    // for top connections.
                    polygon.Position.Depth = Position.DepthEnum.BEHIND;
                    polygon.Position.DepthOffset = -2;
                    foreach (var vector3 in finalPoints)
                    {
                        polygon.AddContourPoint(new ContourPoint(vector3.ToPoint(), null));
                    }

                    polygon.Insert();
                    // The candidate part found for this end is the one that receives the cut, and
                    // the temporary plate is the cutting shape.
                    var boolean = new BooleanPart()
                    {
                        Father = closestFace.Part,
                        OperativePart = polygon,
                    };
                    // The plate is deleted only after a successful cut, and the fitting is created
                    // only in that case. If the cut insert fails, the plate stays in the model and
                    // no fitting is made.
                    if (boolean.Insert())
                    {
                        polygon.Delete();
                        // Fitting plane origin sits Depth below the first sorted point along
                        // AxisZ. For example, with Depth 45 it lies 45 against AxisZ from
                        // secondSort[0].
                        var centerPoint = secondSort[0] - (this._connection.Depth * this._input.PickerInput.AxisZ);
                        // The two in-plane directions run from the first sorted point to the
                        // second and to the last.
                        var firstDirection = new Segment3(secondSort[0], secondSort[1]).Direction;
                        var secondDirection = new Segment3(secondSort[0], secondSort.Last()).Direction;
                        FittingHelper.CreateFitting(stanchion,centerPoint,firstDirection,secondDirection);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError(methodName: "Error in CreateBottomConnection in ConnectionCreator", e);
            }
        }

        /// <summary>
        /// Returns the first entry in the given order whose nearest face has a rounded distance
        /// below 15 to the point, wrapped with just that one face. It does not search for the
        /// overall nearest. It returns null when nothing qualifies or when an exception occurs, for
        /// example when an entry has no faces.
        /// </summary>
        private ConnectionFace GetClosestFace(List<ConnectionFace> faces, Point point)
        {
            try
            {
                foreach (var file in faces)
                {
                    // Aggregate keeps the nearer of each pair, so on equal distances the later
                    // face wins. On an empty Faces list it throws, which ends the search with
                    // null.
                    var closestFace = file.Faces.Aggregate((s1, s2) =>
                        s1.DistanceTo(point) < s2.DistanceTo(point) ? s1 : s2);
                    var distance = closestFace.DistanceTo(point).Round();
                    // The distance is rounded before the check, so a raw value is compared after
                    // rounding against the 15 limit.
                    if (distance < 15)
                    {
                        return new ConnectionFace()
                        {
                            Part = file.Part,
                            Faces = new List<Face3>
                            {
                                closestFace,
                            },
                        };
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError(methodName: "Error in GetClosestFace in ConnectionCreator", e);
            }

            return null;
        }

        /// <summary>
        /// Top-side counterpart of CreateBottomConnection. It works on the upper end, uses a -200
        /// face offset, places the plate on the FRONT side, and puts the fitting DepthTop above the
        /// first sorted point. Its fitting cleanup and angle test also differ from the bottom side.
        /// </summary>
        private void CreateTopConnection(List<ConnectionFace> faces, List<Beam> stanchions)
        {
            try
            {
                foreach (var stanchion in stanchions)
                {
                    var line = stanchion.GetCenterLine(false)
                        .Cast<Tekla.Structures.Geometry3d.Point>()
                        .ToList()
                        .ToVector3List()
                        .ToSegment();
                    // Makes PositiveEnd the upper point of the center line, so PositiveEnd refers
                    // to the top end below.
                    if (line.PositiveEnd.Z < line.NegativeEnd.Z)
                    {
                        line = new Segment3(line.PositiveEnd, line.NegativeEnd);
                    }

                    var booleans = stanchion.GetBooleans();
                    while (booleans.MoveNext())
                    {
                        if (booleans.Current is Fitting fitting)
                        {
                            var distance = fitting.Plane.Origin.ToVector3().DistanceTo(line.PositiveEnd);
                            // When the stanchion is shorter than 250 after rounding, no fittings
                            // are deleted at all, unlike the clamped range on the bottom side.
                            // Otherwise fittings within 250 of the top end are removed.
                            var lengde = line.Length().Round();
                            if (lengde < 250)
                            {
                                continue;
                            }

                            if (distance < 250)
                            {
                                fitting.Delete();
                            }
                        }
                    }

                    // Searches the top candidate faces from the upper end of the stanchion.
                    var closestFace = this.GetClosestFace(faces, line.PositiveEnd);
                    if (closestFace == null)
                    {
                        continue;
                    }

                    var face = closestFace.Faces.First();
                    var solid = stanchion.GetSolid(Solid.SolidCreationTypeEnum.NORMAL);
                    var allSolidFaces = solid.GetSolidFaces().ToList();
                    var wantedSolidFace = allSolidFaces.Aggregate((s1, s2) =>
                        face.DistanceTo(s1.Points.GetCentroid()) < face.DistanceTo(s2.Points.GetCentroid()) ? s1 : s2);
                    var points = wantedSolidFace.Points.ToList();
                    var intersects = new List<Point>();
                    // The top side projects onto a copy offset by -200, compared with -100 for the
                    // bottom side.
                    var offsetFace = new OffsetCreator(
                        closestFace.Faces.First().Points.ToList(),
                        new List<double>(),
                        -200).GetPoints();
                    foreach (var point in points)
                    {
                        var central = new Segment3(point, this._input.PickerInput.AxisZ, 250);
                        var intersection = new Face3(offsetFace).IntersectionWith(central, false, GeometryTolerance.Graphics);
                        if (intersection != null)
                        {
                            intersects.Add(intersection.Value);
                        }
                    }

                    if (intersects.Count < 3)
                    {
                        continue;
                    }

                    var startPoint = new Point(this._input.PickerInput.StartPoint.X,
                        this._input.ViewModel.General.PlaneOffset,
                        this._input.PickerInput.StartPoint.Z);
                    var secondSort = intersects.GetReorderedPointsInDirection(startPoint,
                        this._input.PickerInput.AxisY);
                    var rotation = face.Normal.AngleTo(line.Direction);
                    var yOffset = 0d;
                    var xOffset = 0d;
                    // The extra -8 applies only when the rounded angle in degrees is not a
                    // multiple of 90. For example, 90° or 180° gives no extra play and 85° does,
                    // whereas the bottom side adds it for any nonzero angle.
                    if (rotation.Degrees.Round() % 90 != 0)
                    {
                        yOffset = -8;
                        xOffset = -8;
                    }

                    var offsets = new List<double>
                    {
                        -this._connection.PlayLeftTop + xOffset, -5, -this._connection.PlayRightTop + yOffset, -5,
                    };
                    var finalPoints = new OffsetCreator(secondSort, offsets, 0).GetPoints();
                    var polygon = new ContourPlate()
                    {
                        Name = this._connection.NameTop,
                    };
                    // Top plate thickness is DepthTop + 2, using the top-specific name and play
                    // values.
                    polygon.Profile.ProfileString = $"{this._connection.DepthTop + 2}";
                    polygon.Class = "BlOpCl";
                    polygon.Material.MaterialString = "BlOpCl";
                    // FRONT places the plate thickness on the opposite side from the bottom
                    // plate's BEHIND.
                    polygon.Position.Depth = Position.DepthEnum.FRONT;
                    polygon.Position.DepthOffset = -2;
                    foreach (var vector3 in finalPoints)
                    {
                        polygon.AddContourPoint(new ContourPoint(vector3.ToPoint(), null));
                    }

                    polygon.Insert();
                    var boolean = new BooleanPart()
                    {
                        Father = closestFace.Part,
                        OperativePart = polygon,
                    };
                    if (boolean.Insert())
                    {
                        polygon.Delete();
                        // Fitting plane origin sits DepthTop along AxisZ from the first sorted
                        // point. For example, DepthTop 45 puts it 45 above secondSort[0].
                        var centerPoint = secondSort[0] + (this._connection.DepthTop * this._input.PickerInput.AxisZ);
                        var firstDirection = new Segment3(secondSort[0], secondSort[1]).Direction;
                        var secondDirection = new Segment3(secondSort[0], secondSort.Last()).Direction;
                        FittingHelper.CreateFitting(stanchion,centerPoint,firstDirection,secondDirection);
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError(methodName: "Error in CreateTopConnection in ConnectionCreator", e);
            }
        }

        /// <summary>
        /// Ensures the input has a ConnectionModel, filling it from ConnectionModel.GetDefault when
        /// it is null, and clears the shared stanchion GUID list. Call it before constructing a
        /// ConnectionCreator and before registering stanchions with AddStanchion. Errors are logged
        /// and not rethrown.
        /// </summary>
        public static void SetDefault(PluginInput input)
        {
            try
            {
                if (input.ViewModel.General.ConnectionModel == null)
                {
                    input.ViewModel.General.ConnectionModel = ConnectionModel.GetDefault();
                }
                // Replacing the list discards every GUID registered earlier, because the static
                // list would otherwise carry them into the next Create.
                _stanchions = new List<Guid>();
            }
            catch (Exception e)
            {
                e.LogError(methodName: "Error in SetDefault in ConnectionCreator", e);
            }
        }

        /// <summary>
        /// Registers a part GUID for Create to treat as a stanchion. There is no duplicate check,
        /// and a GUID that does not resolve to a Beam is skipped later in Create.
        /// </summary>
        public static void AddStanchion(Guid part)
        {
            _stanchions.Add(part);
        }

        /// <summary>
        /// Static, so it is shared by every ConnectionCreator instance and lives until SetDefault
        /// replaces it.
        /// </summary>
        private static List<Guid> _stanchions = new List<Guid>();
    }
}
