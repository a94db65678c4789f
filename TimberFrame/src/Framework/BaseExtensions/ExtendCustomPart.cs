/*
 * Adds the assembly of each part inside a custom part to the given assembly, skipping children
 * that are not parts or have no assembly.
 */
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendCustomPart
    {
        public static void AddAsSubAssembly(this CustomPart customPart, Assembly assembly)
        {
            var children = customPart.GetChildren();

            while (children.MoveNext())
            {
                if (children.Current is not Part childPart)
                {
                    continue;
                }

                var childAssembly = childPart.GetAssembly();
                if (childAssembly is not null)
                {
                    assembly.Add(childAssembly);
                }
            }
        }
    }
}
