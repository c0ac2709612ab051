/// <summary>
/// Evdevan colors.
/// </summary>

using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    /// <summary>
    /// Every member is static: raw palette fields, then accessors that choose among them per
    /// platform. The accessors run their switch on every read, so the result follows Device.OS or
    /// Device.RuntimePlatform at call time and is not cached.
    /// </summary>
    public class EvdevanColors
    {
		// Actual evdevan colors
        public static Color EVDEVAN_PRIMARY_BLUE = Color.FromRgb (0, 185, 231);
        /// <summary>
        /// MainTaintColor returns this turquoise on every platform, so changing it recolors the
        /// navigation bar background and the Android button background together.
        /// </summary>
        public static Color EVDEVAN_PRIMARY_TURQUOISE = Color.FromRgb (23, 199, 210);
        public static Color EVDEVAN_PRIMARY_GREEN = Color.FromRgb (0, 207, 181);
        public static Color EVDEVAN_SECONDARY_RED = Color.FromRgb (255, 100, 66);
        public static Color EVDEVAN_SECONDARY_PURPLE = Color.FromRgb (137, 129, 211);
        public static Color EVDEVAN_SECONDARY_YELLOW = Color.FromRgb (253, 239, 93);
        public static Color EVDEVAN_SECONDARY_GRAY = Color.FromRgb (106, 126, 145);

		// System colors
		public static Color IOS_BACKGROUND_LIGHTGRAY = Color.FromRgb(248,248,248);
		public static Color IOS_BACKGROUND_GRAY = Color.FromRgb(239,239,239);
		public static Color IOS_BACKGROUND_DARKGRAY = Color.FromRgb(211,211,211);
		public static Color IOS_SEPARATOR_LIGHTGRAY = Color.FromRgb(209, 208, 213);

		/// <summary>
		/// With hue and saturation zero, FromHsla yields a neutral gray whose lightness is the
		/// third argument: 0.667 gives about 170 of 255 per channel, and 0.5 below gives about 128.
		/// </summary>
		public static Color IOS_TEXT_LIGHT_GREY = Color.FromHsla(0.0, 0.0, 0.667, 1.0);
		public static Color IOS_TEXT_GREY = Color.FromHsla(0.0, 0.0, 0.5, 1.0);
		/// <summary>
		/// Lightness 0.08 is about 20 of 255, so this is a very dark gray, not pure black.
		/// </summary>
		public static Color IOS_TEXT_BLACK = Color.FromHsla(0.0, 0.0, 0.08, 1.0);

		public static Color DROID_BACKGROUND_LIGHTGRAY = Color.FromRgb(243,243,243);
		public static Color DROID_BACKGROUND_GRAY = Color.FromRgb(222,222,222);
		public static Color DROID_BACKGROUND_DARKGRAY = Color.FromRgb(200,200,200);

		/// <summary>
		/// This has the same lightness as IOS_TEXT_LIGHT_GREY, so GrayedTextColor gives the same
		/// gray on iOS and Android; 0.333 below is about 85 of 255 and 0.167 about 43.
		/// </summary>
		public static Color DROID_TEXT_LIGHTGRAY = Color.FromHsla(0.0, 0.0, 0.667, 1.0);
		public static Color DROID_TEXT_GRAY = Color.FromHsla(0.0, 0.0, 0.333, 1.0);
		public static Color DROID_TEXT_DARKGRAY = Color.FromHsla(0.0, 0.0, 0.167, 1.0);

		/// <summary>
		/// These three have no access modifier and so are private; outside code reaches them only
		/// through ErrorMessageColor, DestructiveActionColor and the two warning properties.
		/// </summary>
		static Color ERROR_MESSAGE = Color.FromRgb (139, 24, 32);
		static Color IOS_DESTRUCTIVE_TINT_COLOR = Color.FromRgb(255,59,48);
		static Color WARNING_MESSAGE = Color.FromRgb (214, 130, 45);

		/// <summary>
		/// This captures the TextColor of a newly constructed Label once, when the static fields
		/// are initialized, instead of a fixed value.
		/// </summary>
		public static Color DefaultTextColor = new Label().TextColor;

		/// <summary>
		/// Every branch returns the same turquoise, so the platform switch does not change the
		/// result; a per-platform tint would go in these cases.
		/// </summary>
		public static Color MainTaintColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return EVDEVAN_PRIMARY_TURQUOISE;
				case TargetPlatform.Android:
					return EVDEVAN_PRIMARY_TURQUOISE;
				default:
					return EVDEVAN_PRIMARY_TURQUOISE;
				}
			}
		}

		public static Color NavigationBarBackgroundColor()
		{
			return MainTaintColor;
		}
		public static Color NavigationBarTextColor()
		{
			return Color.White;
		}

		/// <summary>
		/// For every platform this returns the same value as LightGrayBackgroundColor; WinPhone and
		/// any other platform get black.
		/// </summary>
		public static Color MenuBackgroundColor()
		{
			switch (Device.OS) {
			case TargetPlatform.iOS:
				return IOS_BACKGROUND_LIGHTGRAY;
			case TargetPlatform.Android:
				return DROID_BACKGROUND_LIGHTGRAY;
			case TargetPlatform.WinPhone:
				return Color.Black;
			default:
				return Color.Black;
			}
		}

		/// <summary>
		/// iOS gets the near-black IOS_TEXT_BLACK and Android the mid gray DROID_TEXT_GRAY; other
		/// platforms get white, which contrasts with the black menu background MenuBackgroundColor
		/// gives them.
		/// </summary>
		public static Color MenuTextColor()
		{
			switch (Device.OS) {
			case TargetPlatform.iOS:
				return IOS_TEXT_BLACK;
			case TargetPlatform.Android:
				return DROID_TEXT_GRAY;
			case TargetPlatform.WinPhone:
				return Color.White;
			default:
				return Color.White;
			}
		}

		public static Color LightGrayBackgroundColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return IOS_BACKGROUND_LIGHTGRAY;
				case TargetPlatform.Android:
					return DROID_BACKGROUND_LIGHTGRAY;
				case TargetPlatform.WinPhone:
					return Color.Black;
				default:
					return Color.Black;
				}
			}
		}

		/// <summary>
		/// This follows the same platform pattern as LightGrayBackgroundColor, one palette step
		/// darker on iOS and Android.
		/// </summary>
		public static Color GrayBackgroundColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return IOS_BACKGROUND_GRAY;
				case TargetPlatform.Android:
					return DROID_BACKGROUND_GRAY;
				case TargetPlatform.WinPhone:
					return Color.Black;
				default:
					return Color.Black;
				}
			}
		}

		public static Color DarkGrayBackgroundColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return IOS_BACKGROUND_DARKGRAY;
				case TargetPlatform.Android:
					return DROID_BACKGROUND_DARKGRAY;
				case TargetPlatform.WinPhone:
					return Color.Black;
				default:
					return Color.Black;
				}
			}
		}

		/// <summary>
		/// On Android this returns DROID_TEXT_GRAY, the same color DarkGrayedTextColor gives there,
		/// not a separate black.
		/// </summary>
		public static Color BlackTextColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return IOS_TEXT_BLACK;
				case TargetPlatform.Android:
					return DROID_TEXT_GRAY;
				case TargetPlatform.WinPhone:
					return Color.Black;
				default:
					return Color.Black;
				}
			}
		}

		public static Color GrayedTextColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return IOS_TEXT_LIGHT_GREY;
				case TargetPlatform.Android:
					return DROID_TEXT_LIGHTGRAY;
				case TargetPlatform.WinPhone:
					return Color.Black;
				default:
					return Color.Black;
				}
			}
		}
			
		public static Color DarkGrayedTextColor {
			get {
				switch (Device.OS) {
				case TargetPlatform.iOS:
					return IOS_TEXT_GREY;
				case TargetPlatform.Android:
					return DROID_TEXT_GRAY;
				case TargetPlatform.WinPhone:
					return Color.Black;
				default:
					return Color.Black;
				}
			}
		}

		public static Color ErrorMessageColor {
			get {
				return ERROR_MESSAGE;
			}
		}

		/// <summary>
		/// Unlike the accessors above, this switches on Device.RuntimePlatform string constants;
		/// platforms other than iOS and Android get ErrorMessageColor.
		/// </summary>
		public static Color DestructiveActionColor {
			get {
				switch (Device.RuntimePlatform) {
				case Device.iOS:
					return IOS_DESTRUCTIVE_TINT_COLOR;
				case Device.Android:
					return EVDEVAN_SECONDARY_RED;
				default:
					return ErrorMessageColor;
				}
			}
		}

		public static Color WarningMessageColor {
			get { return WARNING_MESSAGE; }
		}

		public static Color WarningBackgroundColor {
			// MultiplyAlpha scales only the alpha channel, so the opaque warning orange keeps its
			// RGB and ends at alpha 0.667, letting the color behind it show through.
			get { return WARNING_MESSAGE.MultiplyAlpha(0.667); }
		}

		// Android button
		public static Color AndroidButtonBackgroundColor {
			get { return MainTaintColor; }
		}
		public static Color AndroidButtonTextColor {
			get { return Color.White; }
		}
		public static Color AndroidDisabledButtonTextColor {
			get { return DROID_TEXT_GRAY; }
		}

		public static Color SeparatorGray {
			get {
				Color gray = Color.Gray;
				// Color.Gray is opaque, so the separator ends at alpha 0.667, the same factor
				// WarningBackgroundColor uses.
				return gray.MultiplyAlpha(0.667);
			}
		}
    }
}
