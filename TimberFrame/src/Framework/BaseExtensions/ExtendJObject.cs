/*
 * Reads and writes named settings on a component's view model by round-tripping it through JSON. A
 * setter serializes the view model (one loaded from the component's "standard" settings file, or
 * one passed in) to a JObject and replaces values found by path. It then publishes the edited
 * JObject through StaticViewModel.SetInstance under the component's name, leaving the view model
 * object itself untouched. Names are SelectToken paths, and a path that matches nothing is skipped
 * without error.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions.FrameworkExtensions;
using TimberFrame.Framework.BaseFramework.Singletons;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendJObject
    {
		public static void SetValue(this BaseComponent component,string name, object value)
		{
			var viewModel = component.GetObjectFromSettingFile("standard");
			// If no settings object is loaded, the call ends without writing anything.
			if (viewModel == null) return;
			component.SetValue(viewModel, name, value);
		}

        public static void SetValue(this BaseComponent component,object? viewModel, string name, object value)
        {
            if (viewModel == null) return;
			
            JObject jObject = JObject.Parse(JsonConvert.SerializeObject(viewModel));

            jObject.SetValue(name, JToken.FromObject(value));
            
            StaticViewModel.SetInstance(jObject, component.Name);

        }

		public static void SetValues(this BaseComponent component, Dictionary<string,object> values)
		{
			var viewModel = component.GetObjectFromSettingFile("standard");
			if (viewModel == null) return;
			component.SetValues(viewModel, values);
		}
		public static void SetValues(this BaseComponent component, object? viewModel, Dictionary<string,object> values)
		{
			if (viewModel == null) return;

			JObject jObject = JObject.Parse(JsonConvert.SerializeObject(viewModel));

			// All values are applied to one JObject, which is published once after the loop.
			foreach (var kvp in values)
			{
				jObject.SetValue(kvp.Key, JToken.FromObject(kvp.Value));
			}
			StaticViewModel.SetInstance(jObject, component.Name);

		}
		public static T? GetValue<T>(this BaseComponent component, object? viewModel, string name)
        {
            if (viewModel == null) return default;

            JObject jObject = JObject.Parse(JsonConvert.SerializeObject(viewModel));
            
            return jObject.GetValue<T>(name);
		}


		public static T? GetValue<T>(this JObject jObject, string name)
		{
			var token = jObject.SelectToken(name);
			if (token != null)
			{
				return token.Value<T>();
			}
			else
			{
				// A path that finds nothing yields default(T) instead of an error.
				return default(T);
			}
		}

		public static void SetValue(this JObject jObject,string name, JToken value)
		{

			var token = jObject.SelectToken(name);
			if(token!=null)
			{
				// Only a token that is a property's value is replaced; a path that lands on an
				// array element has a JArray parent and is left as it was.
				if (token.Parent is JProperty property) property.Value = value;

			}
		}
	}
}
