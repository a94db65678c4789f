/*
 * Generic base for creators: it stores an input of type T and leaves Create, which returns TV, to
 * subclasses.
 */
using TimberFrame.Framework.BaseLogics.Interfaces;

namespace TimberFrame.Framework.BaseLogics
{
    public abstract class BaseCreator<T,TV> : ICreator<TV>
    {
        protected T Input { get;}

        protected BaseCreator(T input)
        {
            Input = input;
        }

        public abstract TV Create();
    }
}
