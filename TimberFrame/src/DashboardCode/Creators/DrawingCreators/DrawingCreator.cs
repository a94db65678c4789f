/*
 * Builds one general arrangement drawing for each distinct Uda value among the selected
 * DrawingData items. Create groups the selection, then inserts and activates a drawing named after
 * the setting and that group's value. It hands the drawing to CreateView, which adds one view of
 * the group's first beam inside a restriction box sized from the setting. The view's axes come
 * from the beam's own coordinate system. After the views are placed, the drawing is modified and
 * closed, a message window reports the group count, and failures in either method are logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.DashboardCode.Creators.DrawingCreators.Models;
using TimberFrame.DashboardCode.Windows.DrawingDetailWindows.Models;
using Tekla.BIM.Geometry;
using Tekla.Structures.Drawing;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.Windows.MessageWindows.Models;
using Line = Tekla.Structures.Drawing.Line;
using ModelObject = Tekla.Structures.Model.ModelObject;

namespace TimberFrame.DashboardCode.Creators.DrawingCreators
{
    public class DrawingCreator
    {
        /// <summary>
        /// Supplies the drawing and view attribute names, the name and title, the half-sizes of the
        /// restriction box and the scale.
        /// </summary>
        private readonly DrawingDetailSetting _setting;
        private readonly ObservableCollection<DrawingData> _selected;
        private readonly DrawingHandler _drawingHandler;
        public DrawingCreator(DrawingDetailSetting setting, ObservableCollection<DrawingData> selected)
        {
            _setting = setting;
            _selected = selected;
            _drawingHandler = new DrawingHandler();
        }

        public void Create()
        {
            try
            {
                var source = _selected;

                if (!source.Any())
                {
                    return;
                }

                // Items that share a Uda value yield one drawing, and only the first item of each
                // group is drawn; for example, three beams tagged "A1" give one drawing of the
                // first of them.
                var groups = source.GroupBy(s => s.Uda).ToList();

                foreach (var group in groups)
                {
                    var data = group.First();

                    // The check runs once per group, so an empty setting logs one warning for
                    // every group and creates nothing.
                    if (string.IsNullOrEmpty(_setting.DrawingSetting))
                    {
                        this.LogWarning("Geen setting voor de tekening ingesteld. ");
                        continue;
                    }
                    
                    // The name joins the setting name and the group's value; for example, Name
                    // "Det" and Uda "A1" give "Det [A1]". A null Title1 becomes an empty string.
                    var generalArrangementDrawing = new GADrawing(_setting.DrawingSetting)
                    {
                        Name = _setting.Name + " [" + data.Uda + "]",
                        Title1 = _setting.Title1 ?? ""
                    };
                    generalArrangementDrawing.Insert();
                    
                    // The drawing is inserted first and then activated, so CreateView works on the
                    // open drawing; the true passed to CloseActiveDrawing keeps its changes.
                    _drawingHandler.SetActiveDrawing(generalArrangementDrawing, false);

                    var cs = data.Beam.GetCoordinateSystem();
                    var coordinateSystem3 = cs.ToCoordinateSystem3();

                    var yVector = coordinateSystem3.UnitY;
                    var zVector = coordinateSystem3.UnitZ;

                    // The view's X axis is the beam's negative local Y and its Y axis is the
                    // beam's local Z, so the view plane is perpendicular to the beam's length.
                    var system = new Tekla.Structures.Geometry3d.CoordinateSystem(cs.Origin, (-yVector).ToVector(), zVector.ToVector());

                    CreateView(system, data, generalArrangementDrawing);

                    generalArrangementDrawing.PlaceViews();


                    generalArrangementDrawing.Modify();
                    _drawingHandler.CloseActiveDrawing(true);
                }

                // groups.Count counts every Uda group the loop visited.
                this.LogMessageWindow(new MessageWindowInput()
                {
                    Title = "Klaar met genereren van tekeningen",
                    Message = $@"{groups.Count} Detail tekeningen gegenereerd. "
                });
            }
            catch (Exception ex)
            {
                this.LogError("Error in Create in DrawingCreator", ex);
            }
        }

        /// <summary>
        /// Adds one view showing only the given beam, with the same coordinate system used as both
        /// view and display system. Exceptions are logged here, so Create still places, modifies
        /// and closes the drawing when the view fails.
        /// </summary>
        private void CreateView(CoordinateSystem system, DrawingData drawingData, GADrawing generalDrawing)
        {
            try
            {
                var view = new Tekla.Structures.Drawing.View(generalDrawing.GetSheet(),
                    system,
                    system, new System.Collections.ArrayList(new List<Beam>() { drawingData.Beam }), _setting.ViewSetting)
                {
                    Name = _setting.Name + "-" + drawingData.Uda
                };
                // The box is symmetric around the view origin; for example, X = 500 gives -500 to
                // 500 along the view's X axis, and likewise for Y and Z.
                view.RestrictionBox.MaxPoint.X = _setting.X;
                view.RestrictionBox.MaxPoint.Y = _setting.Y;
                view.RestrictionBox.MaxPoint.Z = _setting.Z;
                view.RestrictionBox.MinPoint.X = -_setting.X;
                view.RestrictionBox.MinPoint.Y = -_setting.Y;
                view.RestrictionBox.MinPoint.Z = -_setting.Z;
                view.Attributes.Scale = _setting.Scale;
                view.Insert();
            }
            catch (Exception ex)
            {
                this.LogError("Error in CreateView in DrawingCreator", ex);
            }

        }
    }
}
