// Small replacement for the Blend SDK's System.Windows.Interactivity behaviours: Behavior<T> with AssociatedObject,
// OnAttached and OnDetaching, which the program's behaviours (Common.Controls, MireRaApp, MireRa.CommonUtils, MireRa.DrawingBoard) derive from. No XAML or code in
// the program attaches a behaviour through Interaction.GetBehaviors, so that collection is not provided;
// Attach/Detach run the hooks.
namespace System.Windows.Interactivity
{
    /// <summary>A behaviour: a dependency object that hooks itself to one object of type <typeparamref name="T"/>.</summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The object this behaviour is attached to, or null.</summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>Attaches this behaviour to <paramref name="dependencyObject"/> and calls <see cref="OnAttached"/>.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        /// <summary>Calls <see cref="OnDetaching"/> and drops the associated object.</summary>
        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>Called after the behaviour is attached; hook events of AssociatedObject here.</summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called before the behaviour is detached, while AssociatedObject is still set.</summary>
        protected virtual void OnDetaching()
        {
        }
    }
}
