// Stand-in for the Blend SDK's System.Windows.Interactivity (not served): the one interface that
// GUIUtils' triggers implement, an object attached to one DependencyObject at a time.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
