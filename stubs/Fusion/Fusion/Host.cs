// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The host: loads features and passes messages to the methods they publish.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
        private readonly List<Feature> _features = new List<Feature>();

        /// <summary>Loads the feature: it gets this host, joins App.Current.Features and publishes its methods.</summary>
        public void Load(Feature feature)
        {
            feature.Host = this;
            _features.Add(feature);
            App.Current.Features.Add(feature);
        }

        /// <summary>Calls every published method of a loaded feature whose name is the delegate type's; none: nothing happens.</summary>
        public Task Invoke<TDelegate>(Action<TDelegate> call) where TDelegate : Delegate
        {
            var name = typeof(TDelegate).Name;
            foreach (var feature in _features.ToList())
            {
                var methods = feature.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == name && m.GetCustomAttribute<PublishedMethodAttribute>() != null);
                foreach (var method in methods)
                {
                    call((TDelegate)Delegate.CreateDelegate(typeof(TDelegate), feature, method));
                }
            }

            return Task.CompletedTask;
        }
    }
}
