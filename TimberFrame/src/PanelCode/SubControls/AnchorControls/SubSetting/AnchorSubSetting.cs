using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.AnchorCreators.Models;

namespace TimberFrame.PanelCode.SubControls.AnchorControls.SubSetting
{
    public class AnchorSubSetting
    {
        #region Properties

        /// <summary>
        /// gets or sets a list of <see cref="AnchorLine"/>
        /// </summary>
        public List<AnchorLine> AnchorLines { get; set; }

        #endregion

        /// <summary>
        /// The list starts empty so callers can add lines without a null check.
        /// </summary>
        public AnchorSubSetting()
        {
            AnchorLines = new List<AnchorLine>();
        }
    }
}
