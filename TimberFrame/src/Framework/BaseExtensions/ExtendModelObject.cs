/*
 * Reads a model object's report property or user-defined attribute as a string, double or int,
 * choosing the matching Tekla getter overload from the requested type. Each branch first sets the
 * ref variable to an initial value (an empty string, double.MinValue or Int32.MinValue). The
 * getter's boolean result is not checked, so the caller receives whatever value the variable then
 * holds, boxed back to T through Convert.ChangeType.
 */
using System;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Geometry3d;
using System.Windows;
using Tekla.Structures;
using Tekla.Structures.Dialog;
using Color = System.Windows.Media.Color;
using Vector = Tekla.Structures.Geometry3d.Vector;


namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendModelObject
    {

        public static T GetAttributeProperty<T>(this ModelObject modelObject,string attribute)
        {
            var type = typeof(T);

            // Only string, double and int are handled; any other T, including long or a nullable
            // type, reaches the final throw.
            if (type == typeof(String))
            {
                var result = string.Empty;
                modelObject.GetReportProperty(attribute, ref result);
                return (T)Convert.ChangeType(result, typeof(T));
                

            }else if (type == typeof(Double))
            {
                // This initial value is what the method returns if the getter does not assign the
                // variable.
                var result = double.MinValue;
                modelObject.GetReportProperty(attribute, ref result);
                return (T)Convert.ChangeType(result, typeof(T));



            }

            else if (type == typeof(Int32))
            {
                var result = Int32.MinValue;
                modelObject.GetReportProperty(attribute, ref result);
                return (T)Convert.ChangeType(result, typeof(T));
            }
            else
            {
                throw new Exception("Wrong type is used");
            }
        }
        /// <summary>
        /// Uses the same type dispatch and initial values as GetAttributeProperty, but reads
        /// through GetUserProperty, which returns user-defined attributes rather than report
        /// properties.
        /// </summary>
        public static T GetUserAttributeProperty<T>(this ModelObject modelObject, string attribute)
        {
            var type = typeof(T);

            if (type == typeof(String))
            {
                var result = string.Empty;
                modelObject.GetUserProperty(attribute, ref result);
                return (T)Convert.ChangeType(result, typeof(T));


            }
            else if (type == typeof(Double))
            {
                var result = double.MinValue;
                modelObject.GetUserProperty(attribute, ref result);
                return (T)Convert.ChangeType(result, typeof(T));



            }

            else if (type == typeof(Int32))
            {
                var result = Int32.MinValue;
                modelObject.GetUserProperty(attribute, ref result);
                return (T)Convert.ChangeType(result, typeof(T));
            }
            else
            {
                throw new Exception("Wrong type is used");
            }
        }
    }
}
