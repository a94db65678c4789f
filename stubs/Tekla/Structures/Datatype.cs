// Stand-in for Tekla.Structures.Datatype (the value types of the Tekla Structures host): see README.
namespace Tekla.Structures.Datatype
{
    /// <summary>A distance in millimetres.</summary>
    public struct Distance
    {
        public Distance(double millimeters)
        {
            Millimeters = millimeters;
        }

        public double Millimeters { get; set; }

        /// <summary>The distance in millimetres.</summary>
        public double Value => Millimeters;

        public override string ToString() => Millimeters.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
