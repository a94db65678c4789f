// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The attributes that publish views and resources and mark command handlers.
using System;

namespace Fusion
{
    /// <summary>Marks a feature method that makes the view model of a view; the host calls it when the view is shown.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PublishedViewAttribute : Attribute
    {
        public PublishedViewAttribute(string name)
        {
        }

        public string Documentation { get; set; }

        /// <summary>The view (a WPF control or window) shown for the view model.</summary>
        public Type ViewType { get; set; }
    }

    /// <summary>A key and value the host reads about a published view (where a panel goes, its header, ...).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class PublishedViewMetadataAttribute : Attribute
    {
        public PublishedViewMetadataAttribute(string key, object value)
        {
        }
    }

    /// <summary>A resource dictionary of the feature's assembly that its views share.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SharedResourcesAttribute : Attribute
    {
        public SharedResourcesAttribute(string path)
        {
        }
    }

    /// <summary>A resource dictionary of texts for one culture.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class LocalizedResourcesAttribute : Attribute
    {
        public LocalizedResourcesAttribute(string path)
        {
        }

        public string Culture { get; set; }
    }

    /// <summary>Marks a view model method that the view calls as a command (a button, an event).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
    }
}
