/*
 * Splits the segment by requested lengths. With no lengths it returns the whole segment. With one
 * length it uses the ceiling of total length over that length as the piece count and makes equal
 * pieces with gaps. With several, it places them in order from the start with a gap after each,
 * then adds a final piece of the remaining length rounded with Round(0). If that rest is under
 * 0.01, a message box warns that the lengths do not fit, and the split still goes on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tekla.Common.Geometry;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.Framework.BaseLogics.Splitters
{
    public class SplitByTargetLength: BaseSplitter
    {
        private readonly PluginInput _pluginInput;
        private readonly List<double> _lengths;

        public SplitByTargetLength(PluginInput pluginInput,Segment3 segment, double gap, List<double> lengthses):base(segment, gap)
        {
            _pluginInput = pluginInput;
            _lengths = lengthses;
        }

        public override IEnumerable<Segment3> GetSegments()
        {
            if (_lengths.Any())
            {
                
                var lengte = base.GetSegmentLength();
                var startPointBol = base.Segment.NegativeEnd;
                
                if (_lengths.Count == 1)
                {
                    var ret = new List<Segment3>();
                    // For 1000 and target 300, the ceiling of 3.33 gives 4 pieces. With gap 10
                    // each piece is (1000-30)/4=242.5, so pieces never exceed the target.
                    var exactCount = (System.Convert.ToInt32(System.Math.Ceiling(lengte / _lengths.First())));
                    var lengteBolPijlNul = base.GetSegmentLength() - ((exactCount - 1) * base.Gap);
                    var lengtePerBol = lengteBolPijlNul / exactCount;

                    for (var i = 0; i < exactCount; i++)
                    {
                        var endpoint = startPointBol + base.Direction * lengtePerBol;
                        ret.Add(new Segment3(startPointBol, endpoint));
                        startPointBol = endpoint + base.Direction * base.Gap;
                    }

                    return ret;
                }
                else
                {
                    var ret = new List<Segment3>();
                    var sum = _lengths.Sum();
                    // The rest takes off one gap after each given piece. Lengths 300 and 400
                    // with gap 10 on 1000 give rest 280, the space left after the second gap.
                    var rest = lengte - sum - _lengths.Count * base.Gap;
                    // Only a warning; the segments are still built and returned.
                    if (rest < 0.01)
                    {
                        MessageBox.Show("De opgegeven lengtes zijn langer dan mogelijk binnen de aangeklikte punten. Pas de lengtes aan. ",
                                        "Waarschuwing",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    foreach (var length in _lengths)
                    {
                        var endpoint = startPointBol + base.Direction * length;
                        ret.Add(new Segment3(startPointBol, endpoint));
                        startPointBol = endpoint + base.Direction * base.Gap;
                    }

                    // The last piece starts after the final gap and fills the rest.
                    var finalEndPoint = startPointBol + (rest.Round(0)) * base.Direction;
                    ret.Add(new Segment3(startPointBol, finalEndPoint));

                    return ret;
                }

            }

            return new List<Segment3>() { this.Segment };
        }
    }
}
