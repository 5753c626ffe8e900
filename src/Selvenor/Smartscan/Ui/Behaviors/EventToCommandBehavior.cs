/*
 * Turns an event of a visual element into a command call. Attaching finds the event by name
 * through reflection, wraps the private OnEvent in a delegate of that event's handler type, and
 * subscribes it. Detaching unsubscribes that same delegate.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Ui.Behaviors
{
    /// <summary>
    /// Runs Command when the host raises the event named EventName; the event arguments go
    /// through EventArgsConverter, when one is set, to become the command parameter.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        protected override void OnAttachedTo(VisualElement visualElement)
        {
            base.OnAttachedTo(visualElement);
            // Throws during attach if the host type has no event with that name; EventName is read
            // only here, so changing it later has no effect.
            eventInfo = visualElement.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"No event {EventName} on {visualElement.GetType().Name}.");
            var onEvent = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes (object, object), so it binds to any handler type whose sender and
            // event args are reference types.
            handler = onEvent.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(visualElement, handler);
        }

        protected override void OnDetachingFrom(VisualElement view)
        {
            // eventInfo is still null if attach threw; the delegate removed is the one stored when
            // attaching.
            eventInfo?.RemoveEventHandler(view, handler);
            base.OnDetachingFrom(view);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // A converter that returns null falls back to the raw event args; the command runs
            // only if it is set and CanExecute accepts that parameter.
            var parameter = EventArgsConverter?.Convert(eventArgs, typeof(object), null, null) ?? eventArgs;
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
