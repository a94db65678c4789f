/*
 * Declares delegate types that act as message signatures for an IHost's generic Invoke, plus a
 * helper that sends a null setup to every activation message. Each activation delegate takes a
 * ViewModelSetup, the panel delegates take a view name, and the nail-line sender carries one
 * SingleNailLine.
 */
using Fusion;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.NailLineCreators.Models;

namespace TimberFrame.Communicators
{
    public class Communicator
    {
        /// <summary>
        /// Calls each of the eleven activation delegates with null, in a fixed order from overlay
        /// to electra; when host is null the null-conditional operator skips every call, so nothing
        /// happens.
        /// </summary>
        public static void Clear(IHost host)
        {
            host?.Invoke<Activate_BritemexTimberFrame_OverlayControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_MainControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_GeneralControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_OpeningControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_PlateControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_ProfileControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_RandomControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_AnchorControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_DetailControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_NailLineControl>(m => m(null));
            host?.Invoke<Activate_BritemexTimberFrame_ElectraControl>(m => m(null));
        }

        public class Activate_BritemexTimberFrame_BaseControl
        {

        }

        /// <summary>
        /// Clear passes each of these activation types as the type argument of Invoke and calls the
        /// delegate it gets with null in place of a ViewModelSetup.
        /// </summary>
        public delegate void Activate_BritemexTimberFrame_AnchorControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_DetailControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_ElectraControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_GeneralControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_MainControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_NailLineControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_OpeningControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_OverlayControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_PlateControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_ProfileControl(ViewModelSetup input);

        public delegate void Activate_BritemexTimberFrame_RandomControl(ViewModelSetup input);

        /// <summary>
        /// Takes the view's name and whether its tab should be visible.
        /// </summary>
        public delegate void Panels_SetIsTabVisible(string viewName, bool tabVisible);

        /// <summary>
        /// location defaults to null, so a caller may pass only the view name.
        /// </summary>
        public delegate void Panels_Show(string viewName, string location = null);

        /// <summary>
        /// Carries one SingleNailLine per call.
        /// </summary>
        public delegate void BritemexTimberFrame_NailLineSender(SingleNailLine singleNailLine);
    }
}
