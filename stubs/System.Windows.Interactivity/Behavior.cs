// Small replacement of System.Windows.Interactivity (not served): see README.
namespace System.Windows.Interactivity
{
    /// <summary>A piece of behaviour that can be attached to an element of type <typeparamref name="T"/>.</summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
    }
}
