/*
 * A covariant factory contract, so an ICreator of a derived type can stand in for an ICreator of
 * its base.
 */
namespace TimberDimensions.Framework.BaseLogics.Interfaces
{
    public interface ICreator<out T>
    {
        T Create();
    }
}
