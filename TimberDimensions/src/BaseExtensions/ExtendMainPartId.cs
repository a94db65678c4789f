/*
 * Resolves an integer model identifier into a part or an assembly, selecting the object through a
 * new Model instance on each call. The helpers differ only in how they cast the selected object,
 * and each returns null when that object is not of the expected type.
 */
using Tekla.Structures;
using Tekla.Structures.Model;

namespace TimberDimensions.Framework.BaseExtensions
{
    public static class ExtendMainPartId
    {
        /// <summary>
        /// A part id returns that part, an assembly id returns the assembly's main part, and any
        /// other object gives null.
        /// </summary>
        public static Part GetDimensionedPart(this int partId)
        {
            var model = new Model();
            var modelObject = model.SelectModelObject(new Identifier(partId));

            var assembly = modelObject as Assembly;
            var part = modelObject as Part;

            if (part == null && assembly != null)
            {
                part = assembly.GetMainPart() as Part;
            }

            return part;
        }

        public static Assembly GetDimensionedAssembly(this int partId)
        {
            var model = new Model();
            var modelObject = model.SelectModelObject(new Identifier(partId));

            var assembly = modelObject as Assembly;

            if (assembly != null)
            {
                return assembly;
            }

            return null;
        }

        /// <summary>
        /// Works in the opposite direction to GetDimensionedPart: the id must belong to a part, and
        /// that part's assembly is returned.
        /// </summary>
        public static Assembly GetAssemblyFromSinglePart(this int partId)
        {
            var model = new Model();
            var modelObject = model.SelectModelObject(new Identifier(partId));

            var part = modelObject as Part;

            if (part != null)
            {
                return part.GetAssembly();
            }

            return null;
        }

        public static Part GetSinglePart(this int partId)
        {
            var model = new Model();
            var modelObject = model.SelectModelObject(new Identifier(partId));

            var part = modelObject as Part;

            if (part != null)
            {
                return part;
            }

            return null;
        }
    }
}
