// Stand-in for Tekla.Structures.Datatype (the value types of the Tekla Structures host): see README.
namespace Tekla.Structures.Datatype
{
    /// <summary>A distance in millimetres.</summary>
    public struct Distance
    {
        public Distance(double millimeters)
        {
            Value = millimeters;
        }

        /// <summary>The distance in millimetres.</summary>
        public double Value { get; }

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
