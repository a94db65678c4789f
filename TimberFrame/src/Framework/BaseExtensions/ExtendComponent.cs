/*
 * Reads plug-in inputs and stored state from Tekla components. The InputItem helpers check the
 * input type and cast its data, throwing an exception when the type does not match. The component
 * helpers read a dynamic string property, restore a serialized view model, and index the
 * component's children by their GUID user attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;
using Newtonsoft.Json.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseFramework.Interfaces;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendComponent
    {
        /// <summary>
        /// Walks the component input enumerator and keeps only entries that are InputItem, skipping
        /// all others.
        /// </summary>
        public static System.Collections.Generic.List<InputItem> GetInput(this Component component)
        {
            var inputs = component.GetComponentInput();
            IEnumerator inputEnumerator = inputs.GetEnumerator();
            var inputItems = new System.Collections.Generic.List<InputItem>();

            while (inputEnumerator.MoveNext())
            {
                if (inputEnumerator.Current is InputItem inputItem)
                {
                    inputItems.Add(inputItem);
                }
            }

            return inputItems;
        }


        /// <summary>
        /// Polygon inputs are read directly; any other input type goes to GetTwoPoints, which
        /// throws unless the input holds two points.
        /// </summary>
        public static System.Collections.Generic.List<Point> GetPolygon(this InputItem input)
        {
            if (input.GetInputType() == InputItem.InputTypeEnum.INPUT_POLYGON)
                return ((ArrayList)input.GetData()).Cast<Point>().ToList();
            else return input.GetTwoPoints();
        }

        /// <summary>
        /// Non-generic form of GetOneObject&lt;T&gt;: a selected object that is not a Beam gives
        /// null, not an exception.
        /// </summary>
        public static Beam GetOneObject(this InputItem input)
        {
            if (input.GetInputType() != InputItem.InputTypeEnum.INPUT_1_OBJECT)
                throw new Exception("PluginInput type is not an polygon");

            return input.GetData() as Beam;
        }

        /// <summary>
        /// Throws for any input type other than a single object; when the object is not a T, the
        /// result is null.
        /// </summary>
        public static T GetOneObject<T>(this InputItem input) where T : ModelObject
        {
            if (input.GetInputType() != InputItem.InputTypeEnum.INPUT_1_OBJECT)
                throw new Exception("PluginInput type is not an polygon");

            return input.GetData() as T;
        }

        public static System.Collections.Generic.List<Point> GetTwoPoints(this InputItem input)
        {
            if (input.GetInputType() != InputItem.InputTypeEnum.INPUT_2_POINTS)
                throw new Exception("PluginInput type is not an polygon");

            return ((ArrayList)input.GetData()).Cast<Point>().ToList();
        }

        /// <summary>
        /// With a null component the call is skipped, so the empty string is returned.
        /// </summary>
        public static string GetDynamicString(this BaseComponent component, string attribute)
        {
            var value = string.Empty;
            ((ModelObject)component)?.GetDynamicStringProperty(attribute, ref value);
            return value;
        }

        /// <summary>
        /// Throws for any input type other than a single point before converting the point to a
        /// Vector3.
        /// </summary>
        public static Vector3 GetSinglePoint(this InputItem input)
        {
            // get the plugin input
            if (input.GetInputType() != InputItem.InputTypeEnum.INPUT_1_POINT) throw new Exception("PluginInput type is not an single Point");
            //Get the point from it 
            var point = input.GetData() as Point;

            return point.ToVector3();
        }

        /// <summary>
        /// When the component holds a view model, it is deserialized from the JObject; otherwise a
        /// new T is created. Only the new instance goes through Validate.
        /// </summary>
        public static T GetMainWindowViewModel<T>(this BaseComponent component)
            where T : IBritemexViewModel, new()
        {
            var viewModelSerializedString = component.GetViewModel();

            if (viewModelSerializedString is not null)
            {
                var viewModel = ((JObject)viewModelSerializedString).ToObject<T>();

                return viewModel;
            }
            else
            {
                var viewModel = new T();

                viewModel.Validate();
                return viewModel;
            }
        }

        /// <summary>
        /// Children with no GUID attribute or an empty one are skipped, and for a repeated GUID the
        /// first child enumerated is kept.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, ModelObject> GetChildrenByGuid(this BaseComponent component)
        {
            var childrenByGuid = new System.Collections.Generic.Dictionary<string, ModelObject>();

            var children = component.GetChildren();
            while(children.MoveNext())
            {
                var currentChild = children.Current;
                if (currentChild is not null)
                {
                    var guid = currentChild.GetUserAttributeProperty<string>("GUID");

                    if (!string.IsNullOrEmpty(guid))
                    {
                        if (!childrenByGuid.ContainsKey(guid))
                        {
                            childrenByGuid.Add(guid, currentChild);
                        }
                    }
                }
            }

            return childrenByGuid;
        }
    }
}
