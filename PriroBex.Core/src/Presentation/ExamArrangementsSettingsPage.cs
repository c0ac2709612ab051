/*
 * Shows the signed-in user's exam arrangements, grouped by semester, on a scrollable page with a
 * refresh footer. LoadView builds the layout once and starts LoadSpecialNeedsAsync, which fetches
 * the semesters from the TAL service. Its result goes into _MainStackLayout, which is the only
 * area that changes: it is cleared and refilled with a loading view, one block per semester, the
 * no-arrangements notice, or an error message. The footer sits outside that area and stays visible
 * in every state. Its update button reruns the load with forceUpdate set to true.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class ExamArrangementsSettingsPage : DetailPageBase
	{
		StackLayout _MainStackLayout;
		StackLayout _NoSpecialNeedsStackLayout;

		public ExamArrangementsSettingsPage() : base(true)
		{
		}

		protected override void LoadView()
		{
			this.Title = PriroBexResources.Label_ExaminationAidsTitle;

			// Built once and kept in a field, so the same instance can be added back whenever a
			// load returns no semesters. It starts out as the only child of _MainStackLayout.
			_NoSpecialNeedsStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Vertical,
				BackgroundColor = EvdevanColors.GrayBackgroundColor,
				Padding = new Thickness(20, 0, 8, 0),
				HeightRequest = UserPrefScaleHelper.GetScaledSize(64),
				Children =
				{
					new Label
					{
						Text = PriroBexResources.SpecialNeed_NoSpecialNeedMessage,
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						VerticalOptions = LayoutOptions.CenterAndExpand
					},
				},
			};

			var footerLayout = this.CreateSpecialNeedFooter();

			// Container that the loading, error and result methods clear and refill. The footer is
			// a sibling inside the scroll view, so swapping this container's children never
			// removes the footer.
			_MainStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Children =
				{
					_NoSpecialNeedsStackLayout
				},
			};
			this.Content = new ScrollView
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Content = new StackLayout
				{
					VerticalOptions = LayoutOptions.StartAndExpand,
					HorizontalOptions = LayoutOptions.Fill,
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(0, 16),
					Children =
					{
						_MainStackLayout,
						footerLayout,
					}
				},
			};

			// The first load is started without being awaited and without forceUpdate. The page
			// therefore appears at once and the loading view replaces the initial notice.
			LoadSpecialNeedsAsync().Forget();
		}

		void ShowLoadingView()
		{
			// Clearing removes whatever an earlier state added, including the shared
			// no-arrangements layout.
			_MainStackLayout.Children.Clear();
			var loadingStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(32, 16),
				Children =
				{
					new ActivityIndicator
					{
						IsRunning = true,
					},
					new Label
					{
						HorizontalTextAlignment = TextAlignment.Center,
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						Text = PriroBexResources.TALSearch_LoadingPleaseWait,
					},
				},
			};
			_MainStackLayout.Children.Add(loadingStackLayout);
		}

		void ShowErrorView(string errorMessage)
		{
			_MainStackLayout.Children.Clear();
			var errorStackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(32, 16),
				Children =
				{
					new Label
					{
						HorizontalTextAlignment = TextAlignment.Center,
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						Text = errorMessage,
						TextColor = EvdevanColors.ErrorMessageColor,
					},
				},
			};
			_MainStackLayout.Children.Add(errorStackLayout);
		}

		/// <summary>
		/// Every exception is caught here and turned into the error view, so callers never see a
		/// failure. The update button relies on this to be re-enabled afterwards.
		/// </summary>
		async Task LoadSpecialNeedsAsync(bool forceUpdate = false)
		{
			this.ShowLoadingView();

			try
			{
				TALSpecialNeedSemesters specialNeeds = await ServiceFactory.Instance.TALService.GetMySpecialNeedSemestersAsync(forceUpdate);
				// The loading view stays on screen until the service call finishes, and is removed
				// only after that.
				_MainStackLayout.Children.Clear();
				if (specialNeeds.SpecialNeedSemesters.Count() > 0)
				{
					foreach (var term in specialNeeds.SpecialNeedSemesters)
					{
						var semesterLayout = CreateSpecialNeedTerminLayout(term);
						_MainStackLayout.Children.Add(semesterLayout);
					}
				}
				else
				{
					// Re-adds the kept layout, which the earlier Clear removed from the container.
					_MainStackLayout.Children.Add(_NoSpecialNeedsStackLayout);
				}
			}
			catch (Http.HttpClientException exc)
			{
				string errorMessage = PriroBexResources.Error_Unknown;
				// The out argument replaces the default message with whatever text this helper
				// produces for the HTTP failure.
				HttpUtil.HandleAppProxyHttpClientException(exc, out errorMessage);
				HttpUtil.HandleExceptionAfterHttpRequest(exc, Severity.Warning);
				ShowErrorView(errorMessage);
			}
			catch (Exception exc)
			{
				// Failures that are not HTTP errors always show the generic unknown-error text.
				// They are also reported under this operation name.
				string errorMessage = PriroBexResources.Error_Unknown;
				ServiceFactory.Instance.ReportService.ReportRequestAsync("ExamArrangementsSettingsPage.GetMySpecialNeedSemesters", 0, 0, exc).Forget();
				HttpUtil.HandleExceptionAfterHttpRequest(exc, Severity.Warning);
				ShowErrorView(errorMessage);
			}
		}

		StackLayout CreateSpecialNeedFooter()
		{
			var updateButton = new Button { Text = PriroBexResources.Action_Update, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))};
			updateButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
			updateButton.VerticalOptions = LayoutOptions.CenterAndExpand;
			updateButton.Clicked += async (sender, e) =>
			{
				// Disabling the button stops a second reload from starting while one is in
				// progress.
				updateButton.IsEnabled = false;
				await this.LoadSpecialNeedsAsync(forceUpdate: true);
				updateButton.IsEnabled = true;
			};
			// On Android the button gets its own colours and font, and its size drops from Large
			// to Medium.
			if (Device.OS == TargetPlatform.Android)
			{
				updateButton.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
				updateButton.TextColor = EvdevanColors.AndroidButtonTextColor;
				updateButton.FontFamily = "Roboto";
				updateButton.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
				updateButton.Padding = new Thickness(8, 0);
			}
			var footerLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Vertical,
				Children =
				{
					new StackLayout
					{
						VerticalOptions = LayoutOptions.StartAndExpand,
						HorizontalOptions = LayoutOptions.Fill,
						Orientation = StackOrientation.Vertical,
						Padding = new Thickness(20,0,8,0),
						Children =
						{
							new Label { Text = PriroBexResources.SpecialNeed_DataUpdateDisclaimer, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) }
						}
					},
					new StackLayout
					{
						VerticalOptions = LayoutOptions.StartAndExpand,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						Orientation = StackOrientation.Vertical,
						Children =
						{
							updateButton
						},
					},
				}
			};

			return footerLayout;
		}

		StackLayout CreateSpecialNeedTerminLayout(TALSpecialNeedSemester semester)
		{
			var specialNeedLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Vertical,
				Spacing = 2,
				Padding = new Thickness(20, 0, 8, 0),
			};
			// Lists one small label per arrangement, in the order the semester provides them.
			foreach (TALSpecialNeed specialNeed in semester.SpecialNeeds)
			{
				var specialNeedLabel = new Label
				{
					Text = specialNeed.LocalizedText + (specialNeed.HasExtraText ? " " + specialNeed.ExtraText : ""),
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				};
				specialNeedLayout.Children.Add(specialNeedLabel);
			}
			var semesterLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = EvdevanColors.GrayBackgroundColor,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 8, 8, 8),
				Children =
				{
					new Label
					{
						// The semester's Label is inserted into the localized heading format.
						Text = string.Format(PriroBexResources.SpecialNeed_YouAreEntitledToTheseSpecialNeedsFormat, semester.Label),
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					},
					specialNeedLayout,
				},
			};

			return semesterLayout;
		}
	}
}
