// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The host: loads features, shows their published views and passes messages to the methods that
// features and shown view models publish.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Threading.Tasks;

namespace Fusion
{
    /// <summary>Marks a method other features and the host can call through IHost.Invoke.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PublishedMethodAttribute : Attribute
    {
    }

    public class Host : IHost
    {
        /// <summary>The loaded features and the view models of the views now shown.</summary>
        private readonly List<object> _receivers = new List<object>();

        public Host()
        {
            UI = new UserInterface(this);
        }

        public UserInterface UI { get; }

        /// <summary>Loads the feature: it gets this host, joins App.Current.Features, publishes its methods and starts.</summary>
        public void Load(Feature feature)
        {
            feature.Host = this;
            _receivers.Add(feature);
            App.Current.Features.Add(feature);
            feature.Starting(new System.ComponentModel.CancelEventArgs());
        }

        /// <summary>
        /// Shows a view: the loaded feature's [PublishedView] method of that name makes its view
        /// model from the parameter; a window view model gets this host and publishes its methods
        /// while shown. Null when no feature publishes the view.
        /// </summary>
        public ViewModel Show(string viewName, object parameter = null)
        {
            foreach (var feature in _receivers.OfType<Feature>().ToList())
            {
                var method = feature.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => PublishedViewName(m) == viewName);
                if (method != null)
                {
                    var viewModel = (ViewModel)method.Invoke(feature, new[] { parameter });
                    if (viewModel is WindowViewModel windowViewModel)
                    {
                        _receivers.Add(windowViewModel);
                        windowViewModel.Open(this);
                    }

                    return viewModel;
                }
            }

            return null;
        }

        /// <summary>
        /// The name a method's [PublishedView] gives, read from the assembly's metadata without
        /// making the attribute (its ViewType is a WPF type, which not every runtime loads).
        /// </summary>
        private static string PublishedViewName(MethodInfo method)
        {
            using (var stream = File.OpenRead(method.Module.Assembly.Location))
            using (var peReader = new PEReader(stream))
            {
                var reader = peReader.GetMetadataReader();
                var definition = reader.GetMethodDefinition(MetadataTokens.MethodDefinitionHandle(method.MetadataToken));
                foreach (var handle in definition.GetCustomAttributes())
                {
                    var attribute = reader.GetCustomAttribute(handle);
                    var typeName = attribute.Constructor.Kind == HandleKind.MemberReference
                        ? reader.GetString(reader.GetTypeReference((TypeReferenceHandle)reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent).Name)
                        : reader.GetString(reader.GetTypeDefinition(reader.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType()).Name);
                    if (typeName == nameof(PublishedViewAttribute))
                    {
                        var blob = reader.GetBlobReader(attribute.Value);
                        blob.ReadUInt16();
                        return blob.ReadSerializedString();
                    }
                }
            }

            return null;
        }

        /// <summary>Closes a shown view: its view model publishes nothing more.</summary>
        public void Close(ViewModel viewModel) => _receivers.Remove(viewModel);

        /// <summary>Calls every published method of a loaded feature or shown view model whose name is the delegate type's; none: nothing happens.</summary>
        public Task Invoke<TDelegate>(Action<TDelegate> call) where TDelegate : Delegate
        {
            var name = typeof(TDelegate).Name;
            foreach (var receiver in _receivers.ToList())
            {
                var methods = receiver.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == name && m.GetCustomAttribute<PublishedMethodAttribute>() != null);
                foreach (var method in methods)
                {
                    call((TDelegate)Delegate.CreateDelegate(typeof(TDelegate), receiver, method));
                }
            }

            return Task.CompletedTask;
        }

        public Task<TResult> Invoke<TDelegate, TResult>(Func<TDelegate, TResult> call) where TDelegate : Delegate
        {
            var result = default(TResult);
            Invoke<TDelegate>(m => result = call(m));
            return Task.FromResult(result);
        }
    }
}
