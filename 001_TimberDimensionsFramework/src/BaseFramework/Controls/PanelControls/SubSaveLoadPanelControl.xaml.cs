using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using TimberDimensions.Framework.BaseFramework.Enums;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;

using TimberDimensions.Framework.BaseFramework.ViewModels;
using Tekla.Structures.Dialog.UIControls;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using TimberDimensions.Framework.BaseFramework.Extensions;

namespace TimberDimensions.Framework.BaseFramework.Controls.PanelControls
{
    /// <summary>
    /// Same shape as the load panel's args: the loaded object and the Label of the panel that
    /// raised the event.
    /// </summary>
    public class SubSaveLoadPanelControlEventArgs: EventArgs
    {
        public object Object { get; set; }
        public string Label { get; set; }
    }
}
