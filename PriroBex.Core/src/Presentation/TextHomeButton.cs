/*
 * Lays out a large bold icon text in a 48-unit-high box above a single-line label and handles raw
 * touches so the control acts as a button. A touch that begins on an enabled button dims it to 0.3
 * opacity. Ending the touch restores full opacity and raises Clicked only if the button is still
 * enabled, while a cancelled touch just restores it if enabled. Changes to IsEnabled dim or restore the
 * button the same way through the control's own PropertyChanged event.
 */
using System;
using System.Collections.Generic;
using NGraphics;
using Xamarin.Forms;
using Point = NGraphics.Point;

namespace PriroBex.Core.Presentation
{
    public class TextHomeButton : NControl.Abstractions.NControlView
    {
        public event EventHandler Clicked;
        public TextHomeButton(string iconText, string labelText, NamedSize namedFontSize = NamedSize.Medium)
        {
            // The label follows the platform's named size for a Label, while the icon size is
            // fixed per platform.
            double fontSize = Device.GetNamedSize(namedFontSize, typeof(Label));
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // the icon is 24 on Android and 26 elsewhere.
            float iconFontSize = Device.OnPlatform<float>(26, 24, 26);
            
            

            var iconLabel = new Label
            {
                Text = iconText,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = iconFontSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = EvdevanColors.MainTaintColor
            };

            StackLayout iconLayout = new StackLayout()
            {
                Padding = new Thickness(8),
                HeightRequest = 48,
                Children = {
                    iconLabel
                }
                
            };

            StackLayout mainLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8),
                Children = {
                    iconLayout,
                    new Label {
                        Text = labelText,
                        LineBreakMode = LineBreakMode.NoWrap,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = fontSize,
                        TextColor = EvdevanColors.BlackTextColor
                    }
                }
            };

            Content = mainLayout;

            PropertyChanged += TextHomeButton_PropertyChanged;
        }

        /// <summary>
        /// Fire-and-forget: callers do not wait for the fade to finish.
        /// </summary>
        async void FadeIn()
        {
            await this.FadeTo(1, 250, Easing.CubicInOut);
        }

        async void FadeOut()
        {
            await this.FadeTo(0.3, 50, Easing.CubicInOut);
        }

        public override bool TouchesBegan(IEnumerable<Point> points)
        {
            base.TouchesBegan(points);
            if (IsEnabled)
            {
                FadeOut();
            }
            return true;
        }

        public override bool TouchesCancelled(IEnumerable<Point> points)
        {
            base.TouchesCancelled(points);
            if (IsEnabled)
            {
                FadeIn();
            }
            return true;
        }
        public override bool TouchesEnded(IEnumerable<Point> points)
        {
            base.TouchesEnded(points);
            if(IsEnabled) {
                FadeIn();
                // Clicked is raised as soon as the fade-in starts, not after it finishes.
                if (Clicked != null)
                {
                    Clicked(this, EventArgs.Empty);
                }
            }
            return true;
        }

        void TextHomeButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The property name is compared as a string, so only IsEnabled changes dim or restore
            // the button.
            if ("IsEnabled".Equals(e.PropertyName))
            {
                if (IsEnabled)
                {
                    FadeIn();
                }
                else
                {
                    FadeOut();
                }
            }

        }

    }
}
