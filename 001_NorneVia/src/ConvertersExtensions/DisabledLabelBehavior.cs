/*
 * Switches a label's text colour between the colour it had when attached and gray, following
 * IsEnabled changes raised through PropertyChanged.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace NorneVia.ConvertersExtensions
{
    /// <summary>
    /// Greys a label's text while the label is disabled.
    /// </summary>
    public class DisabledLabelBehavior : Behavior<Label>
    {
        /// <summary>
        /// Captured once at attach, so a colour set later while the label is enabled is replaced by
        /// this one when the label is re-enabled.
        /// </summary>
        Color _enabledColor;

        protected override void OnAttachedTo(Label label)
        {
            base.OnAttachedTo(label);
            _enabledColor = label.TextColor;
            label.PropertyChanged += OnLabelPropertyChanged;
            Update(label);
        }

        protected override void OnDetachingFrom(Label label)
        {
            // Unsubscribing stops the detached label from being recoloured by this behaviour.
            label.PropertyChanged -= OnLabelPropertyChanged;
            base.OnDetachingFrom(label);
        }

        void OnLabelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                Update((Label)sender);
            }
        }

        void Update(Label label)
        {
            label.TextColor = label.IsEnabled ? _enabledColor : Color.Gray;
        }
    }
}
