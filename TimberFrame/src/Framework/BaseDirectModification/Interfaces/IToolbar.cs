/*
 * Toolbar contract that exposes an IControlsGroup, plus methods to create the controls and to show
 * or hide them.
 */
using Tekla.BIM.DirectManipulation.Services.Controls;

namespace TimberFrame.Framework.BaseDirectModification.Interfaces
{
    public interface IToolbar
    {
        IControlsGroup Controls { get; set; }

        void CreateControls();
        void Show();
        void Hide();
    }
}
