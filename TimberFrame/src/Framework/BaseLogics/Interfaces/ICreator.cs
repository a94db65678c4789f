/*
 * Factory contract; the out variance lets an ICreator<Derived> serve as an ICreator<Base>.
 */
namespace TimberFrame.Framework.BaseLogics.Interfaces
{
    public interface ICreator<out T>
    {
        T Create();
    }
}
