/*
 * Applies the user-defined attributes from the general assembly settings to one assembly. It
 * passes the current and removed attribute lists, with the assembly, to UdaRandomCreator and calls
 * its Create. Any exception is logged rather than thrown.
 */
using TimberFrame.PluginCode.Plugin.Creators.UserDefinedCreators;
using TimberFrame.PluginCode.PluginSetup;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.AssemblyPropertyCreators {
    public class AssemblyPropertyCreator
    {
        private readonly PluginInput _input;
        private readonly Assembly _assembly;

        public AssemblyPropertyCreator(PluginInput input, Assembly assembly) {
            _input = input;
            _assembly = assembly;
        }

        public void Create() {
            try {
                new UdaRandomCreator(_input.ViewModel.General.AssemblyProperty.UserDefinedAttributes,
                    _input.ViewModel.General.AssemblyProperty.RemovedUserDefinedAttributes,
                    _assembly).Create();
            } catch (System.Exception e) {
                this.LogError("Error in Create in AssemblyPropertyCreator", e);
            }
        }
    }
}
