/*
 * Pairs a model part with a list of its faces.
 */
using System.Collections.Generic;
using Tekla.BIM.Geometry;
using Tekla.Structures.Model;

namespace TimberFrame.PluginCode.Plugin.Creators.ConnectionCreators.Models {
    public class ConnectionFace
    {
        public Part Part { get; set; }
        public List<Face3> Faces { get; set; }
    }
}
