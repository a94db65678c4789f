using Tekla.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TimberFrame.DashboardCode.MacroBuilders
{
    /// <summary>
    /// Helper class for various macro builder method calls.
    /// May be used in special cases to create compatible macro builder macros for different versions of Tekla Structures.
    /// </summary>
    public class MacroBuilderCompatibilityHelper
    {
        private const string CLOSE_WPF_VIEW_METHOD_NAME = "CloseWpfView";
        private const string SET_WPF_TOGGLE_BUTTON_CHECKED_NAME = "SetWpfToggleButtonChecked";
        private const string SET_WPF_TOGGLE_BUTTON_UN_CHECKED_NAME = "SetWpfToggleButtonUnChecked";
        private const string PUSH_WPF_BUTTON_NAME = "PushWpfButton";
        private const string PUSH_WPF_DATA_GRID_COLUMN_HEADER_BUTTON_NAME = "PushWpfDataGridColumnHeaderButton";
        private const string PUSH_WPF_CONTEXT_MENU_BUTTON_NAME = "PushWpfContextMenuButton";
        private const string SELECT_WPF_LIST_VIEW_ITEMS_BY_NAME_NAME = "SelectWpfListViewItemsByName";
        private const string SELECT_WPF_DATA_GRID_ROWS_NAME = "SelectWpfDataGridRows";
        private const string SET_WPF_TEXT_BOX_TEXT_NAME = "SetWpfTextBoxText";
        private const string WPF_COMMAND_REPOSITORY_COMMAND_NAME = "WpfCommandRepositoryCommand";

        private readonly MacroBuilder _macroBuilder;
        /// <summary>
        /// Holds only methods found to exist, keyed by method name. An Invoke method can run only
        /// after the matching IsSupported check has put its entry here.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> _cachedMethodInfos;

        /// <summary>
        /// The cache starts empty, so each helper instance queries MacroBuilder once per supported
        /// method name.
        /// </summary>
        public MacroBuilderCompatibilityHelper(MacroBuilder macroBuilder)
        {
            _cachedMethodInfos = new Dictionary<string, MethodInfo>();
            _macroBuilder = macroBuilder;
        }

        ///<summary>Helps determine export type, <c>true</c> if the old drawing list dialog is in use, <c>false</c> if not.</summary>
        public static bool IsOldDrawingListInUse()
        {
            // Starts as true, so if the call leaves the ref value untouched, the old drawing list
            // dialog is assumed to be in use.
            bool advancedOption = true;
            TeklaStructuresSettings.GetAdvancedOption("XS_USE_OLD_DRAWING_LIST_DIALOG", ref advancedOption);
      
            return advancedOption;
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports WPF controls.<para/>Decides if generate a WPF exported macro. Always <c>true</c>.</summary>
        public static bool MacroBuilderRuntimeVersionSupportsWpfControls()
        {
            int teklaStructuresMacrobuilderAssemblyMajorVersion = Assembly.GetAssembly(typeof(MacroBuilder)).GetName().Version.Major;
            return true;
        }

        ///<summary>For drawing lists. Decides if generate the new DataGrids instead of the depreciated ListView for drawing lists.</summary>
        ///<returns><c>true</c> if use new DataGrids, <c>false</c> if use old depreciated ListView.</returns>
        public static bool CreateMacroCodeForDocumentManager()
        {
            // Data grids are chosen only when WPF controls are supported and
            // XS_USE_OLD_DRAWING_LIST_DIALOG is off. Otherwise the ListView path is taken.
            return MacroBuilderRuntimeVersionSupportsWpfControls() && !IsOldDrawingListInUse();
        }


        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>CloseWpfView(string)</c> method.</summary>
        public bool IsSupportedCloseWpfViewMethod()
        {
            // The signature must match exactly. A CloseWpfView overload with other parameter types
            // does not count as supported.
            return IsSupportedMethod(CLOSE_WPF_VIEW_METHOD_NAME, new Type[] { typeof(string) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will close a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeCloseWpfViewMethod(string viewName)
        {
            // Input is checked before the cache lookup, so a blank view name throws
            // ArgumentException even when support has not been confirmed.
            if (string.IsNullOrWhiteSpace(viewName))
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeCloseWpfViewMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            // Throws unless IsSupportedCloseWpfViewMethod has returned true on this same instance,
            // because the cache belongs to each instance.
            GetCachedMethodInfo(CLOSE_WPF_VIEW_METHOD_NAME, out methodInfo);

            // Exceptions thrown inside MacroBuilder reach the caller wrapped in a
            // TargetInvocationException.
            methodInfo.Invoke(_macroBuilder, new object[] { viewName });
        }


        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>SetWpfToggleButtonChecked(string, IEnumerable&lt;string&gt;)</c> method.</summary>
        public bool IsSupportedSetWpfToggleButtonCheckedMethod()
        {
            return IsSupportedMethod(SET_WPF_TOGGLE_BUTTON_CHECKED_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will set the <c>IsChecked=true</c> property for a toggle button on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeSetWpfToggleButtonCheckedMethod(string viewName, IEnumerable<string> automationIds)
        {
            // Any() starts an enumeration, so a lazily built sequence runs once for this check
            // before MacroBuilder receives it.
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeSetWpfToggleButtonCheckedMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(SET_WPF_TOGGLE_BUTTON_CHECKED_NAME, out methodInfo);

            // The array order must follow the parameter order of the signature checked in
            // IsSupportedSetWpfToggleButtonCheckedMethod.
            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>SetWpfToggleButtonUnChecked(string, IEnumerable&lt;string&gt;)</c> method.</summary>
        public bool IsSupportedSetWpfToggleButtonUnCheckedMethod()
        {
            return IsSupportedMethod(SET_WPF_TOGGLE_BUTTON_UN_CHECKED_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will set the <c>IsChecked=false</c> property for a toggle button on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeSetWpfToggleButtonUnCheckedMethod(string viewName, IEnumerable<string> automationIds)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeSetWpfToggleButtonUnCheckedMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(SET_WPF_TOGGLE_BUTTON_UN_CHECKED_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>PushWpfButton(string, IEnumerable&lt;string&gt;)</c> method.</summary>
        public bool IsSupportedPushWpfButtonMethod()
        {
            return IsSupportedMethod(PUSH_WPF_BUTTON_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will push a button on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokePushWpfButtonMethod(string viewName, IEnumerable<string> automationIds)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokePushWpfButtonMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(PUSH_WPF_BUTTON_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>PushWpfDataGridColumnHeaderButton(string, IEnumerable&lt;string&gt;, bool)</c> method.</summary>
        public bool IsSupportedPushWpfDataGridColumnHeaderButtonMethod()
        {
            // The bool parameter is part of the checked signature, so a build whose method lacks
            // it is reported as unsupported.
            return IsSupportedMethod(PUSH_WPF_DATA_GRID_COLUMN_HEADER_BUTTON_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>), typeof(bool) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will push a header button on a dataGrid located somewhere on a Wpf view when the macro is exported and run inside Tekla Structures.<para/>The header button can be a column header button or a dataGrid context menu button.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.<para/><c>emulateHoldingShiftKey</c> parameter can be used to emulate a holding down shift key when the button is pressed, parameter passed can be <c>false</c> or <c>true</c>.</remarks>
        public void InvokePushWpfDataGridColumnHeaderButtonMethod(string viewName, IEnumerable<string> automationIds, bool emulateHoldingShiftKey)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokePushWpfDataGridColumnHeaderButtonMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(PUSH_WPF_DATA_GRID_COLUMN_HEADER_BUTTON_NAME, out methodInfo);

            // The bool is boxed into the argument array, and Invoke unboxes it to match the
            // parameter.
            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds, emulateHoldingShiftKey });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>PushWpfContextMenuButton(string, IEnumerable&lt;string&gt;, IEnumerable&lt;string&gt;)</c> method.</summary>
        public bool IsSupportedPushWpfContextMenuButtonMethod()
        {
            return IsSupportedMethod(PUSH_WPF_CONTEXT_MENU_BUTTON_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>), typeof(IEnumerable<string>) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will push a context menu button on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokePushWpfContextMenuButtonMethod(string viewName, IEnumerable<string> contextMenuParentAids, IEnumerable<string> buttonAids)
        {
            // Both id lists must be non-null and non-empty. Either failing throws the same
            // ArgumentException without saying which one.
            if (string.IsNullOrWhiteSpace(viewName) || contextMenuParentAids == null || !contextMenuParentAids.Any() || buttonAids == null || !buttonAids.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokePushWpfContextMenuButtonMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(PUSH_WPF_CONTEXT_MENU_BUTTON_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { viewName, contextMenuParentAids, buttonAids });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>SelectWpfListViewItemsByName(string, IEnumerable&lt;string&gt;, IEnumerable&lt;string&gt;)</c> method.</summary>
        public bool IsSupportedSelectWpfListViewItemsByNameMethod()
        {
            return IsSupportedMethod(SELECT_WPF_LIST_VIEW_ITEMS_BY_NAME_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>), typeof(IEnumerable<string>) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will select a list view by name in a ListView control located somewhere on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeSelectWpfListViewItemsByNameMethod(string viewName, IEnumerable<string> automationIds, IEnumerable<string> itemNames)
        {
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any() || itemNames == null || !itemNames.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeSelectWpfListViewItemsByNameMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(SELECT_WPF_LIST_VIEW_ITEMS_BY_NAME_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds, itemNames });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>SelectWpfDataGridRows(string, IEnumerable&lt;string&gt;, IEnumerable&lt;int&gt;)</c> method.</summary>
        public bool IsSupportedSelectWpfDataGridRowsMethod()
        {
            return IsSupportedMethod(SELECT_WPF_DATA_GRID_ROWS_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>), typeof(IEnumerable<int>) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will select specific rows on a DataGrid control located somewhere on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>Indexes are zero based, the first index is 0, the second index is 1 etc.<para/>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeSelectWpfDataGridRowsMethod(string viewName, IEnumerable<string> automationIds, IEnumerable<int> indexes)
        {
            // Only the view name and automation ids are checked. Indexes are passed on as given.
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeSelectWpfDataGridRowsMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(SELECT_WPF_DATA_GRID_ROWS_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds, indexes });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>SetWpfTextBoxText(string, IEnumerable&lt;string&gt;, string)</c> method.</summary>
        public bool IsSupportedSetWpfTextBoxTextMethod()
        {
            return IsSupportedMethod(SET_WPF_TEXT_BOX_TEXT_NAME, new Type[] { typeof(string), typeof(IEnumerable<string>), typeof(string) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will select specific text on a TextBox control located somewhere on a Wpf view when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeSetWpfTextBoxTextMethod(string viewName, IEnumerable<string> automationIds, string text)
        {
            // Text is passed on as given, including null or empty.
            if (string.IsNullOrWhiteSpace(viewName) || automationIds == null || !automationIds.Any())
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeSetWpfTextBoxTextMethod parameter(s) invalid.");

            MethodInfo methodInfo;
            GetCachedMethodInfo(SET_WPF_TEXT_BOX_TEXT_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { viewName, automationIds, text });
        }

        ///<summary>Checks whatever current build of the <c>MacroBuilder.dll</c> supports the <c>WpfCommandRepositoryCommand(string)</c> method.</summary>
        public bool IsSupportedWpfCommandRepositoryCommand()
        {
            return IsSupportedMethod(WPF_COMMAND_REPOSITORY_COMMAND_NAME, new Type[] { typeof(string) });
        }
        ///<summary>Generates a macro <c>WpfExport</c> event for use inside a macro builder macro that will execute a command designated by the command name parameter when the macro is exported and run inside Tekla Structures.</summary>
        ///<remarks>For MacroExport to have an effect must the Wpf window contain a <c>FindManagerControl</c> and it needs to be called from the macro after <c>ProcessMessage()</c> has been called.</remarks>
        public void InvokeWpfInvokeCommandMethod(string commandName)
        {
            if (string.IsNullOrWhiteSpace(commandName))
                throw new ArgumentException("MacroBuilderCompatibilityHelper.InvokeWpfInvokeCommandMethodInfo parameter(s) invalid.");

            MethodInfo methodInfo;
            // Uses the WpfCommandRepositoryCommand entry cached by
            // IsSupportedWpfCommandRepositoryCommand, a name that differs from this method's own.
            GetCachedMethodInfo(WPF_COMMAND_REPOSITORY_COMMAND_NAME, out methodInfo);

            methodInfo.Invoke(_macroBuilder, new object[] { commandName });
        }


        ///<summary>Checks if a method exists in the macro builder.</summary>
        private static bool TryGetMethodInfo(string name, Type[] typeArray, out MethodInfo methodInfo)
        {
            // Only public instance methods with exactly these parameter types match. GetMethod
            // returns null rather than throwing when none does, and that null is how a missing
            // feature in an older build is detected.
            methodInfo = typeof(MacroBuilder).GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, typeArray, null);
            return methodInfo != null;
        }

        ///<summary>Checks if a method exists in the macro builder and remembers the result in a cache so the information does not have to be searched for more than one time.</summary>
        private bool IsSupportedMethod(string name, Type[] typeArray)
        {
            // Only the name is validated. A null type array makes GetMethod throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Name parameter should be a valid string.");

            // The cache already knows if the method is supported, no need to query the macro builder again
            if (_cachedMethodInfos.ContainsKey(name))
                return true;

            // Only lookups that succeed are cached, so a missing method is searched for again on
            // every call and keeps returning false. The cache key is the name alone, so after one
            // signature is found, any later check for that name returns true whatever types it
            // passes.
            MethodInfo methodInfo;

            // Try to get the method information from the macro builder
            if (!TryGetMethodInfo(name, typeArray, out methodInfo))
                return false;

            // Method was supported, store it in the cached method infos dictionary for quicker access on next call
            _cachedMethodInfos.Add(methodInfo.Name, methodInfo);
            return true;
        }

        private void GetCachedMethodInfo(string name, out MethodInfo methodInfo)
        {
            // TryGetValue turns a missing entry into an InvalidOperationException that points to
            // the IsSupported call, instead of a KeyNotFoundException.
            if (!_cachedMethodInfos.TryGetValue(name, out methodInfo))
                throw new InvalidOperationException("Tried to get MethodIno named " + name + " which doesn't exist in the MethodInfo cache. Have you called the related 'IsSupported....' method before using it?");
        }
    }
}
