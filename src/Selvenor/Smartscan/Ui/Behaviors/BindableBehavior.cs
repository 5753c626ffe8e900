/*
 * A generic behavior that records the element it is attached to and keeps its own BindingContext
 * equal to that element's. This lets bindings set on the behavior resolve against the same view
 * model. It copies the context on attach and follows the element's BindingContextChanged until it
 * is detached.
 */
using System;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);

            AssociatedObject = visualElement;
            // A null context is not copied, so the behavior keeps its own context until the
            // element's context next changes.
            if (visualElement.BindingContext != null)
            {
                this.BindingContext = visualElement.BindingContext;
            }

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged (object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
