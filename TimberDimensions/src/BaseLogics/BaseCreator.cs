/*
 * Abstract creator that stores a constructor-supplied input of type T and leaves producing the TV
 * result to Create.
 */
using TimberDimensions.Framework.BaseLogics.Interfaces;

namespace TimberDimensions.Framework.BaseLogics
{
    public abstract class BaseCreator<T, TV> : ICreator<TV>
    {
        protected T Input { get; }
        
        protected BaseCreator(T input)
        {
            Input = input;
        }

        public abstract TV Create();
    }
}
