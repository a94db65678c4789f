// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Features: the host activates a feature with a connection to its services and the
// selected objects; here the caller (the example or a test) does the host's part.
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Controls;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Interaction;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Session;
using Tekla.Structures.Model;

namespace Tekla.BIM.DirectManipulation.Features
{
    /// <summary>A feature the host activates for a create command or a selection of its object type.</summary>
    public abstract class DirectManipulationFeature
    {
        protected abstract ActivationDefinitionCollection<FeatureActivationDefinition> GetActivationDefinitions();

        protected virtual void OnActivated(FeatureActivationEventArgs eventArgs)
        {
        }

        protected virtual void OnRefreshSuggested(FeatureActivationEventArgs eventArgs)
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        /// <summary>The host's part: activates the feature.</summary>
        public void Activate(FeatureActivationEventArgs eventArgs) => OnActivated(eventArgs);

        /// <summary>The host's part: the selection changed, the feature refreshes.</summary>
        public void SuggestRefresh(FeatureActivationEventArgs eventArgs) => OnRefreshSuggested(eventArgs);

        /// <summary>The host's part: deactivates the feature.</summary>
        public void Deactivate() => OnDeactivated();
    }

    /// <summary>The services of one activation and the objects selected in the model.</summary>
    public class FeatureActivationEventArgs
    {
        private readonly List<object> _selectedObjects;

        public FeatureActivationEventArgs(FeatureConnection connection, IEnumerable<object> selectedObjects = null)
        {
            Connection = connection;
            _selectedObjects = selectedObjects?.ToList() ?? new List<object>();
        }

        public FeatureConnection Connection { get; }

        /// <summary>The selected objects of type T that the description names.</summary>
        public IEnumerable<T> GetSelectedObjects<T>(ObjectTypeDescription description) =>
            _selectedObjects.OfType<T>().Where(o => description.Describes(o));
    }

    /// <summary>The services a feature reaches through its activation.</summary>
    public class FeatureConnection
    {
        public FeatureConnection()
        {
            GraphicsDrawer = new GraphicsDrawer();
            HandleInteractor = new HandleInteractor();
            ManipulatorManager = new ManipulatorManager(GraphicsDrawer, HandleInteractor);
            Picker = new PickerService();
            ControlManager = new ControlManager();
            SessionStore = new SessionStore();
        }

        public GraphicsDrawer GraphicsDrawer { get; }

        public ManipulatorManager ManipulatorManager { get; }

        public HandleInteractor HandleInteractor { get; }

        public PickerService Picker { get; }

        public ControlManager ControlManager { get; }

        public SessionStore SessionStore { get; }
    }

    /// <summary>An object type by number and name (a plug-in component).</summary>
    public class ObjectTypeDescription
    {
        public ObjectTypeDescription(int number, string name)
        {
            Number = number;
            Name = name;
        }

        public int Number { get; }

        public string Name { get; }

        internal bool Describes(object modelObject) =>
            modelObject is BaseComponent component && component.Number == Number && component.Name == Name;
    }

    public class ActivationDefinitionCollection<T> : List<T>
    {
    }

    /// <summary>Activate on the create command of an object type, or on modifying (selecting) one.</summary>
    public class FeatureActivationDefinition
    {
        public static FeatureActivationDefinition RequireCreateCommand(ObjectTypeDescription description) =>
            new FeatureActivationDefinition();

        public static FeatureActivationDefinition RequireModifyCommand(ObjectTypeDescription description) =>
            new FeatureActivationDefinition();
    }
}
