/*
 * WPF user control code-behind whose constructor only calls InitializeComponent, which builds the
 * control's element tree from its paired XAML markup; no other logic is defined here.
 */
using Fusion;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TimberFrame.Framework.BaseFramework.Controls;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Profiles;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubControls.RandomControls
{
    public partial class RandomControl : UserControl
    {
        public RandomControl()
        {
            InitializeComponent();
        }
    }
}
