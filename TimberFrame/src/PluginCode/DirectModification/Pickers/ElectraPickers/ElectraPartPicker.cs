/*
 * Runs a single object pick and highlights the part under the cursor. The constructor opens a
 * graphics context and takes the connection's picker service. StartPicking begins the pick with
 * only object toleration enabled. Each toleration callback clears the context, draws the solid
 * faces of any Beam or PolyBeam found, and forwards the arguments through OnPointToleratedEvent. A
 * completed pick raises OnPickPointCompletedEvent and then clears the drawing; an interrupted pick
 * stops the picker and clears it instead.
 */
using TimberFrame.PluginCode.DirectModification.Base;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using System;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Pickers.ElectraPickers
{
    public class ElectraPartPicker
    {
        private readonly ViewModelSetup _input;
        private readonly IPickerService _picker;
        /// <summary>
        /// Opened once in the constructor and reused for every hover, completion and interrupt,
        /// being cleared each time.
        /// </summary>
        private readonly IGraphicsContext _graphics;


        public event Action<SinglePickCompletedEventArgs> OnPickPointCompletedEvent;
        public event Action<PickPointResolveEventArgs> OnPointToleratedEvent;


        public ElectraPartPicker(FeatureActivationEventArgs featureActivationEventArgs, ViewModelSetup input)
        {
            _input = input;
            _graphics = featureActivationEventArgs.Connection.GraphicsDrawer.OpenContext();
            _picker = featureActivationEventArgs.Connection.Picker;
        }

        public void StartPicking()
        {
            try
            {
                // The callbacks are positional. The null fills the slot that takes a
                // PickDeltaEventArgs handler, so no delta callback is registered, and OnPickEnding
                // sits in the slot for PickerEndingEventArgs.
                IPickerListener pickerService = _picker.StartSinglePick(PickType.Objects, new LocalizedString("Selecteer onderdeel, zorg dat het object volledig zichtbaar is. Ctrl+4 weergave."), OnPickCompleted, null, OnPickEnding, OnPickTolerated);
                // Only objects are tolerated, so hovering reports whole parts and not faces,
                // points or lines; OnPickTolerated reads only args.Objects.
                pickerService.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.Enabled;
                pickerService.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.Disabled;
                pickerService.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.Disabled;
                pickerService.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.Disabled;
            }
            catch (Exception ex)
            {
                this.LogError("Error in StartPicking in ElectraPartPicker", ex);
            }
        }
        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                // Clearing first keeps only the current hover's highlight. Without it, each cursor
                // move would add more meshes on top of the old ones.
                _graphics.Clear();
                if (args.Objects.Any())
                {
                    foreach (ToleratedObject obj in args.Objects)
                    {
                        // Each object is tested as Beam and as PolyBeam separately. Objects of
                        // other types are not drawn, but the arguments are still forwarded below.
                        Beam? beam = obj.Object as Beam;
                        if (beam != null)
                        {
                            var solids = beam.GetObjectSolid().GetFaces();
                            foreach (Face3 face in solids)
                            {
                                // Every face of the part's solid is drawn with
                                // FaceType.SharpUnpickable, which together outlines the whole
                                // part.
                                _graphics.DrawMesh(face, FaceType.SharpUnpickable, true, null);
                            }
                        }

                        PolyBeam? polyBeam = obj.Object as PolyBeam;
                        if (polyBeam != null)
                        {
                            var solids = polyBeam.GetObjectSolid().GetFaces();
                            foreach (Face3 face in solids)
                            {
                                _graphics.DrawMesh(face, FaceType.SharpUnpickable, true, null);
                            }
                        }
                    }
                }
                // Raised on every toleration, including when no object was found.
                OnPointToleratedEvent?.Invoke(args);
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickTolerated in PartPicker", ex);
            }
        }
        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            try
            {
                // Only an interrupted ending clears and stops. A normal ending leaves the drawing
                // for OnPickCompleted to clear.
                if (args.Interrupted)
                {
                    _graphics.Clear();
                    Interrupt();
                }

            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickEnding in PartPicker", ex);
            }
        }
        private void OnPickCompleted(IPickerListener sender, SinglePickCompletedEventArgs args)
        {
            try
            {
                // An interrupted completion stops the picker without raising
                // OnPickPointCompletedEvent.
                if (args.Interrupted)
                {
                    Interrupt();
                    return;
                }

                // Subscribers run before the clear. If a subscriber throws, the clear is skipped
                // and the exception is logged.
                OnPickPointCompletedEvent?.Invoke(args);
                _graphics.Clear();
            }
            catch (Exception ex)
            {
                this.LogError("Error in OnPickCompleted in PartPicker", ex);
            }
        }
        /// <summary>
        /// Stops the picker service, then clears this picker's drawing. Any error is logged.
        /// </summary>
        private void Interrupt()
        {
            try
            {
                _picker.StopPicking();
                _graphics.Clear();
            }
            catch (Exception ex)
            {
                this.LogError("Error in Interrupt in PartPicker", ex);
            }
        }
    }
}
