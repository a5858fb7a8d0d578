/*
 * Shows a localized heading and a bulleted list of safety tips on a page with no navigation bar.
 * The tips resource is split on '#', and each piece becomes a row with a bullet and its text; the
 * list is built once in the constructor, while the iOS adjustment runs each time the page appears.
 */
using System;
using Prism.Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NorneVia.Localization;

namespace NorneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafetyPage : ContentPage
    {
        public SafetyPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BuildSafetyTips();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.AdjustPageForIOS(this);
        }

        private void BuildSafetyTips()
        {
            // Clearing first stops a repeated call from adding a second copy of the list.
            safetyTips.Children.Clear();
            safetyTips.Children.Add(new Label { Text = AppRes.SafetyTipsTitle, TextColor = Color.White, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });

            // "A#B" gives two rows; a trailing '#' gives an empty row, since Split keeps empty
            // entries.
            var lines = AppRes.SafetyTips.Split('#');
            foreach (var line in lines)
            {
                var view = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5, Padding = 0 };
                // The fixed width and end alignment keep every bullet in one column.
                view.Children.Add(new Label { Text = "•", TextColor = Color.White, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Start, WidthRequest = 23 });
                // Only CR and LF are trimmed, so line breaks around separators in the resource are
                // removed but spaces stay.
                view.Children.Add(new Label { Text = line.Trim('\r', '\n'), TextColor = Color.White, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.StartAndExpand, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center });

                safetyTips.Children.Add(view);
            }
        }
    }
}
