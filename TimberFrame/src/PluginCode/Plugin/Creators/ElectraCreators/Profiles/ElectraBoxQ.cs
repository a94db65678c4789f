/*
 * Supplies preset profiles for an electrical box and copies them. The three factories build the
 * same 60 by 60 D60 PVC box in class 2, centred in plane with front rotation. They differ only in
 * Depth: Middle, Front or Behind. CloneBox returns a copy that shares no references with the
 * original.
 */
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Profiles;
using Newtonsoft.Json;
using Tekla.Structures.Catalogs;
using TimberFrame.Framework;

namespace TimberFrame.PluginCode.Plugin.Creators.ElectraCreators.Profiles
{
    public class ElectraBoxQ : FrameBeamQ
    {
        public static ElectraBoxQ GetDefault()
        {
            return new ElectraBoxQ
            {
                Width = 60,
                Height = 60,
                Name = "E-doos",
                Profile = "D60",
                Material = "PVC",
                Class = 2,
                Plane = Plane.Middle,
                Rotation = Rotation.Front,
                Depth = Depth.Middle
            };
        }

        public static ElectraBoxQ GetDefaultBottom()
        {
            return new ElectraBoxQ
            {
                Width = 60,
                Height = 60,
                Name = "E-doos",
                Profile = "D60",
                Material = "PVC",
                Class = 2,
                Plane = Plane.Middle,
                Rotation = Rotation.Front,
                Depth = Depth.Front
            };
        }

        public static ElectraBoxQ GetDefaultTop()
        {
            return new ElectraBoxQ
            {
                Width = 60,
                Height = 60,
                Name = "E-doos",
                Profile = "D60",
                Material = "PVC",
                Class = 2,
                Plane = Plane.Middle,
                Rotation = Rotation.Front,
                Depth = Depth.Behind
            };
        }

        /// <summary>
        /// Round-trips through Json.NET, so only members it serializes reach the copy. Unlike
        /// CloneRandom, nothing is reassigned afterwards, so the copy keeps every serialized value
        /// of the original.
        /// </summary>
        public ElectraBoxQ CloneBox()
        {
            string serializedObject = JsonConvert.SerializeObject(this);
            ElectraBoxQ clone = JsonConvert.DeserializeObject<ElectraBoxQ>(serializedObject);
            return clone;
        }
    }
}
