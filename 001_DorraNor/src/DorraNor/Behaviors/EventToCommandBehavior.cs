/*
 * Hooks, by reflection, the signature pad event named in EventName, and on each raising builds a
 * SignatureData from the pad and runs Command with it. The event is looked up once, at attach
 * time, so EventName must already hold a public event of the pad by then; a later change hooks
 * nothing new.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using DorraNor.Models;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace DorraNor.Behaviors
{
    /// <summary>
    /// Runs Command when the signature pad raises the event named by EventName, with the pad's
    /// signature (PNG bytes and points) as a SignatureData parameter.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<SignaturePadView>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        EventInfo eventInfo;
        Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(SignaturePadView bindable)
        {
            base.OnAttachedTo(bindable);

            // An unknown name fails here with an ArgumentException rather than silently never
            // firing.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"EventToCommandBehavior: can't register the '{EventName}' event.");
            // OnEvent takes (object, EventArgs), so it can bind to any handler type whose
            // arguments derive from EventArgs.
            eventHandler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(SignaturePadView bindable)
        {
            // Removal needs the same delegate instance that was added, which is why it was kept in
            // a field.
            eventInfo.RemoveEventHandler(bindable, eventHandler);

            base.OnDetachingFrom(bindable);
        }

        async void OnEvent(object sender, EventArgs e)
        {
            // The points are copied before the await, so strokes drawn while the image is being
            // read are not in the list.
            var points = AssociatedObject.Points.ToList();
            var data = new SignatureData();

            // With no points the command gets a SignatureData with neither bytes nor points set.
            if (points.Any())
            {
                using (var stream = await AssociatedObject.GetImageStreamAsync(SignatureImageFormat.Png))
                using (var bytes = new MemoryStream())
                {
                    await stream.CopyToAsync(bytes);
                    data.SignatureBytes = bytes.ToArray();
                }
                data.SignaturePoints = points;
            }

            // CanExecute sees the same data object, so a command can decline an empty signature.
            if (Command != null && Command.CanExecute(data))
            {
                Command.Execute(data);
            }
        }
    }
}
