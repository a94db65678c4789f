/*
 * Event data for loading a panel control, carrying any object together with a text label.
 */
using System;
using System.Windows.Controls;

namespace TimberFrame.Framework.BaseFramework.Controls.PanelControls
{
    public class LoadPanelControlEventArgs : EventArgs
    {
        public object Object { get; set; }
        public string Label { get; set; }
    }
}
