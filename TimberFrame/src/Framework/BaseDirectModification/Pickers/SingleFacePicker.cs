/*
 * Runs a one-shot face pick and reports through two events: the completed pick, and tolerance
 * updates while the cursor moves. An interrupted pick stops the picker and clears this instance's
 * graphics context, and the completed event is not raised for it. The interruption is handled
 * whether it arrives through the completion callback or the ending callback.
 */
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using System;
using System.Windows.Forms;

namespace TimberFrame.Framework.BaseDirectModification.Pickers
{
    public class SingleFacePicker(FeatureActivationEventArgs featureActivationEventArgs)
    {
        private readonly IPickerService _picker = featureActivationEventArgs.Connection.Picker;
        private readonly IGraphicsContext _graphics = featureActivationEventArgs.Connection.GraphicsDrawer.OpenContext();
        public event Action<SinglePickCompletedEventArgs> OnPickPointCompletedEvent;
        public event Action<PickPointResolveEventArgs> OnPointToleratedEvent;

        public void StartPicking()
        {
            // The prompt text is wrapped as a localized string.
            _picker.StartSinglePick(PickType.FACE, new LocalizedString("albl_pick_opening"), OnPickCompleted, null, OnPickEnding, OnPickTolerated);
        }

        private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                // Subscriber exceptions are shown in a message box so they do not escape into the
                // picker service.
                OnPointToleratedEvent?.Invoke(args);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            if (args.Interrupted) Interrupt();
        }

        private void OnPickCompleted(IPickerListener sender, SinglePickCompletedEventArgs args)
        {
            // A completion flagged as interrupted is handled like a cancelled pick and is not
            // passed on to subscribers.
            if (args.Interrupted)
            {
                Interrupt();
            }
            else OnPickPointCompletedEvent?.Invoke(args);
        }

        private void Interrupt()
        {
            _picker.StopPicking();
            _graphics.Clear();
        }
    }
}
