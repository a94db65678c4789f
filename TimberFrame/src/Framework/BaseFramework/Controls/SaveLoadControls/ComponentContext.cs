/*
 * Builds a merged view model from two sources: the parent window's current data context supplies
 * each property whose CustomCheckBox is checked, and the component's stored view model keeps the
 * rest. Both models are handled as JSON trees, so properties are addressed by the path in each
 * box's Attribute, and the boxes are found by a depth-first walk of the window's logical tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tekla.Structures;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Interfaces;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;

namespace TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls
{
    public static class ComponentContext
    {
        /// <summary>
        /// Create a copy of the window data context and apply the old properties based on the checkboxes that are checked.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="parentWindow"></param>
        /// <returns></returns>
        public static object GetViewModelBasedOnCheckBoxes(this BaseComponent component, Window parentWindow)
        {
            // Serializing and reparsing yields a JObject that can be queried by path, the same
            // shape the stored view model is turned into below.
            JObject fullDataContext = JObject.Parse(JsonConvert.SerializeObject(parentWindow.DataContext));

            object component1 = component.GetViewModel();

            if (component1 == null)
            {
                // With no stored view model there is nothing to keep, so the whole current data
                // context is returned.
                return fullDataContext;
            }

            JObject oldViewModel = JObject.Parse(JsonConvert.SerializeObject(component1));
            List<CustomCheckBox> checkBoxes = GetCheckBoxes<CustomCheckBox>(parentWindow)
                .Where(s => s.IsChecked.HasValue && s.IsChecked.Value)
                .ToList();

            foreach (CustomCheckBox checkBox in checkBoxes)
            {
                if (checkBox.IsChecked.HasValue && checkBox.IsChecked.Value)
                {
                    // Example: a checked box with Attribute "Width" copies Width from the current
                    // data context over the stored value, while an unchecked box leaves the stored
                    // value in place.
                    JToken fullProperty = fullDataContext.SelectToken(checkBox.Attribute);
                    oldViewModel.SetValue(checkBox.Attribute, fullProperty);
                }
            }

            if (parentWindow.DataContext is IBritemexViewModel britemexViewModel)
            {
                if (britemexViewModel.Mappers != null)
                {
                    // Mapper properties are copied from the current data context whatever state
                    // the check boxes are in.
                    foreach (var objectMapperQ in britemexViewModel.Mappers)
                    {
                        JToken fullProperty = fullDataContext.SelectToken(objectMapperQ.PropertyName);
                        oldViewModel.SetValue(objectMapperQ.PropertyName, fullProperty);
                    }
                }
            }

            return oldViewModel;
        }

        public static List<T> GetCheckBoxes<T>(Window parent) where T : DependencyObject
        {
            List<T> logicalCollection = new List<T>();
            GetCheckBoxesRecursive(parent, logicalCollection);
            return logicalCollection;
        }

        /// <summary>
        /// Pre-order recursion: a matching node is added before its own children are searched, so
        /// the list follows document order.
        /// </summary>
        private static void GetCheckBoxesRecursive<T>(DependencyObject parent, ICollection<T> logicalCollection)
            where T : DependencyObject
        {
            System.Collections.IEnumerable physicalChildren = LogicalTreeHelper.GetChildren(parent);
            foreach (object physicalChild in physicalChildren)
            {
                // GetChildren can yield plain content such as strings; only DependencyObjects are
                // matched and descended into.
                if (physicalChild is DependencyObject depObj)
                {
                    if (depObj is T logicalChild) logicalCollection.Add(logicalChild);
                    GetCheckBoxesRecursive(depObj, logicalCollection);
                }
            }
        }
    }
}
