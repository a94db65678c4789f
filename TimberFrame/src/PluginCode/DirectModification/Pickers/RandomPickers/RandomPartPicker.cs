/*
 * Runs a single-pick session for one model part and reports the outcome through two events. On
 * hover, it clears the graphics context opened in the constructor and draws the faces of each
 * non-Brep part under the pointer as preselection. It then forwards the hover data to
 * OnPointToleratedEvent. A completed pick is passed to OnPickPointCompletedEvent and the preview
 * is cleared; an interrupted pick or ending stops the picker and clears the drawing instead.
 */
using System;
using System.Linq;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PluginCode.DirectModification.Pickers.RandomPickers;

public class RandomPartPicker
{
    private readonly ViewModelSetup _input;
    private readonly IPickerService _picker;
    /// <summary>
    /// Receives the raw pick arguments only when the pick was not interrupted; subscribers run
    /// before the preview is cleared.
    /// </summary>
    public event Action<SinglePickCompletedEventArgs> OnPickPointCompletedEvent; 
    /// <summary>
    /// Raised on every hover callback that doesn't throw, after the preview is drawn, whether or
    /// not a part was found.
    /// </summary>
    public event Action<PickPointResolveEventArgs> OnPointToleratedEvent;
    private readonly IGraphicsContext _graphics;

    public RandomPartPicker(FeatureActivationEventArgs featureActivationEventArgs, ViewModelSetup input)
    {
        _input = input;
        _graphics = featureActivationEventArgs.Connection.GraphicsDrawer.OpenContext();
        _picker = featureActivationEventArgs.Connection.Picker;
    }

    public void StartPicking()
    {
        // The undo callback slot is passed null. Toleration below resolves model objects only, so
        // the hover handler reads args.Objects.
        var listener = _picker.StartSinglePick(PickType.Faces, new LocalizedString("Selecteer onderdeel, zorg dat het object volledig zichtbaar is. Ctrl+4 weergave."), OnPickCompleted,
            null,  OnPickEnding, OnPickTolerated);
        listener.Configuration.TolerationListenerConfiguration.Objects = TolerationDefinitionValue.Tolerate;
        listener.Configuration.TolerationListenerConfiguration.Faces = TolerationDefinitionValue.DoNotTolerate;
        listener.Configuration.TolerationListenerConfiguration.Points = TolerationDefinitionValue.DoNotTolerate;
        listener.Configuration.TolerationListenerConfiguration.Lines = TolerationDefinitionValue.DoNotTolerate;
    }

    private void OnPickTolerated(IPickerListener sender, PickPointResolveEventArgs args)
    {
        try
        {
            _graphics.Clear();
            if (args.Objects.Any())
            {
                foreach (var targetObject in args.Objects)
                {
                    if (targetObject.Object is Part part)
                    {
                        // Brep is tested before the default branch because a Brep is also a Part;
                        // those are skipped without a preview.
                        switch (part)
                        {
                            case Brep _:
                                continue;
                            default:
                                {
                                    var faces = part.GetObjectSolid().GetFaces();
                                    foreach (var face in faces)
                                    {
                                        _graphics.DrawMesh(face, FaceType.Preselection);
                                    }

                                    break;
                                }
                        }
                    }
                }
            }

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
            // A normal ending does nothing here; only an interrupted one clears the preview and
            // stops the picker.
            if (args.Interrupted)
            {
                _graphics.Clear();
                Interrupt();
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnPickEnding in PartPicker", e);
        }
    }

    private void OnPickCompleted(IPickerListener sender,
        SinglePickCompletedEventArgs args)
    {
        try
        {
            // An interrupted completion stops picking without raising the event; Interrupt clears
            // the graphics itself.
            if (args.Interrupted)
            {
                Interrupt();
            }
            else
            {
                OnPickPointCompletedEvent?.Invoke(args);
                _graphics.Clear();
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in OnPickCompleted in PartPicker", e);
        }
    }
    /// <summary>
    /// Stops the picker and clears the drawing; failures are logged rather than thrown, so the
    /// calling handlers carry on.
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
}
