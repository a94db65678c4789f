/*
 * Picks one visible model object, with hovering resolved only to objects and not to points, faces
 * or lines. The constructor takes the picker and one graphics context from the activation's
 * connection, and nothing happens until StartPicking registers the callbacks. Each hover clears
 * that context, fills the solid faces of every hovered Part the view model knows as a beam, then
 * forwards the raw hover args. An uninterrupted completion clears the preview and forwards its
 * args, while an interruption reported by either the completion or the ending callback goes
 * through Interrupt, which stops the picker and clears the preview.
 */
using System;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using TimberFrame.PluginCode.DirectModification.Base;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.DirectModification.Pickers
{
    /// <summary>
    /// Lets the user pick a part, highlighting hovered parts that have a matching beam in the view
    /// model, and forwards the hover and completion events.
    /// </summary>
    public class PartPicker
    {
        #region Fields

        /// <summary>
        /// Supplies the view model whose beam lookup decides which hovered parts get highlighted.
        /// </summary>
        private readonly ViewModelSetup _input;
        private readonly IPickerService _picker;
        /// <summary>
        /// Opened once in the constructor and never replaced; it is cleared on each hover, on
        /// completion and on interruption.
        /// </summary>
        private readonly IGraphicsContext _graphics;

        #endregion

        #region Events

        /// <summary>
        /// Raised only for a completion that was not interrupted, with the picker's args passed
        /// through unchanged.
        /// </summary>
        public event Action<SinglePickCompletedEventArgs> OnPickPointCompletedEvent;
        /// <summary>
        /// Raised after every hover handled without an exception, whether or not anything was
        /// highlighted.
        /// </summary>
        public event Action<PickPointResolveEventArgs> OnPointToleratedEvent;

        #endregion

        #region Constructors

        public PartPicker(FeatureActivationEventArgs featureActivationEventArgs, ViewModelSetup input)
        {
            _input = input;

            _graphics = featureActivationEventArgs.Connection.GraphicsDrawer.OpenContext();

            _picker = featureActivationEventArgs.Connection.Picker;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the other handlers this method has no try/catch, so an exception from
        /// StartSinglePick reaches the caller.
        /// </summary>
        public void StartPicking()
        {
            // Callbacks are passed by position: completion, null, ending, then toleration.
            var listener = _picker.StartSinglePick(PickType.Visible, new LocalizedString("Selecteer onderdeel"),
                OnPickCompleted, null, OnPickEnding, OnPickTolerated);
            listener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.Expected;
            // Only object toleration is enabled so hovering resolves to model objects, not points,
            // faces or lines.
            listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.None;
            listener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.None;
            listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.None;
        }

        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                _graphics.Clear();

                // The highlight is drawn only for parts whose GUID finds a beam, so other parts
                // under the cursor stay unmarked.
                if (args.Objects.Any())
                {
                    foreach (var toleratedObject in args.Objects)
                    {
                        if (toleratedObject.Object is Part part)
                        {
                            // The part's GUID in string form is the lookup key, and a null result
                            // leaves the part undrawn.
                            var beam = _input.ViewModel.General.GetBeam(part.Identifier.GUID.ToString());
                            if (beam != null)
                            {
                                // The context is cleared only once before the loop, so when
                                // several matching parts are hovered, all their faces are drawn
                                // together.
                                var faces = part.GetObjectSolid().GetFaces();

                                foreach (var face in faces)
                                {
                                    _graphics.DrawMesh(face, FaceType.Selection2, true, null);
                                }
                            }
                        }
                    }
                }

                // Raised on every hover, even when no part was highlighted.
                OnPointToleratedEvent?.Invoke(args);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickTolerated in PartPicker", e);
            }
        }

        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                // A normal ending does nothing here; completion is handled in OnPickCompleted.
                if (args.Interrupted)
                {
                    _graphics.Clear();
                    // Interrupt stops the picker as well as clearing, so this picker stays
                    // inactive until StartPicking is called again.
                    Interrupt();
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickEnding in PartPicker", e);
            }
        }

        private void OnPickCompleted(IPickerListener sender, SinglePickCompletedEventArgs args)
        {
            try
            {
                // An interrupted pick stops picking and raises no completion event.
                if (args.Interrupted)
                {
                    Interrupt();
                    return;
                }

                // Clearing before the event is raised removes the last hover highlight before
                // subscribers run.
                _graphics.Clear();
                OnPickPointCompletedEvent?.Invoke(args);
            }
            catch (Exception e)
            {
                this.LogError("Error in OnPickCompleted in PartPicker", e);
            }
        }

        /// <summary>
        /// Shared by the completion and ending callbacks; it stops picking before clearing, and any
        /// error is logged rather than rethrown.
        /// </summary>
        private void Interrupt()
        {
            try
            {
                _picker.StopPicking();
                _graphics.Clear();
            }
            catch (Exception e)
            {
                this.LogError("Error in Interrupt in PartPicker", e);
            }
        }

        #endregion
    }
}
