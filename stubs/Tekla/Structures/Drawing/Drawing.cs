// Stand-in for Tekla.Structures.Drawing (the drawings of the Tekla Structures host): see README.
// Drawings are kept in memory: an inserted drawing joins the host's list and one drawing at a time is
// the active (open) one. A drawing's sheet holds its views; a view shows the model objects it was made
// with (parts as drawing parts, grids as drawing grids with their lines) and the dimension sets made in
// it. Points in a view are in the view's coordinate system.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Drawing
{
    public class DrawingHandler
    {
        private static readonly List<Drawing> Drawings = new List<Drawing>();
        private static Drawing _active;

        public Drawing GetActiveDrawing() => _active;

        /// <summary>Opens an inserted drawing.</summary>
        public bool SetActiveDrawing(Drawing drawing, bool visible)
        {
            if (!Drawings.Contains(drawing))
            {
                return false;
            }

            _active = drawing;
            return true;
        }

        public bool CloseActiveDrawing(bool saveChanges)
        {
            var closed = _active != null;
            _active = null;
            return closed;
        }

        /// <summary>The drawings of the model, in the order they were inserted.</summary>
        public DrawingEnumerator GetDrawings() => new DrawingEnumerator(Drawings.ToList());

        internal static void Add(Drawing drawing)
        {
            if (!Drawings.Contains(drawing))
            {
                Drawings.Add(drawing);
            }
        }

        internal static bool Contains(Drawing drawing) => Drawings.Contains(drawing);
    }

    public abstract class Drawing
    {
        private readonly ContainerView _sheet = new ContainerView();

        public string Name { get; set; } = string.Empty;

        public string Title1 { get; set; } = string.Empty;

        public ContainerView GetSheet() => _sheet;

        public bool Insert()
        {
            DrawingHandler.Add(this);
            return true;
        }

        public bool Modify() => DrawingHandler.Contains(this);

        public bool CommitChanges() => DrawingHandler.Contains(this);

        /// <summary>Lays the views out on the sheet: their place is not kept here.</summary>
        public bool PlaceViews() => DrawingHandler.Contains(this);
    }

    /// <summary>A general arrangement drawing, made with the drawing attribute file of that name.</summary>
    public class GADrawing : Drawing
    {
        public GADrawing(string attributes)
        {
        }
    }

    public class DrawingEnumerator : Enumerator<Drawing>
    {
        internal DrawingEnumerator(IEnumerable<Drawing> drawings) : base(drawings)
        {
        }
    }

    public class DrawingObjectEnumerator : Enumerator<DrawingObject>
    {
        internal DrawingObjectEnumerator(IEnumerable<DrawingObject> objects) : base(objects)
        {
        }
    }

    public abstract class DrawingObject
    {
    }

    /// <summary>The sheet of a drawing: it holds the views.</summary>
    public class ContainerView
    {
        internal readonly List<View> Views = new List<View>();

        public DrawingObjectEnumerator GetAllViews() => new DrawingObjectEnumerator(Views);

        /// <summary>The views and every object in them.</summary>
        public DrawingObjectEnumerator GetAllObjects() =>
            new DrawingObjectEnumerator(Views.Cast<DrawingObject>().Concat(Views.SelectMany(v => v.Objects)));
    }

    public class View : DrawingObject
    {
        private readonly ContainerView _sheet;
        private readonly CoordinateSystem _coordinateSystem;
        private readonly List<Model.ModelObject> _modelObjects;

        /// <summary>A view of the given model objects, looking along the coordinate system's Z.</summary>
        public View(ContainerView sheet, CoordinateSystem viewCoordinateSystem, CoordinateSystem displayCoordinateSystem, ArrayList modelObjects, string attributes)
        {
            _sheet = sheet;
            _coordinateSystem = viewCoordinateSystem;
            _modelObjects = modelObjects.OfType<Model.ModelObject>().ToList();
        }

        public string Name { get; set; } = string.Empty;

        public AABB RestrictionBox { get; } = new AABB(new Point(), new Point());

        public ViewAttributes Attributes { get; } = new ViewAttributes();

        internal List<DrawingObject> Objects { get; } = new List<DrawingObject>();

        /// <summary>Puts the view on its sheet with a drawing object for each part and grid it shows.</summary>
        public bool Insert()
        {
            var toView = MatrixFactory.ToCoordinateSystem(_coordinateSystem);
            foreach (var modelObject in _modelObjects)
            {
                if (modelObject is Model.Part)
                {
                    Objects.Add(new Part(modelObject.Identifier));
                }

                if (modelObject is Model.Grid grid && Model.ModelStore.Objects.TryGetValue(grid.Identifier.ID, out var stored))
                {
                    var lines = ((Model.Grid)stored).Lines()
                        .Select(l => new GridLine(new GridLabel(l.Label, toView.Transform(l.Start)), new GridLabel(l.Label, toView.Transform(l.End))));
                    Objects.Add(new Grid(grid.Identifier, lines));
                }
            }

            _sheet.Views.Add(this);
            return true;
        }

        public class ViewAttributes
        {
            public double Scale { get; set; } = 1;
        }
    }

    /// <summary>A drawing object that shows a model object.</summary>
    public abstract class ModelObject : DrawingObject
    {
        protected ModelObject(Identifier modelIdentifier)
        {
            ModelIdentifier = modelIdentifier;
        }

        public Identifier ModelIdentifier { get; }
    }

    public class Part : ModelObject
    {
        internal Part(Identifier modelIdentifier) : base(modelIdentifier)
        {
        }
    }

    public class Grid : ModelObject
    {
        private readonly List<GridLine> _lines;

        internal Grid(Identifier modelIdentifier, IEnumerable<GridLine> lines) : base(modelIdentifier)
        {
            _lines = lines.ToList();
        }

        /// <summary>The grid's lines.</summary>
        public DrawingObjectEnumerator GetObjects() => new DrawingObjectEnumerator(_lines);
    }

    public class GridLine : DrawingObject
    {
        internal GridLine(GridLabel startLabel, GridLabel endLabel)
        {
            StartLabel = startLabel;
            EndLabel = endLabel;
        }

        public GridLabel StartLabel { get; }

        public GridLabel EndLabel { get; }
    }

    /// <summary>The label at one end of a grid line: its text and the line's end point.</summary>
    public class GridLabel
    {
        internal GridLabel(string text, Point point)
        {
            GridLabelText = text;
            GridPoint = point;
        }

        public string GridLabelText { get; }

        public Point GridPoint { get; }
    }

    /// <summary>A line drawn on a drawing.</summary>
    public class Line : DrawingObject
    {
    }

    public class PointList : List<Point>
    {
    }

    public class StraightDimensionSetHandler
    {
        /// <summary>Dimensions the points in the view, set off by the distance along the vector.</summary>
        public StraightDimensionSet CreateDimensionSet(View view, PointList points, Vector upVector, double distance, StraightDimensionSet.StraightDimensionSetAttributes attributes)
        {
            var set = new StraightDimensionSet(points.Select(p => new Point(p)).ToList(), new Vector(upVector), distance, attributes);
            view.Objects.Add(set);
            return set;
        }
    }

    /// <summary>A set of dimensions along a line of points.</summary>
    public class StraightDimensionSet : DrawingObject
    {
        internal StraightDimensionSet(List<Point> points, Vector upVector, double distance, StraightDimensionSetAttributes attributes)
        {
            Points = points;
            UpVector = upVector;
            Distance = distance;
            Attributes = attributes;
        }

        /// <summary>The dimensioned points, in the order given.</summary>
        public List<Point> Points { get; }

        /// <summary>The side the dimension line is set off to.</summary>
        public Vector UpVector { get; }

        public double Distance { get; }

        public StraightDimensionSetAttributes Attributes { get; }

        /// <summary>The dimension attribute file the set was made with.</summary>
        public class StraightDimensionSetAttributes
        {
            public StraightDimensionSetAttributes(string attributes)
            {
                Name = attributes;
            }

            public string Name { get; }
        }
    }
}
