/*
 * ObjectMapperQ pairs a name with a property name. BaseMapper holds model objects keyed by string,
 * a JSON view model, and the token that SelectToken finds for attributeName, which is null when
 * nothing matches. Subclasses implement Update.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Model;

namespace TimberDimensions.Framework.BaseMappers
{
    public class ObjectMapperQ
    {
        public string Name { get; set; }
        public string PropertyName { get; set; }

        public ObjectMapperQ(string name, string propertyName)
        {
            Name = name;
            PropertyName = propertyName;
        }
    }
    
    public abstract class BaseMapper
    {
        public Dictionary<string, ModelObject> Input { get; }
        public JObject ViewModel { get; }
        public JToken Property { get; set; }
        
        protected BaseMapper(Dictionary<string, ModelObject> input, JObject viewModel, string attributeName)
        {
            Input = input;
            ViewModel = viewModel;
            Property = viewModel.SelectToken(attributeName);
        }

        public abstract object Update();
    }
}
