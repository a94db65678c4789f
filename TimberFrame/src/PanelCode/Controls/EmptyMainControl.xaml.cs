using System.Windows.Controls;

namespace TimberFrame.PanelCode.Controls
{
    /// <summary>
    /// Interaction logic for EmptyMainControl.xaml
    /// </summary>
    public partial class EmptyMainControl : UserControl
    {
        /// <summary>
        /// Control with an empty grid and no logic of its own.
        /// </summary>
        public EmptyMainControl()
        {
            InitializeComponent();
        }
    }
}
