/*
 * Finds the first selected Tekla component with the expected name and returns its main window view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.PluginCode.Plugin.ViewModels;

namespace TimberFrame.DashboardCode.Statics
{
    public static class ModelHelper
    {
        /// <summary>
        /// Returns the view model of the first selected Britemex_Timber_Frame component, or null if
        /// none is selected or an error occurs.
        /// </summary>
        public static MainWindowViewModel? GetViewModelFromSelected()
        {
            try
            {
                var components = new List<Component>();

                // Walks the current Tekla selection in enumeration order. Other object types, and
                // components whose name differs, are skipped; the name comparison is
                // case-sensitive.
                var modelObjectEnumerator = new ModelObjectSelector().GetSelectedObjects();

                while (modelObjectEnumerator.MoveNext())
                {
                    if (modelObjectEnumerator?.Current is Component component)
                    {
                        if (component.Name.Equals("Britemex_Timber_Frame"))
                        {
                            components.Add(component);
                        }
                    }
                }

                // With several matching components, only the first one collected is used and the
                // rest are ignored.
                if (components.Any())
                {
                    var component = components.First();
                    return component.GetMainWindowViewModel<MainWindowViewModel>();
                }
            }
            catch (Exception _exception)
            {
                // Any failure while reading the selection or the view model is logged and gives
                // the same null result as an empty selection.
                _exception.LogError("Error in GetViewModelFromSelected in ModelHelper", _exception);
            }
            return null;
        }
    }
}
