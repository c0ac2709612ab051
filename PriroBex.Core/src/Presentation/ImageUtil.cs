/*
 * Maps image file names to Xamarin.Forms image sources for the presentation layer. File names are
 * kept as public string constants. Static read-only properties turn them into ImageSource objects
 * through the one private helper, ImageFromName, which wraps ImageSource.FromFile. Each getter
 * builds a new ImageSource on every read and nothing is cached, so a caller that needs the same
 * instance must keep its own reference. Most properties read a constant, a few pass an inline file
 * name, and the login and logout properties pick a file per platform.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class ImageUtil
	{
		/// <summary>
		/// The names are const, so they can be used wherever a compile-time string is required,
		/// such as attribute arguments or switch labels, and not only through the properties below.
		/// Size variants are told apart by suffix: the XLarge names end in _48dp, the Large names
		/// in _36dp and IcCheckWhiteSmallImageName in _18dp, while unsuffixed names are the default
		/// size.
		/// </summary>
		public const string IcAssessmentImageName = "ic_assessment.png";
		public const string IcAssessmentXLargeImageName = "ic_assessment_48dp.png";
		public const string IcAssignmentImageName = "ic_assignment.png";
		public const string IcAssignmentXLargeImageName = "ic_assignment_48dp.png";
		public const string IcBusImageName = "ic_directions_bus.png";
		public const string IcBusXLargeImageName = "ic_directions_bus_48dp.png";
		public const string IcExploreWhiteImageName = "ic_explore_white.png";
		public const string IcHelpWhiteImageName = "ic_help_white.png";
		public const string IcHelpOutlineWhiteImageName = "ic_help_outline_white.png";
		public const string IcInfoWhiteImageName = "ic_info_white.png";
		public const string IcInfoOutlineWhiteImageName = "ic_info_outline_white.png";
		public const string IcCalendarTodayOutlineWhiteImageName = "ic_calendar_today_outline_white.png";
		public const string IcSearchWhiteImageName = "ic_search_white.png";
		public const string IcSearchImageName = "ic_search.png";
		public const string IcSearchLargeImageName = "ic_search_36dp.png";
		public const string IcStarImageName = "ic_star.png";
		public const string IcStarHalfImageName = "ic_star_half.png";
		public const string IcStarBorderImageName = "ic_star_border.png";
		public const string IcTodayImageName = "ic_today.png";
		public const string IcTodayLargeImageName = "ic_today_36dp.png";
		public const string IcTodayXLargeImageName = "ic_today_48dp.png";
		public const string IcCheckWhiteImageName = "ic_check_white.png";
		public const string IcCheckWhiteSmallImageName = "ic_check_white_18dp.png";
		public const string IcModeEditWhiteImageName = "ic_mode_edit_white.png";
		public const string IcModeEditImageName = "ic_mode_edit.png";
		public const string IcLaunchTurquoiseImageName = "ic_launch_turquoise.png";
		public const string IcNewImageName = "ic_new.png";
		public const string IcSaveWhiteImageName = "ic_save_white.png";
		public const string IcSettingsWhiteImageName = "ic_settings_white.png";
		public const string IcTuneWhiteImageName = "ic_tune_white.png";

		/// <summary>
		/// This group does not follow the dp suffix scheme; IcCheckSmallImageName, for instance,
		/// marks its size with _small instead.
		/// </summary>
		public const string IcActionCopyImageName = "ic_action_copy.png";
		public const string IcActionCopyWhiteImageName = "ic_action_copy_white.png";
		public const string IcActionPlaceImageName = "ic_action_place.png";
		public const string IcCheckImageName = "ic_check.png";
		public const string IcCheckSmallImageName = "ic_check_small.png";
		public const string IcLayersWhiteImageName = "ic_layers_white.png";
		public const string IcLayersImageName = "ic_layers.png";
		public const string IcLocationDisabledImageName = "ic_location_disabled.png";
		/// <summary>
		/// The location names come in pairs, a plain file and one ending in _on, with a property
		/// for each, so the caller chooses the variant by choosing the property.
		/// </summary>
		public const string IcLocationDisabledOnImageName = "ic_location_disabled_on.png";
		public const string IcLocationSearchingImageName = "ic_location_searching.png";
		public const string IcLocationSearchingOnImageName = "ic_location_searching_on.png";
		public const string IcMyLocationImageName = "ic_my_location.png";
		public const string IcMyLocationOnImageName = "ic_my_location_on.png";
		public const string IcActionWebSiteImageName = "ic_action_web_site.png";

		public const string IcMenuMapEntryImageName = "ic_menu_map.png";
		public const string IcMapXLargeImageName = "ic_map_48dp.png";

		/// <summary>
		/// Like several names above, such as IcHelpWhiteImageName and IcSaveWhiteImageName, this
		/// name and VfuImageName have no matching property here, so this class offers them only as
		/// strings.
		/// </summary>
		public const string IcWarningSmallImageName = "ic_warning_18dp.png";

		public const string VfuImageName = "vfu.png";

		public static ImageSource IcAssessmentImage
		{
			get { return ImageFromName(IcAssessmentImageName); }
		}

		public static ImageSource IcAssessmentXLargeImage
		{
			get { return ImageFromName(IcAssessmentXLargeImageName); }
		}

		public static ImageSource IcAssignmentImage
		{
			get { return ImageFromName(IcAssignmentImageName); }
		}

		public static ImageSource IcAssignmentXLargeImage
		{
			get { return ImageFromName(IcAssignmentXLargeImageName); }
		}

		public static ImageSource IcBusImage
		{
			get { return ImageFromName(IcBusImageName); }
		}

		public static ImageSource IcBusXLargeImage
		{
			get { return ImageFromName(IcBusXLargeImageName); }
		}

		public static ImageSource IcExploreWhiteImage
		{
			get { return ImageFromName(IcExploreWhiteImageName); }
		}

		/// <summary>
		/// The home and info images, like the plain settings image further down, use inline file
		/// names with no constant, so code that needs the name string cannot get it from this
		/// class.
		/// </summary>
		public static ImageSource IcHomeImage
		{
			get { return ImageFromName("ic_home.png"); }
		}

		public static ImageSource IcInfoImage
		{
			get { return ImageFromName("ic_info.png"); }
		}

		public static ImageSource IcSearchImage
		{
			get { return ImageFromName(IcSearchImageName); }
		}

		public static ImageSource IcSearchLargeImage
		{
			get { return ImageFromName(IcSearchLargeImageName); }
		}

		public static ImageSource IcStarImage
		{
			get { return ImageFromName(IcStarImageName); }
		}

		public static ImageSource IcStarHalfImage
		{
			get { return ImageFromName(IcStarHalfImageName); }
		}

		public static ImageSource IcStarBorderImage
		{
			get { return ImageFromName(IcStarBorderImageName); }
		}

		public static ImageSource IcTodayImage
		{
			get { return ImageFromName(IcTodayImageName); }
		}

		public static ImageSource IcTodayLargeImage
		{
			get { return ImageFromName(IcTodayLargeImageName); }
		}

		public static ImageSource IcTodayXLargeImage
		{
			get { return ImageFromName(IcTodayXLargeImageName); }
		}

		/// <summary>
		/// Device.OnPlatform returns the argument for the running platform: Android gets a
		/// grey-suffixed file, while iOS and Windows Phone share one name. The three arguments are
		/// ordinary method arguments, so all three ImageSource objects are created on each read
		/// before one is chosen.
		/// </summary>
		public static ImageSource IcLoginImage
		{
			get
			{
				return Device.OnPlatform(
					iOS: ImageFromName("login.png"),
					Android: ImageFromName("ic_login_grey.png"),
					WinPhone: ImageFromName("login.png"));
			}
		}

		/// <summary>
		/// Same per-platform choice as IcLoginImage, using the logout files.
		/// </summary>
		public static ImageSource IcLogoutImage
		{
			get
			{
				return Device.OnPlatform(
					iOS: ImageFromName("logout.png"),
					Android: ImageFromName("ic_logout_grey.png"),
					WinPhone: ImageFromName("logout.png"));
			}
		}

		public static ImageSource IcCheckWhiteImage
		{
			get{ return ImageFromName(IcCheckWhiteImageName); }
		}

		public static ImageSource IcCheckWhiteSmallImage
		{
			get { return ImageFromName(IcCheckWhiteSmallImageName); }
		}

		public static ImageSource IcModeEditImage
		{
			get{ return ImageFromName(IcModeEditImageName); }
		}

		public static ImageSource IcLaunchTurquoiseImage
		{
			get{ return ImageFromName(IcLaunchTurquoiseImageName);}
		}

		public static ImageSource IcNewImage
		{
			get{ return ImageFromName(IcNewImageName); }
		}

		public static ImageSource IcSettingsImage
		{
			get { return ImageFromName("ic_settings.png"); }
		}

		public static ImageSource IcSettingsWhiteImage
		{
			get { return ImageFromName(IcSettingsWhiteImageName); }
		}

		public static ImageSource IcTuneWhiteImage
		{
			get { return ImageFromName(IcTuneWhiteImageName); }
		}

		/// <summary>
		/// From here the property names drop the Image suffix used above, but they still return an
		/// ImageSource built the same way.
		/// </summary>
		public static ImageSource IcActionCopy
		{
			get { return ImageFromName(IcActionCopyImageName); }
		}

		public static ImageSource IcActionPlace
		{
			get { return ImageFromName(IcActionPlaceImageName); }
		}

		public static ImageSource IcCheck
		{
			get { return ImageFromName(IcCheckImageName); }
		}

		public static ImageSource IcCheckSmall
		{
			get { return ImageFromName(IcCheckSmallImageName); }
		}

		public static ImageSource IcLayersWhite
		{
			get { return ImageFromName(IcLayersWhiteImageName); }
		}

		public static ImageSource IcLayers
		{
			get { return ImageFromName(IcLayersImageName); }
		}

		public static ImageSource IcLocationDisabled
		{
			get { return ImageFromName(IcLocationDisabledImageName); }
		}

		public static ImageSource IcLocationDisabledOn
		{
			get { return ImageFromName(IcLocationDisabledOnImageName); }
		}

		public static ImageSource IcLocationSearching
		{
			get { return ImageFromName(IcLocationSearchingImageName); }
		}

		public static ImageSource IcLocationSearchingOn
		{
			get { return ImageFromName(IcLocationSearchingOnImageName); }
		}

		public static ImageSource IcMyLocation
		{
			get { return ImageFromName(IcMyLocationImageName); }
		}

		public static ImageSource IcMyLocationOn
		{
			get { return ImageFromName(IcMyLocationOnImageName); }
		}

		public static ImageSource IcActionWebSite
		{
			get { return ImageFromName(IcActionWebSiteImageName); }
		}

		public static ImageSource IcMenuMapEntry
		{
			get { return ImageFromName(IcMenuMapEntryImageName); }
		}

		public static ImageSource IcMapXLargeImage
		{
			get { return ImageFromName(IcMapXLargeImageName); }
		}

		/// <summary>
		/// Every property funnels through here, so a change of loading strategy, such as adding a
		/// cache or switching to embedded resources, needs only this method. FromFile only records
		/// the name; the platform looks the file up when a view renders the source, so a wrong name
		/// is not reported at this point.
		/// </summary>
		private static ImageSource ImageFromName(string imageName)
		{
			return ImageSource.FromFile(imageName);
		}
	}
}
