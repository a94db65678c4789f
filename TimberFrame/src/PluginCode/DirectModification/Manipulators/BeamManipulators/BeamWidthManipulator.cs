/*
 * Stores the ViewModelSetup passed to its constructor in a read-only field; calling Attach changes
 * no state.
 */
using TimberFrame.PluginCode.DirectModification.Base;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.BeamManipulators
{
    public class BeamWidthManipulator
    {
        private readonly ViewModelSetup _input;

        public BeamWidthManipulator(ViewModelSetup input)
        {
            _input = input;
        }

        public void Attach()
        {
        }
    }
}
