/*
 * Static factories for buttons styled consistently across platforms. Text buttons start with a
 * named font size. On Android they get the shared background and text colors, a font family, a
 * size one step smaller and 8 units of horizontal padding. The red variant uses the destructive
 * color as its background on Android and as its text color on iOS. Image buttons default to Start
 * and Center layout options and, on iOS, fade briefly on each tap.
 */
using System;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class UiUtil
	{
		/// <summary>
		/// Holds no state; every other member is static.
		/// </summary>
		public UiUtil()
		{

		}

		public static Button CreateLargeButton(String text)
		{
			Button btn = new Button
			{
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
			};

			// Android swaps Large for Medium, so the button is one named size smaller there than
			// on other platforms.
			if (Device.RuntimePlatform == Device.Android)
			{
				btn.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				btn.TextColor = EvdevanColors.AndroidButtonTextColor;
				btn.FontFamily = "Roboto";
				btn.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
				btn.Padding = new Thickness(8, 0);
			}
			return btn;
		}

		public static Button CreateMediumButton(String text)
		{
			Button btn = new Button
			{
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button))
			};

			if (Device.RuntimePlatform == Device.Android)
			{
				btn.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				btn.TextColor = EvdevanColors.AndroidButtonTextColor;
				btn.FontFamily = "Roboto";
				// Medium becomes Small on Android, the same one-step reduction as in the large
				// variant.
				btn.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
				btn.Padding = new Thickness(8, 0);
			}
			return btn;
		}

		/// <summary>
		/// Create a small button, with height 28
		/// </summary>
		/// <returns>The small button.</returns>
		/// <param name="text">Text.</param>
		public static Button CreateSmallButton(String text)
		{
			Button btn = new Button
			{
				Text = text,
				Padding = new Thickness(4, 0),
                HeightRequest = 28
			};

			// No font size is set on any platform; Android widens the padding from 4 to 8 and
			// keeps the 28 height.
			if (Device.RuntimePlatform == Device.Android)
			{
				btn.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				btn.TextColor = EvdevanColors.AndroidButtonTextColor;
				btn.FontFamily = "Roboto";
				btn.Padding = new Thickness(8, 0);
			}
			return btn;
		}

		public static Button CreateMediumRedButton(String text)
		{
			Button btn = new Button
			{
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button))
			};

			// On Android the destructive color fills the background, with the shared text color on
			// top.
			if (Device.RuntimePlatform == Device.Android)
			{
				btn.BackgroundColor = EvdevanColors.DestructiveActionColor;
				btn.TextColor = EvdevanColors.AndroidButtonTextColor;
				btn.FontFamily = "Roboto";
				btn.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
				btn.Padding = new Thickness(8, 0);
			}

			// On iOS only the text takes the destructive color; the background keeps its default.
			if (Device.RuntimePlatform == Device.iOS)
			{
				btn.TextColor = EvdevanColors.DestructiveActionColor;
			}
			return btn;
		}

		public static Button CreateImageButton(String imageName, String text = null, LayoutOptions? horizontalOptions = null, LayoutOptions? verticalOptions = null)
		{
            LayoutOptions hOptions = horizontalOptions ?? LayoutOptions.Start;
            LayoutOptions vOptions = verticalOptions ?? LayoutOptions.Center;
			Button btn;
			// Text is shown only on Android and only when it is not blank; elsewhere, or when the
			// text is null or whitespace, the button shows only the image. For example, text
			// "Share" appears on Android but is dropped on iOS.
			if (Device.RuntimePlatform == Device.Android && !String.IsNullOrWhiteSpace(text))
			{
                btn = new Button
                {
                    HorizontalOptions = hOptions,
                    VerticalOptions = vOptions,
                    ImageSource = imageName,
                    Text = text,
                };
			}
			else
			{
                btn = new Button
                {
                    HorizontalOptions = hOptions,
                    VerticalOptions = vOptions,
                    ImageSource = imageName,
                    Text = null,
                };
			}

			if (Device.RuntimePlatform == Device.iOS)
			{
				// Each tap fades the button to 0.2 opacity over 50 ms and back to full opacity
				// over 250 ms; the handler is attached once, at creation.
				btn.Clicked += async (sender, e) =>
				{
					await btn.FadeTo(0.2, 50, Easing.CubicInOut);
					await btn.FadeTo(1, 250, Easing.CubicInOut);
				};
			}
			return btn;

		}

		public static Button CreateImageTextButton(String imageName, String text, LayoutOptions? horizontalOptions = null, LayoutOptions? verticalOptions = null)
		{
            // Unlike CreateImageButton, this always sets the text and applies no Android styling.
            LayoutOptions hOptions = horizontalOptions ?? LayoutOptions.Start;
            LayoutOptions vOptions = verticalOptions ?? LayoutOptions.Center;
            var btn = new Button
			{
                HorizontalOptions = hOptions,
                VerticalOptions = vOptions,
                ImageSource = imageName,
				Text = text
			};

			if (Device.RuntimePlatform == Device.iOS)
			{
				btn.Clicked += async (sender, e) =>
				{
					await btn.FadeTo(0.2, 50, Easing.CubicInOut);
					await btn.FadeTo(1, 250, Easing.CubicInOut);
				};
			}
			return btn;

		}
	}
}
