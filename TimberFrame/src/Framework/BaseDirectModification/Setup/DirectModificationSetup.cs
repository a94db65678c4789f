/*
 * Holds what a direct-modification feature needs to work on one plugin component: the component,
 * the activation arguments, a graphics context and a session opened on the feature connection, a
 * new model handle and a host. Subclasses get all of it from this constructor. They then call
 * UpdatePlugin to write edits back; the overload that takes input first replaces the component's
 * input.
 */
using System.Linq;
using Fusion;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Session;
using Tekla.Structures.Model;
using Component = Tekla.Structures.Model.Component;
using Model = Tekla.Structures.Model.Model;

namespace TimberFrame.Framework.BaseDirectModification.Setup;

/// <summary>
/// Base class exteded by input type setups
/// </summary>
public abstract class DirectModificationSetup
{
    public Component Component { get; }
    public FeatureActivationEventArgs EventArgs { get; }
    public IHost? Host { get; }
    public IGraphicsContext? Graphics { get; set; }
    public ISession Session { get; }
    public Model Model { get; }

    protected DirectModificationSetup(Component component, FeatureActivationEventArgs eventArgs)
    {
        if (eventArgs is null)
        {
            // ignored
        }
        else
        {
            Component = component;
            EventArgs = eventArgs;
            Graphics = eventArgs.Connection.GraphicsDrawer.OpenContext();
            Model = new Model();
            Session = eventArgs.Connection.SessionStore.OpenContext(component.Name);
            // Host comes from the first application feature whose Host is not null, and stays null
            // when there is none.
            Host = App.Current.Features.FirstOrDefault(feature => feature.Host is not null)?.Host;
        }
    }

    public void UpdatePlugin(ComponentInput componentInput)
    {
        Component.SetComponentInput(componentInput);
        UpdatePlugin();
    }

    public virtual void UpdatePlugin()
    {
        // Modify runs before CommitChanges, so the committed changes include the modified
        // component.
        Component.Modify();
        Model.CommitChanges();
    }
}
