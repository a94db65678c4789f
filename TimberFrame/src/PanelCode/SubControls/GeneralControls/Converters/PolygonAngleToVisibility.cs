/*
 * Shows the element when every corner of a polygon is a right angle and hides it otherwise.
 */
using Fusion.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.GeneralControls.Converters
{
    public class PolygonAngleToVisibility : TwoWayValueConverter<List<Vector3>, Visibility>
    {
        public override Visibility Convert(List<Vector3> value, object parameter, CultureInfo culture)
        {
            try
            {
                var segments = value.ToLinkedSegmentList();
                // Appending the first segment again lets the loop compare the last segment with
                // the first, so the closing corner is checked as well.
                segments.Add(segments[0]);
                var hitList = new List<double>();
                for (int i = 1; i < segments.Count; i++)
                {
                    var seg = segments[i - 1];
                    var seg1 = segments[i];
                    var angle = seg.Direction.AngleTo(seg1.Direction);
                    // An angle counts as square only within 0.1 degrees of 90. A corner of 89.95
                    // is counted, and one of 89.8 is not.
                    if (Math.Abs(angle.Degrees - 90) < 0.1)
                    {
                        hitList.Add(angle.Degrees.Round(0));
                    }
                }

                // The element is visible only when the number of square corners equals the vertex
                // count.
                if (value.Count == hitList.Count)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                this.LogError("Error in Convert in PolygonAngleToVisibility", ex);
            }
            // Any exception is logged and leaves the element visible.
            return Visibility.Visible;

        }

        public override List<Vector3> ConvertBack(Visibility value, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
