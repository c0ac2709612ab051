/*
 * Builds an exam search form with five filter rows: course code, city, date, department and
 * faculty. Each row has a label and an on/off switch, and its input is shown only while the switch
 * is on. The `SearchTerm*` properties turn each row into a code, or null when the filter is off,
 * empty or set to "All". `PerformSearch` reads them at tap time and opens a
 * `TALSearchEventListPage`. The three pickers are filled from `ConfigService` with an "All" entry
 * first and preselect the saved preference. Each change is written back to the preferences. Every
 * control field is assigned inside `LoadView`, which must run before any property or handler reads
 * it.
 */
using System.Collections.Generic;
using System.Globalization;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class TALSearchPage : DetailPageBase
    {
        private StackLayout mainStackLayout;

        /// <summary>
        /// Null when the switch is off or the entry is empty; otherwise the entry text is passed on
        /// as typed, without trimming.
        /// </summary>
        private string SearchTermCourseCode
        {
            get
            {
                string value = null;

                if (courseCodeSwitch.IsToggled && !string.IsNullOrEmpty(courseCodeEntry.Text))
                {
                    value = courseCodeEntry.Text;
                }

                return value;
            }
        }

        private string SearchTermCityCode
        {
            get
            {
                string value = null;

                // Index 0 is the inserted "All" city, whose null `Kod` gives the same null result
                // as a switched-off filter.
                if (citySwitch.IsToggled)
                {
                    var index = cityPicker.SelectedIndex;
                    if (index < cities.Count)
                    {
                        var city = cities[index];
                        if (city.Kod != null)
                        {
                            value = city.Kod;
                        }
                    }
                }

                return value;
            }
        }

        private string SearchTermDate
        {
            get
            {
                string value = null;

                if (dateSwitch.IsToggled)
                {
                    // Invariant culture gives an eight-digit year, month, day string with
                    // Gregorian digits, whatever the device culture is.
                    value = datePicker.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                }

                return value;
            }
        }

        private string SearchTermDepartmentCode
        {
            get
            {
                string value = null;

                // Same rules as the city filter: the switch must be on, and the "All" entry at
                // index 0 yields null.
                if (dptSwitch.IsToggled)
                {
                    var index = dptPicker.SelectedIndex;
                    if (index < departments.Count)
                    {
                        var dpt = departments[index];
                        if (dpt.Kod != null)
                        {
                            value = dpt.Kod;
                        }
                    }
                }

                return value;
            }
        }

        private string SearchTermFacultyCode
        {
            get
            {
                string value = null;

                // Same rules as the city filter: the switch must be on, and the "All" entry at
                // index 0 yields null.
                if (facultySwitch.IsToggled)
                {
                    var index = facultyPicker.SelectedIndex;
                    if (index < faculties.Count)
                    {
                        var fac = faculties[index];
                        if (fac.Kod != null)
                        {
                            value = fac.Kod;
                        }
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Builds nothing here; all controls are created in `LoadView`.
        /// </summary>
        public TALSearchPage()
            : base(true)
        {

        }

        protected override void LoadView()
        {
            Title = PriroBexResources.Label_SearchExams;
            Icon = "ic_assignments.png";

            // The builders fill the switch, entry and picker fields as side effects, so they run
            // before the layout that holds their results.
            var courseCodeLayout = CreateCourseCodeLayout();
            var cityLayout = CreateCityLayout();
            var dateLayout = CreateDateLayout();
            var dptLayout = CreateDepartmentLayout();
            var facultyLayout = CreateFacultyLayout();
            var searchButtonLayout = CreateSearchButtonLayout();

            // `EndAndExpand` keeps the form at the bottom of the screen; the iOS entry focus
            // handler switches it to `StartAndExpand` while typing.
            var mainLayout = new ScrollView
            {
                // The ScrollView is needed for on-screen keyboard support
                Content = mainStackLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(20, 0, 0, 8),
                    Children =
                    {
                        courseCodeLayout,
                        new BoxView
                        {
                            Color = Color.Gray,
                            HeightRequest = 1,
                            Opacity = 0.333
                        },
                        cityLayout,
                        new BoxView
                        {
                            Color = Color.Gray,
                            HeightRequest = 1,
                            Opacity = 0.333
                        },
                        dateLayout,
                        new BoxView
                        {
                            Color = Color.Gray,
                            HeightRequest = 1,
                            Opacity = 0.333
                        },
                        dptLayout,
                        new BoxView
                        {
                            Color = Color.Gray,
                            HeightRequest = 1,
                            Opacity = 0.333
                        },
                        facultyLayout,
                        new BoxView
                        {
                            Color = Color.Gray,
                            HeightRequest = 1,
                            Opacity = 0.333
                        },
                        searchButtonLayout
                    }
                }
            };

            Content = mainLayout;
        }

        /// <summary>
        /// `async void` so the button's `Clicked` handler can call it directly; the handler cannot
        /// await it or catch its errors.
        /// </summary>
        private async void PerformSearch()
        {
            // Values are read at tap time, so the switch positions at that moment decide which
            // filters apply.
            var courseCode = SearchTermCourseCode;
            var cityCode = SearchTermCityCode;
            var date = SearchTermDate;
            var dptCode = SearchTermDepartmentCode;
            var facCode = SearchTermFacultyCode;

            // A new list page per search; it keeps these codes for its first load and every later
            // page.
            var pageToDisplay = new TALSearchEventListPage(courseCode, cityCode, date, dptCode, facCode);
            await Navigation.PushAsync(pageToDisplay);
        }

        private Switch courseCodeSwitch;
        private FormEntry courseCodeEntry;

        private StackLayout CreateCourseCodeLayout()
        {
            courseCodeEntry = new FormEntry
            {
                WidthRequest = 160,
                Placeholder = PriroBexResources.TAL_CourseCodeExample
            };

            // On iOS only, the form moves to the top and the entry is scrolled into view.
            // `ScrollToAsync` is not awaited.
            courseCodeEntry.Focused += (sender, e) =>
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    mainStackLayout.VerticalOptions = LayoutOptions.StartAndExpand;
                    ((ScrollView)Content).ScrollToAsync(courseCodeEntry, ScrollToPosition.MakeVisible, true);
                }
            };

            // Restores the bottom alignment that `LoadView` sets.
            courseCodeEntry.Unfocused += (sender, e) =>
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    mainStackLayout.VerticalOptions = LayoutOptions.EndAndExpand;
                }
            };

            // Switch starts on; the entry keeps its fixed width instead of filling the row.
            return CreateLineLayout(PriroBexResources.TAL_CourseCode, courseCodeEntry, out courseCodeSwitch, true, false);
        }

        private Switch citySwitch;
        private Picker cityPicker;

        private IList<TALCity> cities;

        private StackLayout CreateCityLayout()
        {
            // The saved city code is read first so the matching entry can be preselected while the
            // list is built.
            var userSelectedCityCode = ServiceFactory.Instance.UserPreferencesService.GetTALSearchLocality();

            cityPicker = new FormPicker
            {
                Title = PriroBexResources.TAL_City,
                WidthRequest = 160,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var receivedcities = ServiceFactory.Instance.ConfigService.GetCities();
            // The null-code "All" entry at index 0 shifts every city by one, so picker indexes and
            // `cities` indexes stay aligned only because both are filled from this same list.
            receivedcities.Insert(0, new TALCity { Kod = null, NameEn = "All", NameSv = "Alla" });

            // `cities` and the picker items are filled in the same loop, in the same order, so
            // index n in one is index n in the other.
            cities = new List<TALCity>();
            cityPicker.Items.Clear();

            // Defaults to 0 ("All") when nothing is saved or no code matches. If several entries
            // match, the last one wins.
            int selectedIndex = 0;
            int i = 0;
            foreach (var city in receivedcities)
            {
                cities.Add(city);

                // A null saved code is skipped, and the "All" entry's null `Kod` never equals a
                // non-null saved code.
                if (userSelectedCityCode != null && userSelectedCityCode.Equals(city.Kod))
                {
                    selectedIndex = i;
                }

                cityPicker.Items.Add(city.LocalizedName);
                i++;
            }

            // Set before the handler is attached, so the preselection does not write the
            // preference back.
            cityPicker.SelectedIndex = selectedIndex;
            cityPicker.SelectedIndexChanged += async (sender, e) =>
                {
                    var index = cityPicker.SelectedIndex;
                    // Choosing "All" stores null, which makes the next visit preselect index 0
                    // again.
                    string selectedCityCode = null;
                    if (index < cities.Count)
                    {
                        selectedCityCode = cities[index].Kod;
                    }

                    await ServiceFactory.Instance.UserPreferencesService.SetTALSearchLocality(selectedCityCode).CommitAsync();
                };

            // Switch starts on; the picker keeps its fixed width.
            return CreateLineLayout(PriroBexResources.TAL_City, cityPicker, out citySwitch, true, false);
        }

        private Switch dateSwitch;
        private FormDatePicker datePicker;

        private StackLayout CreateDateLayout()
        {
            // The initial date comes from `SettingsService.CurrentDate`, not from the device
            // clock.
            datePicker = new FormDatePicker
            {
                Date = ServiceFactory.Instance.SettingsService.CurrentDate
            };

            // Switch starts off, so no date filter applies until the user turns it on.
            return CreateLineLayout(PriroBexResources.TAL_DateField, datePicker, out dateSwitch, false);
        }

        private Switch dptSwitch;
        private Picker dptPicker;

        private IList<TALDepartment> departments;

        private StackLayout CreateDepartmentLayout()
        {
            // Department list, preselection and saving follow the same rules as the city picker.
            var userSelectedDepartmentCode = ServiceFactory.Instance.UserPreferencesService.GetTALSearchDepartment();

            dptPicker = new FormPicker
            {
                Title = PriroBexResources.TAL_Department,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var receivedDepartments = ServiceFactory.Instance.ConfigService.GetDepartments();
            // "All" at index 0 with a null code, as for cities.
            receivedDepartments.Insert(0, new TALDepartment { Kod = null, NameEn = "All", NameSv = "Alla" });

            departments = new List<TALDepartment>();
            dptPicker.Items.Clear();

            int selectedIndex = 0;

            int i = 0;
            foreach (var department in receivedDepartments)
            {
                departments.Add(department);

                if (userSelectedDepartmentCode != null && userSelectedDepartmentCode.Equals(department.Kod))
                {
                    selectedIndex = i;
                }

                dptPicker.Items.Add(department.LocalizedName);
                i++;
            }

            // Set before the handler is attached, so the preselection is not saved back.
            dptPicker.SelectedIndex = selectedIndex;
            dptPicker.SelectedIndexChanged += async (sender, e) =>
                {
                    var index = dptPicker.SelectedIndex;
                    string selectedDepartmentCode = null;
                    if (index < departments.Count)
                    {
                        selectedDepartmentCode = departments[index].Kod;
                    }

                    await ServiceFactory.Instance.UserPreferencesService.SetTALSearchDepartment(selectedDepartmentCode).CommitAsync();
                };

            // Switch starts off; the picker stretches across the row.
            return CreateLineLayout(PriroBexResources.TAL_Department, dptPicker, out dptSwitch, false, true);
        }

        private Switch facultySwitch;
        private Picker facultyPicker;

        private IList<TALFaculty> faculties;

        private StackLayout CreateFacultyLayout()
        {
            // Faculty list, preselection and saving follow the same rules as the city picker.
            var userSelectedFacultyCode = ServiceFactory.Instance.UserPreferencesService.GetTALSearchFaculty();

            facultyPicker = new FormPicker
            {
                Title = PriroBexResources.TAL_Faculty,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var receivedFaculty = ServiceFactory.Instance.ConfigService.GetFaculties();
            // "All" at index 0 with a null code, as for cities.
            receivedFaculty.Insert(0, new TALFaculty { Kod = null, NameEn = "All", NameSv = "Alla" });

            faculties = new List<TALFaculty>();
            facultyPicker.Items.Clear();

            int selectedIndex = 0;

            int i = 0;
            foreach (var faculty in receivedFaculty)
            {
                faculties.Add(faculty);

                if (userSelectedFacultyCode != null && userSelectedFacultyCode.Equals(faculty.Kod))
                {
                    selectedIndex = i;
                }

                facultyPicker.Items.Add(faculty.LocalizedName);
                i++;
            }

            // Set before the handler is attached, so the preselection is not saved back.
            facultyPicker.SelectedIndex = selectedIndex;
            facultyPicker.SelectedIndexChanged += async (sender, e) =>
                {
                    var index = facultyPicker.SelectedIndex;
                    string selectedFacultyCode = null;
                    if (index < faculties.Count)
                    {
                        selectedFacultyCode = faculties[index].Kod;
                    }

                    await ServiceFactory.Instance.UserPreferencesService.SetTALSearchFaculty(selectedFacultyCode).CommitAsync();
                };

            // Switch starts off; the picker stretches across the row.
            return CreateLineLayout(PriroBexResources.TAL_Faculty, facultyPicker, out facultySwitch, false, true);
        }

        private StackLayout CreateSearchButtonLayout()
        {
            var button = new Button
            {
                Text = PriroBexResources.Action_Search,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            button.Clicked += (sender, e) =>
                {
                    PerformSearch();
                };

            // Android styling replaces the Large font size set above with Medium.
            if (Device.OS == TargetPlatform.Android)
            {
                button.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                button.TextColor = EvdevanColors.AndroidButtonTextColor;
                button.FontFamily = "Roboto";
                button.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            }

            return new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 8, 20, 8),
                Children =
                {
                    button
                }
            };
        }

        /// <summary>
        /// Returns a two-row block: the label with the switch, then the input. `onOffSwitchValue`
        /// sets both the initial toggle and the input's visibility so they start in sync. The
        /// switch goes back through `out` so the `SearchTerm*` properties can test it. A hidden
        /// input keeps its value, but the properties ignore it while the switch is off.
        /// </summary>
        private static StackLayout CreateLineLayout(string lineLabel, View inputView, out Switch onOffSwitch, bool onOffSwitchValue, bool inputViewFill = false)
        {
            var label = new Label
            {
                Text = lineLabel,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };

            // With `inputViewFill` false, the input keeps its own width at the end of the row;
            // with true, it stretches across the row.
            StackLayout inputViewLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = inputViewFill ? LayoutOptions.FillAndExpand : LayoutOptions.End,
                Children =
                {
                    inputView
                }
            };

            if (Device.OS == TargetPlatform.iOS)
            {
                // Fixed height on iOS only; other platforms use the control's own height.
                inputView.HeightRequest = 40;
            }
            inputViewLayout.IsVisible = onOffSwitchValue;

            onOffSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            onOffSwitch.IsToggled = onOffSwitchValue;
            // Only visibility changes here; the input's value is kept, so turning the switch back
            // on shows the earlier choice.
            onOffSwitch.Toggled += (sender, eventArgs) =>
            {
                inputViewLayout.IsVisible = eventArgs.Value;
            };

            // The first Thickness (iOS) has no bottom padding; the second and third get 8.
            return new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = Device.OnPlatform(new Thickness(0, 8, 20, 0), new Thickness(0, 8, 20, 8), new Thickness(0, 8, 20, 8)),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            label,
                            onOffSwitch
                        }
                    },
                    inputViewLayout
                }
            };
        }
    }
}
