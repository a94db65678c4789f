// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
// The catalog pickers of the dialogs: plain controls holding the selection; the host raises
// SelectClicked before the user picks from its catalog and SelectionDone after.
using System;
using System.Windows.Controls;

namespace Tekla.Structures.Dialog.UIControls
{
    /// <summary>Base of the catalog pickers.</summary>
    public abstract class CatalogPicker : UserControl
    {
        public event EventHandler SelectClicked;

        public event EventHandler SelectionDone;
    }

    public class MaterialCatalog : CatalogPicker
    {
        public string SelectedMaterial { get; set; }
    }

    public class ProfileCatalog : CatalogPicker
    {
        public string SelectedProfile { get; set; }
    }

    public class ComponentCatalog : CatalogPicker
    {
        public string SelectedName { get; set; }

        public int SelectedNumber { get; set; }
    }

    public class WpfComponentCatalog : ComponentCatalog
    {
    }

    public class WpfReinforcementCatalog : CatalogPicker
    {
        public string SelectedRebarGrade { get; set; }

        public string SelectedRebarSize { get; set; }

        public double SelectedRebarBendingRadius { get; set; }
    }

    public class WpfBoltCatalogStandard : ComboBox
    {
    }

    /// <summary>The dialog's filter check box: the attribute it stands for.</summary>
    public class WpfFilterCheckBox : CheckBox
    {
        public string AttributeName { get; set; }
    }
}
