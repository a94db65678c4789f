// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
// The selection forms of the catalogs and the loading form: plain forms that start on the given
// selection; the user's choice is what the form holds when it closes.
using System.Collections.Generic;
using System.Windows.Forms;
using Tekla.Structures.Catalogs;

namespace Tekla.Structures.Dialog.UIControls
{
    /// <summary>Shown while catalogs load; it closes only once AllowClosing is set.</summary>
    public class LoadingForm : Form
    {
        public bool AllowClosing { get; set; }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !AllowClosing;
            base.OnFormClosing(e);
        }
    }

    public class ProfileSelectionForm : Form
    {
        public ProfileSelectionForm(List<LibraryProfileItem> libraryProfiles, List<ParametricProfileItem> parametricProfiles, string selectedProfile = null)
        {
            SelectedProfile = selectedProfile;
        }

        public string SelectedProfile { get; }
    }

    public class MaterialSelectionForm : Form
    {
        public MaterialSelectionForm(List<MaterialItem> materials, string selectedMaterial = null)
        {
            SelectedMaterial = selectedMaterial;
        }

        public string SelectedMaterial { get; }
    }

    public class ShapeSelectionForm : Form
    {
        public ShapeSelectionForm(List<ShapeItem> shapes, string selectedShape = null)
        {
            SelectedShape = selectedShape;
        }

        public string SelectedShape { get; }
    }
}
