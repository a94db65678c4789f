/*
 * Settings for connections between frame members: bottom and top member GUIDs with their start and
 * end GUIDs, stanchion GUIDs, a base set of depth, play and name values, and a separate Top set.
 */
using System;
using System.Collections.Generic;

namespace TimberFrame.PluginCode.Plugin.Creators.ConnectionCreators.Models {
    public class ConnectionModel
    {
        public bool Create { get; set; }
        public Guid BottomGuid { get; set; }
        public Guid BottomStartGuid { get; set; }
        public Guid BottomEndGuid { get; set; }
        public Guid TopGuid { get; set; }
        public Guid TopStartGuid { get; set; }
        public Guid TopEndGuid { get; set; }
        public List<Guid> Stanchions { get; set; }
        public double Depth { get; set; }
        public double PlayLeft { get; set; }
        public double PlayRight { get; set; }
        public string Name { get; set; }
        public bool CreateTop { get; set; }
        public double DepthTop { get; set; }
        public double PlayLeftTop { get; set; }
        public double PlayRightTop { get; set; }
        public string NameTop { get; set; }
        public bool CreateOnStartStanchions { get; set; }
        public bool CreateOnEndStanchions { get; set; }

        /// <summary>
        /// Connections start disabled with depth 5, play 1 on each side and name LAP. Every GUID
        /// stays Guid.Empty, the top values stay false, 0 and null, and Stanchions is an empty list
        /// rather than null.
        /// </summary>
        public static ConnectionModel GetDefault() {
            return new ConnectionModel {
                Stanchions = new List<Guid>(),
                Create = false,
                Depth = 5,
                PlayLeft = 1,
                PlayRight = 1,
                Name = "LAP"
            };
        }
    }
}
