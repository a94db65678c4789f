// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Graphics: temporary graphics that features draw in contexts; each context records what
// is drawn (kind, text, points) so that the caller can read it.
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace Tekla.BIM.DirectManipulation.Services.Graphics
{
    public enum CurveType
    {
        Standard,
        Dashed,
        GrayDash,
        Ghost,
        LineCenterline,
        LineFull,
        Selected16,
        SharpGraphic,
        SolidGraphicDepth,
        Unknown32
    }

    public enum FaceType
    {
        BackAndForward,
        Coloring1st,
        Hatching,
        Line,
        NonPlanarSolid,
        PREVIEW,
        Preselection,
        Relation,
        Selection2,
        SharpUnpickable,
        Wire
    }

    public enum MeasurementEndPointSizeType
    {
        Small,
        Medium,
        ArrowHead
    }

    public enum ViewUpdateReason
    {
    }

    /// <summary>One drawn item: "Mesh", "Line", "Text" or "Measurement", its text and points.</summary>
    public class Graphic
    {
        public Graphic(string kind, string text, IEnumerable<Vector3> points)
        {
            Kind = kind;
            Text = text;
            Points = points.ToList();
        }

        public string Kind { get; }

        public string Text { get; }

        public IReadOnlyList<Vector3> Points { get; }
    }

    public interface IGraphicsContext
    {
        void Clear();

        void DrawMesh(List<Vector3> points);

        void DrawMesh(List<Vector3> points, FaceType faceType, bool flag = false, object style = null);

        void DrawMesh(Face3 face, FaceType faceType, bool flag = false, object style = null);

        void DrawLine(Segment3 segment, CurveType curveType = CurveType.Standard, object style = null, bool flag = false);

        void DrawLine(Vector3 startPoint, Vector3 endPoint, CurveType curveType = CurveType.Standard, object style = null, bool flag = false);

        void DrawText(string text, Vector3 location, object style = null);

        void DrawMeasurement(Segment3 segment, MeasurementEndPointSizeType endPointSize, object style = null, bool flag = false);

        void DrawMeasurement(Vector3 startPoint, Vector3 endPoint, UnitVector3 direction, MeasurementEndPointSizeType endPointSize,
            object style = null, bool flag = false);
    }

    /// <summary>Opens the graphics contexts of one connection.</summary>
    public class GraphicsDrawer
    {
        private readonly List<GraphicsContext> _contexts = new List<GraphicsContext>();

        /// <summary>Every item now drawn, in all contexts.</summary>
        public IEnumerable<Graphic> Graphics => _contexts.SelectMany(c => c.Graphics);

        public IGraphicsContext OpenContext()
        {
            var context = new GraphicsContext();
            _contexts.Add(context);
            return context;
        }

        /// <summary>Clears every context.</summary>
        public void Clear()
        {
            foreach (var context in _contexts)
            {
                context.Clear();
            }
        }
    }

    public class GraphicsContext : IGraphicsContext
    {
        private readonly List<Graphic> _graphics = new List<Graphic>();

        public IReadOnlyList<Graphic> Graphics => _graphics;

        public void Clear() => _graphics.Clear();

        public void DrawMesh(List<Vector3> points) => _graphics.Add(new Graphic("Mesh", null, points));

        public void DrawMesh(List<Vector3> points, FaceType faceType, bool flag = false, object style = null) => DrawMesh(points);

        public void DrawMesh(Face3 face, FaceType faceType, bool flag = false, object style = null) => DrawMesh(face.Points);

        public void DrawLine(Segment3 segment, CurveType curveType = CurveType.Standard, object style = null, bool flag = false) =>
            DrawLine(segment.NegativeEnd, segment.PositiveEnd);

        public void DrawLine(Vector3 startPoint, Vector3 endPoint, CurveType curveType = CurveType.Standard, object style = null, bool flag = false) =>
            _graphics.Add(new Graphic("Line", null, new[] { startPoint, endPoint }));

        public void DrawText(string text, Vector3 location, object style = null) => _graphics.Add(new Graphic("Text", text, new[] { location }));

        public void DrawMeasurement(Segment3 segment, MeasurementEndPointSizeType endPointSize, object style = null, bool flag = false) =>
            _graphics.Add(new Graphic("Measurement", segment.Length().ToString("0.#", System.Globalization.CultureInfo.InvariantCulture),
                new[] { segment.NegativeEnd, segment.PositiveEnd }));

        public void DrawMeasurement(Vector3 startPoint, Vector3 endPoint, UnitVector3 direction, MeasurementEndPointSizeType endPointSize,
            object style = null, bool flag = false) =>
            DrawMeasurement(new Segment3(startPoint, endPoint), endPointSize);
    }

    public static class AdvancedGraphicFactory
    {
        /// <summary>Draws the segment's length as a measurement.</summary>
        public static void DrawMeasurement(IGraphicsContext graphics, Segment3 segment,
            MeasurementEndPointSizeType endPointSize = MeasurementEndPointSizeType.Medium) =>
            graphics.DrawMeasurement(segment, endPointSize);
    }

    /// <summary>A graphic the host redraws when the view changes (zoom, rotation).</summary>
    public abstract class ViewDependentGraphic
    {
        protected abstract void DrawToView(IViewGraphicsContext viewContext, ViewUpdateReason reason, IGraphicsViewInfo lastViewInfo = null);
    }

    public interface IViewGraphicsContext
    {
        IGraphicsViewInfo ViewInfo { get; }
    }

    public interface IGraphicsViewInfo
    {
        double CameraZoomFactor { get; }
    }
}
