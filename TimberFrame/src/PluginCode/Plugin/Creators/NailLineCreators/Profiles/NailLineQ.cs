/*
 * Profile template for nail line beams, extending FrameBeamQ with a 2 by 2 NAIL_LINE profile in
 * class 1. The outside and inside defaults differ only in Plane, Left versus Right.
 */
using Newtonsoft.Json;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Profiles
{
    public class NailLineQ : FrameBeamQ
    {
        public static NailLineQ GetDefaultOutside()
        {
            var nailLineQ = new NailLineQ()
            {
                Width = 2,
                Height = 2,
                Name = "NAIL_LINE",
                Profile = "2*2",
                Class = 1,
                Plane = Plane.Left,
                Rotation = Rotation.Front,
                Depth = Depth.Middle,
            };

            return nailLineQ;
        }

        public static NailLineQ GetDefaultInside()
        {
            var nailLineQ = new NailLineQ()
            {
                Width = 2,
                Height = 2,
                Name = "NAIL_LINE",
                Profile = "2*2",
                Class = 1,
                Plane = Plane.Right,
                Rotation = Rotation.Front,
                Depth = Depth.Middle,
            };

            return nailLineQ;
        }

        /// <summary>
        /// Deep copy through a Json.NET round trip, so only what the serializer writes, by default
        /// the public properties, reaches the copy.
        /// </summary>
        public NailLineQ CloneLine()
        {
            var json = JsonConvert.SerializeObject(this);
            var nailLineQ = JsonConvert.DeserializeObject<NailLineQ>(json);
            return nailLineQ;
        }
    }
}
