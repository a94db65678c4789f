/*
 * Event data with two settable members, an untyped Object and a text Label, for handlers that need
 * to know which panel produced the object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures.Model;

using TimberFrame.Framework.BaseFramework.ViewModels;
using Tekla.Structures.Dialog.UIControls;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls
{
    public class SubSaveLoadPanelControlEventArgs: EventArgs
    {
        public object Object { get; set; }
        public string Label { get; set; }
    }
}
