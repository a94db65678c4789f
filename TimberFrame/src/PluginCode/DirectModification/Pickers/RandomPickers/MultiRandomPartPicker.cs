/*
 * Collects several model parts in one multi-pick session and hands them to subscribers when the
 * session ends. While the pointer hovers, the parts already picked and any part under the pointer
 * are drawn as preselection faces. They are drawn in one graphics context opened at construction.
 * Each pick adds a part to a shared list, skipping Brep objects and repeats. When picking ends, a
 * non-empty list is passed to OnPickPointCompletedEvent and replaced by a new list, then the
 * picker is stopped and the drawing cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.DirectModification.Pickers.RandomPickers;

public class MultiRandomPartPicker
{
    private readonly IPickerService _picker;
    /// <summary>
    /// Raised once per session, and only if at least one part was picked; the subscriber keeps the
    /// list it receives, because a new list replaces it right after.
    /// </summary>
    public event Action<List<Part>> OnPickPointCompletedEvent;
    private readonly IGraphicsContext _graphics;
    /// <summary>
    /// Parts picked so far in the current session, in pick order. The pick handler adds to it, the
    /// hover handler redraws it, and the end handler hands it off.
    /// </summary>
    private List<Part> _pickedObjects;

    public MultiRandomPartPicker(FeatureActivationEventArgs featureActivationEventArgs)
    {
        _graphics = featureActivationEventArgs.Connection.GraphicsDrawer.OpenContext();
        _picker = featureActivationEventArgs.Connection.Picker;
        _pickedObjects = new List<Part>();
    }

    public void StartPicking(string message)
    {
        try
        {
            // Callbacks are passed in the order pick, end, undo, hover. The toleration settings
            // below resolve hovered model objects only, so the hover handler works from
            // args.Objects rather than points, faces or lines.
            var listener = _picker.StartMultiPick(PickType.Faces, "Pick multiple plates", OnObjectPicked, OnObjectEnded, OnObjectUnDone, OnObjectTolerated);
            listener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.DoNotTolerate;
            listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.DoNotTolerate;
            listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.DoNotTolerate;
            listener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.Tolerate;
        }
        catch (Exception e)
        {
            this.LogError("Error in StartPicking in MultiRandomPartPicker", e);
        }
    }

    private void OnObjectTolerated(IPickerListener sender, PickPointResolveEventArgs args)
    {
        try
        {
            // The whole preview is redrawn on every hover: clear first, then draw the picked
            // parts, then whatever is under the pointer. This way faces from an earlier hover
            // never remain.
            _graphics.Clear();
            if (_pickedObjects.Any())
            {
                foreach (var part in _pickedObjects)
                {
                    var faces = part.GetObjectSolid().GetSolidFaces();
                    foreach (var face in faces)
                    {
                        _graphics.DrawMesh(face, FaceType.Preselection);
                    }
                }
            }
            
            if (args.Objects != null && args.Objects.Any())
            {
                foreach (var targetObject in args.Objects)
                {
                    if (targetObject.Object is ModelObject modelObject)
                    {
                        // Brep must be matched before Part because a Brep is itself a Part; the
                        // continue skips it so it gets no preview.
                        switch (modelObject)
                        {
                            case Brep _:
                                continue;
                            case Part part:
                            {
                                var facesNew = part.GetObjectSolid().GetSolidFaces();
                                foreach (var faceNew in facesNew)
                                {
                                    _graphics.DrawMesh(faceNew, FaceType.Preselection);
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnObjectTolerated in MultiRandomPartPicker", e);
        }
    }

    private void OnObjectUnDone(IPickerListener sender, PickEventArgs args)
    {
        try
        {
        
        }
        catch (Exception e)
        {
            this.LogError("Error in OnObjectUnDone in MultiRandomPartPicker", e);
        }
    }

    private void OnObjectEnded(IPickerListener sender, PickerEndingEventArgs args)
    {
        try
        {
            // Ending with an empty list raises nothing; either way the picker is stopped below.
            if (_pickedObjects.Any())
            {
                OnPickPointCompletedEvent?.Invoke(_pickedObjects);
                _pickedObjects = new List<Part>();
            }

            Interrupt();
        }
        catch (Exception e)
        {
            this.LogError("Error in OnObjectEnded in MultiRandomPartPicker", e);
        }
    }

    private void OnObjectPicked(IPickerListener sender, PickDeltaEventArgs args)
    {
        try
        {
            if (args.Object?.Object == null) return;
            // Only parts count as picks; a Brep is caught first and ignored, since it would
            // otherwise fall into the default branch.
            if (args.Object.Object is Part part)
            {
                switch (part)
                {
                    case Brep _:
                        return;
                    default:
                        // Clearing here drops the hover preview; the next hover callback redraws
                        // all picked parts, including this one. Contains uses the list's equality
                        // check, so picking the same part again keeps a single entry.
                        _graphics.Clear();
                        if (!_pickedObjects.Contains(part))
                            _pickedObjects.Add(part);
                        break;
                }
            }
        }
        catch
        (Exception e)
        {
            this.LogError("Error in OnObjectPicked in MultiRandomPartPicker", e);
        }
    }

    private void Interrupt()
    {
        _picker.StopPicking();
        _graphics.Clear();
    }
}
