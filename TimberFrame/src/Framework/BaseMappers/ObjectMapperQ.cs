/*
 * Pairs a Name with a PropertyName; both can be changed after construction.
 */
namespace TimberFrame.Framework.BaseMappers
{
    public class ObjectMapperQ
    {
        public string Name { get; set; }
        public string PropertyName { get; set; }
        public ObjectMapperQ(string name, string propertyName)
        {
            this.Name = name;
            this.PropertyName = propertyName;
        }
    }
}
