/*
 * Resolves an integer model object identifier into a part or an assembly, selecting it through a
 * new Model connection on each call. Each method returns null when the identifier selects nothing
 * or an object of the wrong kind.
 */
using Tekla.Structures;
using Tekla.Structures.Model;
using static Tekla.Structures.Model.ModelObjectSolidExtension;
using Tekla.Structures.Geometry3d;
using Vector = Tekla.Structures.Geometry3d.Vector;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.Framework.BaseExtensions
{
	public static class ExtendMainPartId
	{
		public static Part GetDimensionedPart(this int partId)
		{
			ModelObject dimensionedThing = new Model().SelectModelObject(new Identifier(partId));
			// An assembly that is not also a part yields its main part. A part is returned
			// directly.
			if (dimensionedThing is Assembly assembly && !(dimensionedThing is Part))
			{
				return assembly.GetMainPart() as Part;
			}

			return dimensionedThing as Part;
		}

		public static Assembly GetDimensionedAssembly(this int partId)
		{
			ModelObject dimensionedThing = new Model().SelectModelObject(new Identifier(partId));
			if (dimensionedThing is Assembly assembly)
			{
				return assembly;
			}

			return null;
		}

		public static Assembly GetAssemblyFromSinglePart(this int partId)
		{
			ModelObject dimensionedThing = new Model().SelectModelObject(new Identifier(partId));
			if (dimensionedThing is Part part)
			{
				// For a single part, the owning assembly is looked up instead.
				return part.GetAssembly() as Assembly;
			}

			return null;
		}
		public static Part GetSinglePart(this int partId)
		{
			ModelObject dimensionedThing = new Model().SelectModelObject(new Identifier(partId));
			if (dimensionedThing is Part part)
			{
				return part;
			}

			return null;
		}
	}
}
