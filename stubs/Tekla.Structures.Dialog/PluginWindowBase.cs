// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
using System;
using System.Windows;

namespace Tekla.Structures.Dialog
{
    /// <summary>Base of a plug-in's dialog window.</summary>
    public class PluginWindowBase : Window
    {
        /// <summary>Raised when the host has loaded the attributes of the selected component.</summary>
        public event EventHandler AttributesLoadedFromModel;
    }
}
