/*
 * Holds the state kept between activations through the session store: the active control and the
 * identifiers of the objects this feature works with.
 */
using System;

namespace TimberFrame.PluginCode.DirectModification.Session
{
    public class SessionData
    {
        public ActiveControl ActiveControl { get; set; }
        /// <summary>
        /// These two identifiers are strings and default to null, while the others are Guid values
        /// and default to their type's default.
        /// </summary>
        public string RandomPartGuid { get; set; }
        public Guid OpeningGuid { get; set; }
        public string GeneratedPartGuid { get; set; }
        public Guid OutsidePlateGuid { get; set; }
        public Guid InsidePlateGuid { get; set; }
        public Guid WindowGuid { get; set; }
        public Guid AnchorLineGuid { get; set; }
        public Guid DetailGuid { get; set; }  
        public Guid DetailLineGuid { get; set; }  
        public Guid CutOperationGuid { get; set; }
        public Guid ElectraMainGroup { get; set; }
        public Guid ElectraSingleGroup { get; set; }
        public Guid ElectraBox { get; set; }
        public Guid ElectraRandomTubeGuid { get; set; }



    }
}
