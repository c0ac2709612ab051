/*
 * Builds a tab button with an icon stacked above a label that raises Tapped on tap, dimming to one
 * third opacity and back around each tap; Selected only repaints the background.
 */
using System;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class RoomBookingPageTabButton : ContentView
    {
        /// <summary>
        /// True from a tap's start until its fade-in ends; taps arriving meanwhile are dropped
        /// without raising Tapped.
        /// </summary>
        bool _handlingTap = false;
        bool _selected = false;
        public event EventHandler Tapped;

        public RoomBookingPageTabButton(string name, ImageSource imageSource)
        {
            // Micro by default; only Android switches to Small.
            double fontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            switch (Device.RuntimePlatform)
            {
                case "Android":
                    fontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    break;
            }

            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Padding = new Thickness(16, 0);
            var rootLayout = new StackLayout();

            var stackLayout = new StackLayout();
            stackLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
            stackLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            stackLayout.Spacing = 0;
            stackLayout.Children.Add(new Image { Source = imageSource });
            stackLayout.Children.Add(new Label { Text = name, FontSize = fontSize });

            rootLayout.Children.Add(stackLayout);

            this.Content = rootLayout;

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                if (_handlingTap)
                {
                    return;
                }
                // Set before the first await, so a tap during the 60 ms fade-out is already
                // rejected.
                _handlingTap = true;
                await this.FadeTo(0.33, 60);
                // Subscribers run while the button is still dimmed.
                this.Tapped?.Invoke(s, e);
                await this.FadeTo(1, 160);
                _handlingTap = false;
            };
            this.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // MultiplyAlpha halves the existing alpha, so an opaque MainTaintColor shows at
                // 0.5; deselecting sets transparent, not any earlier colour.
                this.BackgroundColor = value ? EvdevanColors.MainTaintColor.MultiplyAlpha(0.5) : Color.Transparent;
            }
        }
    }
}
