// Stand-in for Tekla.Structures (the Tekla Structures host): see README.
// Advanced options are read from the environment variable of the same name.
using System;

namespace Tekla.Structures
{
    public static class TeklaStructuresSettings
    {
        public static bool GetAdvancedOption(string name, ref string value)
        {
            var option = Environment.GetEnvironmentVariable(name);
            if (option == null)
            {
                return false;
            }

            value = option;
            return true;
        }
    }
}
