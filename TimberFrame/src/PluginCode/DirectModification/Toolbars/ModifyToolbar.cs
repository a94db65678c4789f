/*
 * Builds a toolbar on the shared base toolbar, passing it the event arguments from the given
 * view-model setup and keeping that setup in a field.
 */
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseDirectModification.Toolbars;
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PluginCode.DirectModification.Toolbars
{
    #region

    #endregion

    public class ModifyToolbar : BaseToolbar
    {
        readonly ViewModelSetup _input;

        public ModifyToolbar(ViewModelSetup input) : base(input.EventArgs)
        {
            _input = input;
        }
    }
}
