/*
 * Base for mappers that hold named model objects, a JSON view model and the token picked from it
 * by the attributeName path. Subclasses implement Update.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseMappers
{
    public abstract class BaseMapper
    {
        public Dictionary<string, ModelObject> Input { get; }

        public JObject ViewModel { get; }

        public JToken Property { get; set; }

        public abstract object Update();

        protected BaseMapper(Dictionary<string, ModelObject> input, JObject viewModel, string attributeName)
        {
            Input = input;
            ViewModel = viewModel;
            // SelectToken returns null when the path matches nothing, so Property can be null.
            Property = viewModel.SelectToken(attributeName);
        }
    }

}
