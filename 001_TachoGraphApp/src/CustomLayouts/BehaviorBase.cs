/*
 * Base behavior that keeps the element it is attached to and mirrors that element's binding
 * context, so bindings declared on the behavior resolve against the same data as the element.
 */
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            // Set before BindingContext below, because assigning BindingContext runs the override
            // at the end, which reads AssociatedObject.
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            // Unsubscribed before AssociatedObject is cleared, so a late context change cannot
            // reach the override with a null object.
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            BindingContext = AssociatedObject.BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
