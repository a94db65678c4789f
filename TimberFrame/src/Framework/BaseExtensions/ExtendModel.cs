/*
 * Makes a coordinate system the model's current transformation plane, so that later model
 * coordinates are read and written relative to it.
 */
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendModel
    {
 


        public static void SetWorkPlane(this Model model, CoordinateSystem coordinateSystem)
        {
            TransformationPlane transformationPlane = new TransformationPlane(coordinateSystem);

            model.GetWorkPlaneHandler().SetCurrentTransformationPlane(transformationPlane);

        }
    }
}
