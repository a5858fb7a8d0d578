/*
 * Builds a bar with a tappable logo and three optional slots, Item2 to Item4, each driven by a
 * pair of bindable properties. A Template property puts a caller-supplied view into the slot's
 * container and shows or hides the slot. A Tapped property attaches a DelegateCommand to that
 * container through a single tap recognizer. Both callbacks of a slot clear the same
 * GestureRecognizers collection, so the order in which a page sets them matters: a template change
 * drops any tap command set before it. The logo instead runs a command found on the binding
 * context.
 */
using System;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorneVia.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoBarView : ContentView
    {
        public InfoBarView()
        {
            // Must run before any property callback, since the callbacks reach the named slot
            // containers and borders that the markup creates here.
            InitializeComponent();
        }

        /// <summary>
        /// The logo's tap action comes from the binding context, not a bindable property. If the
        /// context is not a BaseViewModel, or it has no NavigateToAboutWELRORELCommand, the tap does
        /// nothing.
        /// </summary>
        private void OnWELRORELLogoTapped(object s, EventArgs e)
        {
            (BindingContext as ViewModels.BaseViewModel)?.NavigateToAboutWELRORELCommand?.Execute(null);
        }

        /// <summary>
        /// With a null default, the change callback does not run until a command is bound, so a
        /// slot starts with no tap handling from this class.
        /// </summary>
        public static readonly BindableProperty Item2TappedProperty =
            BindableProperty.Create(nameof(Item2Tapped), typeof(DelegateCommand), typeof(InfoBarView), null, propertyChanged: Item2TappedPropertyChanged);
        public DelegateCommand Item2Tapped
        {
            get { return (DelegateCommand)GetValue(Item2TappedProperty); }
            set { SetValue(Item2TappedProperty, value); }
        }
        private static void Item2TappedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentView = (InfoBarView)bindable;
            // Clearing first keeps at most one tap recognizer on the slot, so replacing the
            // command never makes one tap run two commands.
            contentView.Item2.GestureRecognizers.Clear();

            // A null value leaves the slot with no recognizer, so it stops responding to taps.
            if (newValue is DelegateCommand command)
                contentView.Item2.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
        }

        public static readonly BindableProperty Item2TemplateProperty =
            BindableProperty.Create(nameof(Item2Template), typeof(View), typeof(InfoBarView), null, propertyChanged: Item2TemplatePropertyChanged);
        public View Item2Template
        {
            get { return (View)GetValue(Item2TemplateProperty); }
            set { SetValue(Item2TemplateProperty, value); }
        }
        private static void Item2TemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentView = (InfoBarView)bindable;
            // This also removes the recognizer added by Item2Tapped. The command stays lost until
            // Item2Tapped changes to a different value, because Xamarin.Forms calls the change
            // callback only when the value differs. For example, setting Item2Tapped and then
            // Item2Template leaves the slot untappable.
            contentView.Item2.GestureRecognizers.Clear();
            contentView.Item2.Children.Clear();

            var view = newValue as View;
            // A null template hides both the slot and its border, and a non-null one shows them.
            // Until a template is first set, visibility stays as the markup defines it.
            contentView.Item2.IsVisible = view != null;
            contentView.Item2Border.IsVisible = view != null;

            if (view != null)
                contentView.Item2.Children.Add(view);
        }

        public static readonly BindableProperty Item3TappedProperty =
            BindableProperty.Create(nameof(Item3Tapped), typeof(DelegateCommand), typeof(InfoBarView), null, propertyChanged: Item3TappedPropertyChanged);
        public DelegateCommand Item3Tapped
        {
            get { return (DelegateCommand)GetValue(Item3TappedProperty); }
            set { SetValue(Item3TappedProperty, value); }
        }
        private static void Item3TappedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentView = (InfoBarView)bindable;
            contentView.Item3.GestureRecognizers.Clear();

            if (newValue is DelegateCommand command)
                contentView.Item3.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
        }

        public static readonly BindableProperty Item3TemplateProperty =
            BindableProperty.Create(nameof(Item3Template), typeof(View), typeof(InfoBarView), null, propertyChanged: Item3TemplatePropertyChanged);
        public View Item3Template
        {
            get { return (View)GetValue(Item3TemplateProperty); }
            set { SetValue(Item3TemplateProperty, value); }
        }
        private static void Item3TemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentView = (InfoBarView)bindable;
            // As with Item2, any recognizer added earlier by Item3Tapped is removed here.
            contentView.Item3.GestureRecognizers.Clear();
            contentView.Item3.Children.Clear();

            var view = newValue as View;
            contentView.Item3.IsVisible = view != null;
            contentView.Item3Border.IsVisible = view != null;

            if (view != null)
                contentView.Item3.Children.Add(view);
        }

        public static readonly BindableProperty Item4TappedProperty =
            BindableProperty.Create(nameof(Item4Tapped), typeof(DelegateCommand), typeof(InfoBarView), null, propertyChanged: Item4TappedPropertyChanged);
        public DelegateCommand Item4Tapped
        {
            get { return (DelegateCommand)GetValue(Item4TappedProperty); }
            set { SetValue(Item4TappedProperty, value); }
        }
        private static void Item4TappedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentView = (InfoBarView)bindable;
            contentView.Item4.GestureRecognizers.Clear();

            if (newValue is DelegateCommand command)
                contentView.Item4.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
        }

        public static readonly BindableProperty Item4TemplateProperty =
            BindableProperty.Create(nameof(Item4Template), typeof(View), typeof(InfoBarView), null, propertyChanged: Item4TemplatePropertyChanged);
        public View Item4Template
        {
            get { return (View)GetValue(Item4TemplateProperty); }
            set { SetValue(Item4TemplateProperty, value); }
        }
        private static void Item4TemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var contentView = (InfoBarView)bindable;
            contentView.Item4.GestureRecognizers.Clear();
            contentView.Item4.Children.Clear();

            var view = newValue as View;
            // Unlike Item2 and Item3, no border is toggled for Item4, so only its container's
            // visibility follows the template.
            contentView.Item4.IsVisible = view != null;

            if (view != null)
                contentView.Item4.Children.Add(view);
        }
    }
}
