/*
 * Describes the plate profile used for an opening dummy and supplies its defaults. It adds cut,
 * copy-array and user-defined attribute settings to the base frame plate profile. The creator
 * reads its Create flag and calls its Insert with the dummy contour.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Profiles;
namespace TimberFrame.PluginCode.Plugin.Creators.OpeningDummyCreators.Profiles
{
    public class OpeningDummyQ : FramePlateQ, IRandomQ
    {
        public string CutProfile { get; set; }


        public Zone Zone { get; set; }


        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }


        public ObservableCollection<UserDefinedAttribute> RemovedUserDefinedAttributes { get; set; }
        public ObjectType ObjectType { get; set; }
        public List<CutOperation> CutOperations { get; set; }
        public CopyDirection HorizontalCopyDirection { get; set; }
        public List<double> HorizontalDistances { get; set; }
        public CopyDirection VerticalCopyDirection { get; set; }
        public List<double> VerticalDistances { get; set; }


        /// <summary>
        /// Left out of JSON, so it is not saved with the settings and is not restored on loading.
        /// </summary>
        [JsonIgnore] public List<IRandomQ> ArrayParts { get; set; }
        public bool UseFullArray { get; set; }
        public List<Guid> GuidsForCutting { get; set; }


        public string CutName { get; set; }


        /// <summary>
        /// The default uses profile PL1 and material DUMMY and carries one integer IFC_ENTITY
        /// attribute. Removed attributes and cut operations start as empty lists. The distance
        /// lists, GuidsForCutting, CutProfile and CutName stay null, and Zone, the copy directions
        /// and ObjectType keep their default values.
        /// </summary>
        public static OpeningDummyQ GetDefault()
        {
            return new OpeningDummyQ
            {
                Profile = "PL1",
                Material = "DUMMY",
                PartPrefix = "P",
                AssemblyPrefix = "W",
                Class = 2,
                UserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>
                {
                    new UserDefinedAttribute
                    {
                        Name = "IFC_ENTITY",
                        Type = UdaType.Int,
                        Value = "5"
                    }
                },
                RemovedUserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>(),
                CutOperations = new List<CutOperation>()
            };
        }
    }
}
