/*
 * Groups lists of random beams, contours and poly beams into one settings object. The constructor
 * starts each list empty, so none is null unless a setter assigns null.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;

namespace TimberFrame.PanelCode.SubControls.RandomControls.SubSetting;

public class RandomSubSetting
{
    public RandomSubSetting()
    {
        RandomBeamQs = new List<RandomBeamQ>();
        RandomContourQs = new List<RandomContourQ>();
        RandomPolyBeamQs = new List<RandomPolyBeamQ>();
    }

    public List<RandomBeamQ> RandomBeamQs { get; set; }
    public List<RandomContourQ> RandomContourQs { get; set; }
    public List<RandomPolyBeamQ> RandomPolyBeamQs { get; set; }
}
