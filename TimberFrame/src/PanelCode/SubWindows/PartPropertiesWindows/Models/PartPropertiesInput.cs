/*
 * Input for PartPropertiesWindowViewModel: the setup, the part being edited, and an optional
 * selection that receives the edits when non-empty.
 */
using System.Collections.Generic;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PanelCode.SubWindows.PartPropertiesWindows.Models
{
    public class PartPropertiesInput
    {
        public ViewModelSetup Input { get; set; }
        public BaseBeamQ Part { get; set; }
        public List<BaseBeamQ>? Parts { get; set; }
    }
}
