/*
 * XAML markup extension that resolves ResourceKey through BritemexLocalization when the markup is
 * applied. A null key gives null, and an exception is logged and gives an empty string.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseFramework.Localization
{
    public class LocExtension : MarkupExtension
    {
        /// <summary>
        /// The key of the text to localize.
        /// </summary>
        public string ResourceKey { get; set; }

        public LocExtension(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                // The text is fixed when the markup is applied, so a later LoadFile does not
                // change values already provided.
                return ResourceKey == null ? null : BritemexLocalization.GetText(ResourceKey);
            }
            catch (Exception e)
            {
                e.LogError("Error in ProvideValue in LocExtension", e);
            }

            return string.Empty;
        }
    }
}
