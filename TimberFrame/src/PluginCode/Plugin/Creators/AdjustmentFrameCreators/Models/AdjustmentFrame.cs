/*
 * Holds the settings for an adjustment frame: whether to create it, its zone, a default beam, one
 * beam per side and a list of per-side offsets. GetDefault builds a full set with fresh beam
 * objects, and GetOffsets derives offsets from the side beam widths. The four offset getters read
 * the stored list by index (0 bottom, 1 right, 2 top, 3 left), padding it with zeros first.
 */
using System.Collections.Generic;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;

namespace TimberFrame.PluginCode.Plugin.Creators.AdjustmentFrameCreators.Models {
    public class AdjustmentFrame
    {
        public bool Create { get; set; }
        public Zone Zone { get; set; }
        public FrameBeamQ DefaultQ { get; set; }
        public FrameBeamQ BottomQ { get; set; }
        public FrameBeamQ LeftQ { get; set; }
        public FrameBeamQ TopQ { get; set; }
        public FrameBeamQ RightQ { get; set; }
        
        public List<double> Offsets { get; set; }

        public static AdjustmentFrame GetDefault() {
            return new AdjustmentFrame {
                Create = true,
                Zone = Zone.Zero,
                DefaultQ = GetDefaultBottom(),
                BottomQ = GetDefaultBottom(),
                LeftQ = GetDefaultLeft(),
                TopQ = GetDefaultTop(),
                RightQ = GetDefaultRight(),
                Offsets = new List<double> ()
            };
        }

        private static FrameBeamQ GetDefaultBottom() {
            return new FrameBeamQ {
                Width = 22,
                Height = 140,
                Name = "STELKOZIJN",
                Profile = "22*140",
                Material = "VUREN_C",
                Class = 13,
                Depth = Depth.Front,
                Rotation = Rotation.Top,
                Plane = Plane.Right,
                PartPrefix = "H",
                AssemblyPrefix = "W"
            };
        }
        
        private static FrameBeamQ GetDefaultRight() {
            return new FrameBeamQ {
                Width = 22,
                Height = 140,
                Name = "STELKOZIJN",
                Profile = "22*140",
                Material = "VUREN_C",
                Class = 13,
                Depth = Depth.Front,
                Rotation = Rotation.Top,
                Plane = Plane.Right,
                PartPrefix = "H",
                AssemblyPrefix = "W"
            };
        }
        
        /// <summary>
        /// Unlike the other sides, the top beam defaults to Depth.Behind and Plane.Left.
        /// </summary>
        private static FrameBeamQ GetDefaultTop() {
            return new FrameBeamQ {
                Width = 22,
                Height = 140,
                Name = "STELKOZIJN",
                Profile = "22*140",
                Material = "VUREN_C",
                Class = 13,
                Depth = Depth.Behind,
                Rotation = Rotation.Top,
                Plane = Plane.Left,
                PartPrefix = "H",
                AssemblyPrefix = "W"
            };
        }
        
        private static FrameBeamQ GetDefaultLeft() {
            return new FrameBeamQ {
                Width = 22,
                Height = 140,
                Name = "STELKOZIJN",
                Profile = "22*140",
                Material = "VUREN_C",
                Class = 13,
                Depth = Depth.Front,
                Rotation = Rotation.Top,
                Plane = Plane.Right,
                PartPrefix = "H",
                AssemblyPrefix = "W"
            };
        }

        /// <summary>
        /// Returns negated side widths in bottom, right, top, left order, with 0 for the bottom
        /// when the opening is not a window. Example: if every GetWidth returns 22, a window gives
        /// -22, -22, -22, -22 and a door gives 0, -22, -22, -22. The result is returned only and is
        /// not stored in Offsets.
        /// </summary>
        public List<double> GetOffsets(Opening opening) {
            if (opening.WindowType == WindowType.Window) {
                return new List<double> {
                    -BottomQ.GetWidth(),
                    -RightQ.GetWidth(),
                    -TopQ.GetWidth(),
                    -LeftQ.GetWidth()
                };
            }

            return new List<double> {
                0,
                -RightQ.GetWidth(),
                -TopQ.GetWidth(),
                -LeftQ.GetWidth()
            };
        }

        /// <summary>
        /// Creates the list if it is null and pads it with zeros to four entries, which changes
        /// Offsets itself, so absent sides read as 0. For example, Offsets [5] becomes [5, 0, 0, 0]
        /// and this returns 5. Entries beyond the fourth are ignored, and the other three getters
        /// repeat this with their own index.
        /// </summary>
        public double GetOffsetBottom() {
            if (Offsets == null) {
                Offsets = new List<double>();
            }

            while (Offsets.Count < 4) {
                Offsets.Add(0);
            }

            return Offsets[0];
        }
        
        public double GetOffsetRight() {
            if (Offsets == null) {
                Offsets = new List<double>();
            }
            
            while (Offsets.Count < 4) {
                Offsets.Add(0);
            }

            return Offsets[1];
        }
        
        public double GetOffsetTop() {
            if (Offsets == null) {
                Offsets = new List<double>();
            }
            
            while (Offsets.Count < 4) {
                Offsets.Add(0);
            }

            return Offsets[2];
        }
        
        public double GetOffsetLeft() {
            if (Offsets == null) {
                Offsets = new List<double>();
            }
            
            while (Offsets.Count < 4) {
                Offsets.Add(0);
            }

            return Offsets[3];
        }
    }
}
