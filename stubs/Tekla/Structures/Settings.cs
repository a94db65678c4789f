// Stand-in for Tekla.Structures (the Tekla Structures host): see README.
// Advanced options are read from the environment variable of the same name; the connection to the host.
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

        /// <summary>A yes/no option: "TRUE"/"FALSE" (any case); anything else leaves the value.</summary>
        public static bool GetAdvancedOption(string name, ref bool value)
        {
            var option = string.Empty;
            if (!GetAdvancedOption(name, ref option) || !bool.TryParse(option, out var parsed))
            {
                return false;
            }

            value = parsed;
            return true;
        }
    }

    /// <summary>A connection to the running host.</summary>
    public interface IConnection
    {
    }

    public static class TeklaStructures
    {
        /// <summary>The connection to the host this code runs in.</summary>
        public static IConnection Connection { get; } = new HostConnection();

        private class HostConnection : IConnection
        {
        }
    }
}
