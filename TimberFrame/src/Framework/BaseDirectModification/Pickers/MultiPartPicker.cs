/*
 * Runs a multi-object pick that collects parts, previews each as drawn faces, and hands the
 * collected list to subscribers when picking ends normally. MultiPicker holds the picker service
 * and a graphics context, and its StartPicking registers four virtual callbacks with a multi-pick.
 * MultiPartPicker starts picking from its constructor and overrides those callbacks. The pick,
 * undo and hover callbacks all redraw from one shared list of picked parts, and ending stops the
 * picker and clears the preview.
 */
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Face3 = Tekla.BIM.Geometry.Face3;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseDirectModification.Pickers
{
    public class MultiPartPicker : MultiPicker
    {
        public event Action<List<Part>> OnPickPointsCompletedEvent;
        /// <summary>
        /// Holds the picked parts in pick order. Undo removes the last entry, so this order decides
        /// which part an undo drops.
        /// </summary>
        private readonly List<Part> _pickedParts;

        public MultiPartPicker(FeatureActivationEventArgs featureActivationEventArgs) : base(featureActivationEventArgs)
        {
            _pickedParts = new List<Part>();
            // The list is created before picking starts, so no callback can see it null. Picking
            // runs from inside the constructor, so subscribers attach to a pick that is already
            // running.
            StartPicking(PickType.OBJECT, "albl_Pick_Wall_Objects");
        }

        protected override void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
            // An interrupted pick ends without raising the event, so subscribers never receive a
            // partial selection.
            // The event gets the live list, not a copy; later picks on this instance would change
            // what a subscriber holds.
            if (!args.Interrupted) OnPickPointsCompletedEvent?.Invoke(_pickedParts);
            // These two steps run for both completed and interrupted picks and remove every
            // preview mesh.
            Picker.StopPicking();
            Graphics.Clear();
        }

        protected override void OnObjectPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
            // Picks that are not parts are ignored. A part picked twice is added to the list
            // twice.
            if (args.Object?.Object is Part part)
            {
                DrawPreview(part);
                _pickedParts.Add(part);
            }
        }

        /// <summary>
        /// Draws without clearing first, so callers that redraw from scratch must clear the context
        /// themselves.
        /// </summary>
        private void DrawPreview(Part part)
        {
            IEnumerable<Face3> faces = part.GetObjectSolid().GetSolidFaces();
            foreach (Face3 face in faces)
            {
                Graphics.DrawMesh(face, FaceType.PREVIEW);
            }
        }

        protected override void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            // An undo with nothing picked does nothing.
            if (_pickedParts.Count <= 0) return;
            _pickedParts.RemoveAt(_pickedParts.Count - 1);
            // Clearing and then redrawing the remaining parts drops the undone part from the
            // preview. For example, with parts A, B and C picked, an undo removes C and redraws A
            // and B.
            Graphics.Clear();
            foreach (Part part in _pickedParts)
            {
                DrawPreview(part);
            }
        }

        protected override void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
            try
            {
                // On hover the context is cleared, the picked parts are redrawn, and then the
                // parts under the cursor are added. This removes hover previews left from earlier
                // cursor positions.
                Graphics.Clear();
                foreach (Part part in _pickedParts)
                {
                    DrawPreview(part);
                }

                foreach (var tolerance in args.Objects)
                {
                    if (tolerance.Object is Part part)
                    {
                        DrawPreview(part);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are shown in a message box and do not propagate to the picker service.
                MessageBox.Show(e.ToString());
            }
        }
    }

    public class MultiPicker
    {
        /// <summary>
        /// The picker service and graphics context are shared with derived pickers. The context is
        /// opened once for each picker instance.
        /// </summary>
        protected readonly IPickerService Picker;
        protected readonly IGraphicsContext Graphics;
        protected FeatureActivationEventArgs FeatureActivationEventArgs { get; set; }

        protected MultiPicker(FeatureActivationEventArgs featureActivationEventArgs)
        {
            FeatureActivationEventArgs = featureActivationEventArgs;
            Graphics = FeatureActivationEventArgs.Connection.GraphicsDrawer.OpenContext();
            Picker = FeatureActivationEventArgs.Connection.Picker;
        }

        public void StartPicking(PickType pickType, string message)
        {
            var localizedString = new LocalizedString(message);
            // The four virtual methods are passed as callbacks, so derived overrides receive the
            // pick events.
            Picker.StartMultiPick(pickType, localizedString, OnObjectPicked, OnPickEnding, OnPickUndone, OnPickTolerated);
        }

        /// <summary>
        /// The default handlers do nothing, so derived pickers override only the events they need.
        /// </summary>
        protected virtual void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
        }

        protected virtual void OnObjectPicked(IPickerListener sender, PickDeltaEventArgs args)
        {
        }

        protected virtual void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
        }

        protected virtual void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
        {
        }
    }
}
