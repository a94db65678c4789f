/*
 * Code-behind for a WPF user control. Its constructor only loads the XAML layout through
 * InitializeComponent, and the class holds no state or logic of its own.
 */
using Fusion;
using System.Windows;
using System.Windows.Controls;
using Tekla.BIM.DirectManipulation.Services;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.PluginCode.DirectModification.Base;
using static System.Collections.Specialized.BitVector32;

namespace TimberFrame.PanelCode.SubControls.GeneralControls
{
    /// <summary>
    /// Interaction logic for GeneralControl.xaml
    /// </summary>
    public partial class GeneralControl : UserControl
    {
        public GeneralControl()
        {
            InitializeComponent();
        }
    }
}
