/*
 * Settings contract for one object. It holds identity and profile strings, a zone and user defined
 * attribute lists. It holds copy settings that pair a direction with a distance list for each of
 * the horizontal and vertical axes. It also holds boolean beams, poly beams and contour plates
 * alongside cut operations, and material, placement and numbering values.
 */
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Models;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.Framework.BaseObjects.Parts;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces
{
    public interface IRandomQ
    {
        /// <summary>
        /// Stored as a string, unlike GuidsForCutting, which holds Guid values.
        /// </summary>
        string Guid { get; set; }
        string Name { get; set; }
        string Profile { get; set; }
        string CutProfile { get; set; }
        Zone Zone { get; set; }
        ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
        ObservableCollection<UserDefinedAttribute> RemovedUserDefinedAttributes { get; set; }

        // copy props
        ObjectType ObjectType { get; set; }
        List<CutOperation> CutOperations { get; set; }
        CopyDirection HorizontalCopyDirection { get; set; }
        List<double> HorizontalDistances { get; set; }
        CopyDirection VerticalCopyDirection { get; set; }
        List<double> VerticalDistances { get; set; }

        /// <summary>
        /// Newtonsoft skips ArrayParts in both directions. JSON output never carries these nested
        /// IRandomQ items, and deserializing leaves the property as the implementer initialises it.
        /// </summary>
        [JsonIgnore]
        List<IRandomQ> ArrayParts { get; set; }
        bool UseFullArray { get; set; }
        List<Guid> GuidsForCutting { get; set; }
        List<BeamQ> BooleanBeams { get; set; }
        List<PolyBeamQ> BooleanPolyBeams { get; set; }
        List<ContourPlateQ> BooleanContours { get; set; }


        // mappers
        string CutName { get; set; }
        string Material { get; set; }
        int Class { get; set; }
        string Finish { get; set; }
        /// <summary>
        /// Each placement enum here has a matching offset double next to it.
        /// </summary>
        Depth Depth { get; set; }
        double DepthOffset { get; set; }
        Plane Plane { get; set; }
        double PlaneOffset { get; set; }
        Rotation Rotation { get; set; }
        double RotationOffset { get; set; }
        string PartPrefix { get; set; }
        int PartNumber { get; set; }
        string AssemblyPrefix { get; set; }
        int AssemblyNumber { get; set; }
    }
}
