/*
 * Lets the user narrow a room search on one campus, either to the whole campus or to single
 * buildings in it, and saves that choice when Search is tapped. The switches are built on first
 * appearance from the config's buildings for the campus. Their Toggled handlers edit the shared
 * filter view model's campus and building lists directly. Turning the campus switch on clears its
 * building switches and the reverse, and any selection drops entries from other campuses. Search
 * saves the filter through the room booking controller and then dismisses the modal page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.StudentBooking;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using System.Linq;

namespace PriroBex.Core.Presentation
{
	public partial class RoomBookingCampusFilterPage : SafeContentPage
	{		
		private RoomBookingFilterViewModel _viewModel;

		private readonly RoomBookingConfig _config;
		private readonly RoomBookingCampus _campus;
		/// <summary>
		/// Set on the first Search tap and cleared once saving and closing finish or fail, so
		/// repeated taps do not start overlapping saves.
		/// </summary>
		private bool _closing;
		private bool _wherePanelInitialized;

		public RoomBookingCampusFilterPage(RoomBookingConfig config, RoomBookingCampus campus, RoomBookingFilterViewModel viewModel)
		{
			InitializeComponent();

			_config = config;
			_campus = campus;

			_viewModel = viewModel;

			var btn = UiUtil.CreateLargeButton(PriroBexResources.Action_Search);
			_SaveButtonLayout.Children.Add(btn);
			btn.Clicked += (s, e) =>
			{
				if (_closing) return;
				_closing = true;
				TryClose();
			};
		}

		protected void TryClose()
		{
			TryCloseAsync().Forget();
		}

		/// <summary>
		/// The finally block resets _closing even when saving throws, so Search works again. The
		/// exception still leaves this method, and the page stays open because CloseAsync is
		/// skipped.
		/// </summary>
		protected async Task TryCloseAsync()
		{
			try
			{
				await RoomBookingController.Instance.SaveFilterAsync(_viewModel);
				await CloseAsync();
			}
			finally
			{
				_closing = false;
			}
		}

		protected async Task CloseAsync()
		{
			// Pops only when a modal page is on the stack; otherwise it only logs and leaves
			// navigation as it is.
			if (Navigation.ModalStack.Count > 0)
			{
				await Navigation.PopModalAsync();
			}
			else
			{
				ServiceFactory.Instance.LogService.DLog("RoomBookingCampusFilterPage: No modal view could be dismissed", LogTag.GENERAL);				
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// OnAppearing can run each time the page shows again, and without this flag the rows
			// would be added a second time.
			if (_wherePanelInitialized) return;
			_wherePanelInitialized = true;
			InitializeWherePanel();
		}

		private void InitializeWherePanel()
		{
			var campusEntireLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Text = _campus.Name + " " + RoomBookingResources.Label_EntireCampus
			};
			// Initial switch states come from the filter. The Toggled handlers are attached only
			// after IsToggled is set, so building the panel does not change the filter.
			var isCampusFilterEnabled = _viewModel.FilteredCampuses.Contains(_campus.Name);
			var campusSwitch = new CampusSwitch
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				CampusName = _campus.Name,
				IsToggled = isCampusFilterEnabled
			};

			_BuildingsLayout.Children.Add(MakeLineLayoutFor(campusEntireLabel, campusSwitch));
			
			foreach (var building in _config.Buildings.Where(b => b.CampusName == _campus.Name).ToList())
			{
				var isBuildingFilterEnabled = _viewModel.FilteredBuildings.Contains(building.Name);

				var buildingLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Text = building.Name
				};

				var buildingSwitch = new BuildingSwitch
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					BuildingName = building.Name,
					IsToggled = isBuildingFilterEnabled					
				};
				// The two-way link lets each side switch the other off in the handlers below.
				campusSwitch.Children.Add(buildingSwitch);
				buildingSwitch.ParentSwitch = campusSwitch;

				var line = MakeLineLayoutFor(buildingLabel, buildingSwitch);
				_BuildingsLayout.Children.Add(line);

				buildingSwitch.Toggled += BuildingSwitch_Toggled;
			}
			campusSwitch.Toggled += CampusSwitch_Toggled;
		}

        private void CampusSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            var campusSwitch = sender as CampusSwitch;
            if (campusSwitch != null)
            {
                foreach (var child in campusSwitch.Children)
                {                    
                    // Turning the campus on switches off every toggled building. Each of those
                    // changes fires BuildingSwitch_Toggled with false, which removes that building
                    // from the filter.
                    if (e.Value && child.IsToggled)
                    {
                        child.IsToggled = false;
                    }
                }

                if (e.Value)
				{                             
					// The Contains check keeps the name from being listed twice.
					if (!_viewModel.FilteredCampuses.Contains(campusSwitch.CampusName))			    
                        _viewModel.FilteredCampuses.Add(campusSwitch.CampusName);

				    ClearOtherCampuses(_viewModel, campusSwitch.CampusName, _config);
				}
				else
				{                    
				    _viewModel.FilteredCampuses.Remove(campusSwitch.CampusName);
				}
			}
		}

		private void BuildingSwitch_Toggled(object sender, ToggledEventArgs e)
		{
			var buildingSwitch = sender as BuildingSwitch;
			if (buildingSwitch != null)
			{
				if (e.Value)
				{
				    if (!_viewModel.FilteredBuildings.Contains(buildingSwitch.BuildingName))                
                        _viewModel.FilteredBuildings.Add(buildingSwitch.BuildingName);
                    
				    // Choosing a building turns the whole-campus switch off. That fires
				    // CampusSwitch_Toggled with false, which removes the campus, so a campus and
				    // its buildings are not filtered together.
				    if (buildingSwitch.ParentSwitch.IsToggled)
					{
						buildingSwitch.ParentSwitch.IsToggled = false;
					}
				    
                    ClearOtherCampuses(_viewModel, buildingSwitch.ParentSwitch.CampusName, _config);
				}
                else
				{                    
				    _viewModel.FilteredBuildings.Remove(buildingSwitch.BuildingName);
				}
			}
		}

		private void ClearOtherCampuses(RoomBookingFilterViewModel filter, string selectedCampusName, RoomBookingConfig config)
		{
			// Keeps only the given campus and the buildings the config places in it. A filtered
			// building missing from the config yields null below and is removed too. Example:
			// campuses [A, B] and buildings [A1, B1], with A selected, become [A] and [A1].
			filter.FilteredCampuses.RemoveAll(c => c != selectedCampusName);
			filter.FilteredBuildings.RemoveAll(b => config.Buildings.FirstOrDefault(a => a.Name == b)?.CampusName != selectedCampusName);
		}

		private Layout<View> MakeLineLayoutFor(Label label, Switch toggle)
		{
			// iOS gets a Grid with a star column for the label and an auto column for the switch,
			// which pushes the switch to the right edge. Other platforms use a horizontal
			// StackLayout with no spacing, where the switch's EndAndExpand option does the same.
			if (Device.RuntimePlatform == Device.iOS)
			{
				var layout = new Grid
				{
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(4, 6, 8, 6),
					BackgroundColor = Color.White						
				};
				layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				layout.Children.Add(label);
				layout.Children.Add(toggle, 1, 0);

				return layout;
			}
			else
			{
				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(4, 8, 8, 8),
					BackgroundColor = Color.White,
					Spacing = 0																
				};

				layout.Children.Add(label);
				layout.Children.Add(toggle);

				return layout;
			}
		}
	}

	internal class CampusSwitch : Switch
	{
		public string CampusName { get; set; }
		
		public List<BuildingSwitch> Children { get; private set; } = new List<BuildingSwitch>();
	}

	internal class BuildingSwitch : Switch
	{
		public string BuildingName { get; set; }
		
		public CampusSwitch ParentSwitch { get; set; }
	}
}
