/*
 * Groups four lists of HeadSize: inside and outside frame sizes, split into stanchions and
 * top/bottom members. No list has an initializer, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace TimberFrame.PluginCode.Plugin.JsonImporters.Models;

public class JsonData
{
    public List<HeadSize> InsideFrameStanchions { get; set; }
    public List<HeadSize> InsideFrameTopBottom { get; set; }
    public List<HeadSize> OutsideFrameStanchions { get; set; }
    public List<HeadSize> OutsideFrameTopBottom { get; set; }
}
