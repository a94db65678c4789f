using System;

namespace TimberDimensions.Framework.BaseExtensions.Enums
{
    /// <summary>
    /// Holds a free-text description. No AttributeUsage is given, so it can be placed on any
    /// element.
    /// </summary>
    public class UdaDescriptionAttribute : Attribute
    {
        public string Description { get; set; }

        public UdaDescriptionAttribute(string description)
        {
            Description = description;
        }
    }
}
