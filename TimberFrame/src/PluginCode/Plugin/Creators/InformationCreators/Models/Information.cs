/*
 * Settings and results for the wall measurement: the offset lists and ShowParts steer the
 * calculation, the numeric properties receive its rounded results, and the attribute names and
 * percentage-to-Rc table are stored alongside.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models
{
    /// <summary>
    /// One row of a table pairing a percentage with an Rc value.
    /// </summary>
    public class RcValue
    {
        public double Percentage { get; set; }
        public double Rc { get; set; }
    }

    public class Information
    {
        /// <summary>
        /// Distances handed to the offset step; opening offsets are negated there, boundary offsets
        /// are not.
        /// </summary>
        public List<double> BoundaryOffsets { get; set; }
        public List<double> OpeningOffsets { get; set; }

        public double PercentageValue { get; set; }
        public double GrossArea { get; set; }
        public double NetArea { get; set; }
        public double Length { get; set; }
        public double Height { get; set; }
        public double RcValue { get; set; }

        public string PercentageAttribute { get; set; }
        public string GrossAttribute { get; set; }

        public string NetAttribute { get; set; }

        public string LengthAttribute { get; set; }
        public string HeightAttribute { get; set; }
        public string RcAttribute { get; set; }

        public bool ShowParts { get; set; }

        public ObservableCollection<RcValue> RcValues { get; set; }

        /// <summary>
        /// Defaults leave both offset lists empty, ShowParts false and all numeric values zero, and
        /// give each result a UDA_ attribute name.
        /// </summary>
        public static Information GetDefault()
        {
            return new Information()
            {
                BoundaryOffsets = new List<double>(),
                OpeningOffsets = new List<double>(),
                PercentageAttribute = "UDA_PERCENTAGE",
                GrossAttribute = "UDA_GROSS_AREA",
                NetAttribute = "UDA_NET_AREA",
                LengthAttribute = "UDA_LENGTH",
                HeightAttribute = "UDA_HEIGHT",
                RcAttribute = "UDA_RC_VALUE",
                RcValues = GetDefaultRcValues()
            };
        }

        /// <summary>
        /// Six rows, Rc rising from 3.7 at 15 percent to 4.3 at 20 percent, one row per whole
        /// percent; a new collection is built on every call, so editing one Information's table
        /// leaves others unchanged.
        /// </summary>
        public static ObservableCollection<RcValue> GetDefaultRcValues()
        {
            return new ObservableCollection<RcValue>()
            {
                new RcValue()
                {
                    Percentage = 15,
                    Rc = 3.7
                },
                new RcValue()
                {
                    Percentage = 16,
                    Rc = 3.9
                },
                new RcValue()
                {
                    Percentage = 17,
                    Rc = 4.0
                },
                new RcValue()
                {
                    Percentage = 18,
                    Rc = 4.1
                },
                new RcValue()
                {
                    Percentage = 19,
                    Rc = 4.2
                },
                new RcValue()
                {
                    Percentage = 20,
                    Rc = 4.3
                }
            };
        }
    }
}
