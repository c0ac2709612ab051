/*
 * Builds the detail page's views from _TalEvent. The result is a scrolling stack of info lines
 * above two rows of action buttons. Each info line is a helper that appends zero or one view to a
 * list, which BuildGUI then puts into the scroll content. The action buttons live in fields and
 * are created on first use. Later calls to CreateOrReloadActionButtons only change their text,
 * enabled state and visibility, so a booking result can refresh them without rebuilding the page.
 * Helper methods build the button-and-sublabel stacks, the switch row and the room entries.
 * Non-premises rooms open a map page when tapped.
 */
using System;
using Xamarin.Forms;
using System.Diagnostics;
using PriroBex.Core.Util;
using System.Collections.Generic;
using System.Linq;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using Acr.UserDialogs;
using Plugin.Geolocator;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Http;
using AlbeNor.Model.API;

using ToggledEventArgs = Xamarin.Forms.ToggledEventArgs;
using Switch = Xamarin.Forms.Switch;

namespace PriroBex.Core.Presentation
{
	#region GUI
	public partial class TALEventInfoPage
	{
		/// <summary>
		/// Must run with _TalEvent set. DelayedLoadViewAsync calls it only after checking that.
		/// </summary>
		private void BuildGUI()
		{
			Title = PriroBexResources.Label_Details;

			var mainContainerList = new List<View>();

			AddCancelledLine(mainContainerList);
			AddLastExamWarningLine(mainContainerList);
			AddExamNameLine(mainContainerList);
			AddExamDateLine(mainContainerList);
			// Has to come before CreateOrReloadActionButtons, because the reminder button is
			// attached to the layout this line creates, and only when the reminder layout is first
			// built.
			AddRegistrationDateLine(mainContainerList);
			AddStudentInfoLine(mainContainerList);
			AddLocationLine(mainContainerList);

			// The two button rows survive rebuilds. They are created only when null and then
			// placed in a new container each time.
			if (_ActionButtonsLayout == null)
			{
				_ActionButtonsLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Padding = new Thickness(20, 8)
				};
			}
			if (_ActionButtonsLayout2 == null)
			{
				_ActionButtonsLayout2 = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Padding = new Thickness(20, 4)
				};
			}

			CreateOrReloadActionButtons(_ActionButtonsLayout, _ActionButtonsLayout2);

			// Row two (computer booking) sits above row one (special needs, register, unregister).
			var actionButtons = new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Spacing = 0,
				Children = {
					_ActionButtonsLayout2,
					_ActionButtonsLayout
				}
			};

			Content = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Children = {
					new StackLayout
					{
						VerticalOptions = LayoutOptions.FillAndExpand,
						HorizontalOptions = LayoutOptions.Fill,
						Children = {
							new ScrollView {
								Content = new StackLayout
								{
									VerticalOptions = LayoutOptions.StartAndExpand,
									HorizontalOptions = LayoutOptions.Fill,
									Padding = new Thickness(14, 16, 14, 4),
								}
							}
						}
					},
					actionButtons
				}
			};

			// Walks the tree built just above: Content, its first stack, that stack's ScrollView,
			// then the inner stack. The casts depend on that exact nesting.
			var contentStack = (Content as StackLayout).Children[0] as StackLayout;
			contentStack = (contentStack.Children[0] as ScrollView).Content as StackLayout;
			foreach (var view in mainContainerList)
			{
				contentStack.Children.Add(view);
			}

			BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
		}

		private void AddCancelledLine(List<View> views)
		{
			// Is this event cancelled (inactive by TAL) ?
			if (_TalEvent.IsCancelled)
			{
				var cancelledLabel = new Label
				{
					Text = PriroBexResources.Label_TalEventCancelledLong,
					HorizontalOptions = LayoutOptions.Start,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = EvdevanColors.ErrorMessageColor
				};

				var stackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						cancelledLabel
					}
				};
				views.Add(stackLayout);
			}
		}


		/// <summary>
		/// The last-event warning takes precedence. The second-to-last warning shows only when the
		/// event is not the last, and uses the warning color instead of the error color.
		/// </summary>
		private void AddLastExamWarningLine(List<View> views)
		{
			if (_TalEvent.IsLastEventForTest)
			{
				var lastExamLabel = new Label
				{
					Text = PriroBexResources.Label_TalEventLastExam,
					HorizontalOptions = LayoutOptions.Start,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = EvdevanColors.ErrorMessageColor
				};

				var stackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						lastExamLabel
					}
				};
				views.Add(stackLayout);
			}
			else if (_TalEvent.IsSecondToLastEventForTest)
			{
				var lastExamLabel = new Label
				{
					Text = PriroBexResources.Label_TalEventSecondToLastExam,
					HorizontalOptions = LayoutOptions.Start,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = EvdevanColors.WarningMessageColor
				};

				var stackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						lastExamLabel
					}
				};
				views.Add(stackLayout);
			}
		}


		private void AddExamNameLine(List<View> views)
		{
			var examNameText = _TalEvent.LocalizedCourseLabel;

			var courseLabel = new EvenInfoLabel
			{
				Text = examNameText,
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};

			var testCodeText = _TalEvent.TestCode + ": " + _TalEvent.LocalizedTestName;
			// TestPoints is nullable. The points text is added only when it is present and above
			// zero, formatted with the current culture. For example, 7.5 gives "CODE: Name (7.5
			// hp)".
			if (_TalEvent.TestPoints != null && _TalEvent.TestPoints > 0M)
			{
				testCodeText += " (" + _TalEvent.TestPoints.ToString() + " hp)";
			}

			var testCodeLabel = new EvenInfoLabel
			{
				Text = testCodeText
			};

			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children = {
					courseLabel,
					testCodeLabel
				}
			};
			views.Add(stackLayout);
		}


		private void AddExamDateLine(List<View> views)
		{
			// TimeFrom and TimeTo are treated as whole hours. For example, 8 and 13 give ",
			// 8:00-13:00" after the date.
			var examDateText = _TalEvent.FormatedDateString + ", " + _TalEvent.TimeFrom + ":00-" + _TalEvent.TimeTo + ":00";

			// Create label from result
			var examDateLabel = new EvenInfoLabel
			{
				Text = examDateText
			};
			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = {
					examDateLabel
				}
			};
			views.Add(stackLayout);
		}


		private void AddRegistrationDateLine(List<View> views)
		{
			// Cancelled events get no registration line. In that case the registration label and
			// its button layout are not replaced on this build.
			if (_TalEvent.IsCancelled)
			{
				return;
			}

			// A missing start or end date shows as "?" inside the formatted text.
			var regStartDateText = !string.IsNullOrEmpty(_TalEvent.FormatedRegistrationStartDate) ? _TalEvent.FormatedRegistrationStartDate : "?";
			var regEndDateText = !string.IsNullOrEmpty(_TalEvent.FormatedRegistrationEndDate) ? _TalEvent.FormatedRegistrationEndDate : "?";

			var regDateText = "";
			// An open or future registration shows the from-to period. Otherwise only the closing
			// date is shown.
			if (_TalEvent.IsBookableInFuture || _TalEvent.IsBookable)
			{
				regDateText = LocUtil.Format(PriroBexResources.Message_TalEventRegistrationOpenedFromToFormat, regStartDateText, regEndDateText);
			}
			else
			{
				regDateText = LocUtil.Format(PriroBexResources.Message_TalEventRegistrationClosedOn, regEndDateText);
			}

			// Create label from result
			_RegistrationPeriodLabel = new EvenInfoLabel
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Text = regDateText
			};
			// This layout holds the reminder button, attached in CreateOrReloadActionButtons.
			_RegistrationPeriodLabelButtonLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.End
			};
			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = {
					_RegistrationPeriodLabel,
					_RegistrationPeriodLabelButtonLayout
				}
			};
			views.Add(stackLayout);
		}


		private void AddStudentInfoLine(List<View> views)
		{
			// Create label from result
			var note = _TalEvent.StudentInfo;
			// Null and empty notes add no line at all.
			if (string.IsNullOrEmpty(note))
			{
				// No note, don't add
				return;
			}

			var noteLabel = new EvenInfoLabel
			{
				Text = note,
				FontAttributes = FontAttributes.Italic
			};

			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = {
					noteLabel
				}
			};
			views.Add(stackLayout);
		}


		private void AddLocationLine(List<View> views)
		{
			EvenInfoLabel descLabel = new EvenInfoLabel
			{
				Text = PriroBexResources.Label_TalEventLocation,
				FontAttributes = FontAttributes.Bold
			};
			EvenInfoLabel locLabel = new EvenInfoLabel
			{
				Text = _TalEvent.Locality
			};
			var locationHolder = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 0, 0, 0),
				Children = {
						locLabel
					}
			};

			var roomText = _TalEvent.Room;

			var otherRoomsText = _TalEvent.OtherRooms;
			var otherRooms = _TalEvent.OtherRoomsList;
			// A room is wrapped as a non-premises TALEventRoom, so it always gets the map button
			// in RoomLayout.
			if (roomText != null) // Room from StudentTAL, not from presential TAL
			{
				// Construct room button displaying static room number in button(android) and beside button(ios).
				var roomLabel = RoomLayout(new TALEventRoom(roomText, false));
				locationHolder.Children.Add(roomLabel);

				// Display extra rooms.
				if (!string.IsNullOrWhiteSpace(otherRoomsText))
				{
					var extraLabel = new EvenInfoLabel
					{
						Text = PriroBexResources.Message_TalExamAlsoTakesPlaceIn,
						TextColor = EvdevanColors.GrayedTextColor
					};
					locationHolder.Children.Add(extraLabel);

					var otherRoomsLabel = new EvenInfoLabel
					{
						Text = otherRoomsText,
						TextColor = EvdevanColors.GrayedTextColor
					};
					locationHolder.Children.Add(otherRoomsLabel);
				}
			}
			else if (otherRooms != null && (otherRooms.Count() > 0)) // Room from presential TAL, not from student TAL
			{
				foreach (var room in otherRooms)
				{
					var roomLayout = RoomLayout(room);
					locationHolder.Children.Add(roomLayout);
				}
			}

			var retLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children = { descLabel, locationHolder }
			};
			views.Add(retLayout);
		}


		private void CreateOrReloadActionButtons(StackLayout buttonsLayout, StackLayout buttonsLayout2)
		{
			// Compared as a raw string with RegistrationEndDate below, so both must use the same
			// format.
			var currentDateString = ServiceFactory.Instance.SettingsService.CurrentDateString;

			var showRegisterButton = false;
			var enableRegisterButton = false;
			var showErrorRegisterButton = false;
			var registerButtonText = PriroBexResources.Action_Register;
			var registerButtonSubText = "";

			var unregisterButtonSubText = "";
			var showUnregisterButton = false;
			var enableUnregisterButton = false;

			// These values are computed independently of the state chain below.
			var enableEditSpecialNeedsButton = _TalEvent.CanSeeSpecialNeeds;
			var showComputerButton = _TalEvent.ShowRequestComputer && _TalEvent.IsPnrBooked;
			var enableComputerButton = _TalEvent.CanRequestComputer && _TalEvent.IsPnrBooked;
			var showAddBookExamReminder = _TalEvent.IsBookableInFuture && !_TalEvent.IsPnrBooked;
			// The first matching state wins, in this order: cancelled, unbookable and booked,
			// bookable, bookable in future, booked, then too late. For example, a booked event
			// whose unbooking has closed falls through to the booked branch and shows a disabled
			// unregister button.
			if (_TalEvent.IsCancelled)
			{
				showRegisterButton = true;
				enableRegisterButton = false;
				showErrorRegisterButton = true;
				registerButtonText = PriroBexResources.Action_Cancelled;
			}
			else if (_TalEvent.IsUnbookable && _TalEvent.IsPnrBooked)
			{
				showUnregisterButton = true;
				enableUnregisterButton = true;
			}
			else if (_TalEvent.IsBookable)
			{
				showRegisterButton = true;
				enableRegisterButton = true;
				// When registration ends on the current date, the subtext says "until today"
				// instead of giving the end date.
				if (currentDateString.Equals(_TalEvent.RegistrationEndDate)) // Registration only today?
				{
					registerButtonSubText = PriroBexResources.Label_TalEventRegisterUntilToday;
				}
				else
				{
					registerButtonSubText = LocUtil.Format(PriroBexResources.Label_TalEventRegisterUntilFormat, _TalEvent.FormatedRegistrationEndDate);
				}
			}
			else if (_TalEvent.IsBookableInFuture)
			{
				showRegisterButton = true;
				enableRegisterButton = false;
				registerButtonSubText = LocUtil.Format(PriroBexResources.Label_TalEventRegisterFromFormat, _TalEvent.FormatedRegistrationStartDate);
			}
			else if (_TalEvent.IsPnrBooked)
			{
				showUnregisterButton = true;
				enableUnregisterButton = false;
			}
			else
			{
				showRegisterButton = true;
				enableRegisterButton = false;
				showErrorRegisterButton = true;
				registerButtonSubText = PriroBexResources.Label_TooLate;
				unregisterButtonSubText = PriroBexResources.Label_TooLate;
			}

			{
				// Special needs button, row 1.
				if (_SpecialNeedsButtonLayout == null)
				{
					_SpecialNeedsButtonLayout = CreateButtonWithText(PriroBexResources.Label_SpecialNeedsShort, "");
					_SpecialNeedsButton = _SpecialNeedsButtonLayout.Children.First() as Button;
					// The button stays disabled until the modal push completes, which blocks
					// double taps.
					_SpecialNeedsButton.Clicked += async (sender, e) =>
					{
						_SpecialNeedsButton.IsEnabled = false;
						await EditSpecialNeedsAsync();
						_SpecialNeedsButton.IsEnabled = true;
						return;
					};
					buttonsLayout.Children.Add(_SpecialNeedsButtonLayout);
				}
				else
				{
					// Remove sub label from button
					(_SpecialNeedsButtonLayout.Children.ElementAt(1) as Label).Text = "";
				}
				_SpecialNeedsButtonLayout.IsVisible = enableEditSpecialNeedsButton;
				if (enableEditSpecialNeedsButton)
				{
					// The count reads as saved over possible. For example, 1 saved of 3 possible
					// gives "(1/3)".
					if ((_TalEvent.PossibleSpecialNeedStudentIds != null) && (_TalEvent.PossibleSpecialNeedStudentIds.Length > 0))
					{
						int count = _TalEvent.PossibleSpecialNeedStudentIds.Length;
						int checkCount = _TalEvent.SavedSpecialNeedStudentIds.Length;
						// We have data that can be displayed!
						(_SpecialNeedsButtonLayout.Children.ElementAt(1) as Label).Text = "(" + checkCount + "/" + count + ")";
					}
				}

				// Board computer button, row 2.
				if (_BookComputerButtonLayout == null)
				{
					_BookComputerButtonLayout = CreateButtonWithText(PriroBexResources.Action_BorrowComputer, "");
					_BookComputerButton = _BookComputerButtonLayout.Children.First() as Button;
					_BookComputerButton.Clicked += async (sender, e) =>
					{
						_BookComputerButton.IsEnabled = false;
						await BookComputerAsync();
						_BookComputerButton.IsEnabled = true;
						return;
					};
					buttonsLayout2.Children.Add(_BookComputerButtonLayout);
				}
				// The book button and the unbook switch depend on IsPnrRequestingComputer in
				// opposite ways. At most one of them is visible.
				_BookComputerButtonLayout.IsVisible = showComputerButton && !_TalEvent.IsPnrRequestingComputer;
				_BookComputerButton.IsEnabled = enableComputerButton && !_TalEvent.IsPnrRequestingComputer;
				if (_UnbookComputerButtonLayout == null)
				{
					_UnbookComputerButtonLayout = CreateSwitchButtonWithText(PriroBexResources.Action_BorrowComputer);
					_UnbookComputerButton = _UnbookComputerButtonLayout.Children.ElementAt(1) as Switch;
					// Only switching off triggers unbooking. Toggles raised while the switch is
					// hidden or disabled are ignored, and it is disabled while the call runs.
					_UnbookComputerButton.Toggled += async (sender, e) =>
					{
						if (_UnbookComputerButtonLayout.IsVisible && _UnbookComputerButton.IsEnabled)
						{
							_UnbookComputerButton.IsEnabled = false;
							if (!e.Value)
							{
								await UnbookComputerAsync();
							}
							_UnbookComputerButton.IsEnabled = true;
						}
					};
					buttonsLayout2.Children.Add(_UnbookComputerButtonLayout);
				}
				_UnbookComputerButtonLayout.IsVisible = showComputerButton && _TalEvent.IsPnrRequestingComputer;
				_UnbookComputerButton.IsEnabled = enableComputerButton && _TalEvent.IsPnrRequestingComputer;
				// Sets the switch to match the server state on every reload.
				_UnbookComputerButton.IsToggled = _TalEvent.IsPnrBooked && _TalEvent.IsPnrRequestingComputer;


				// Add exam reminder button row.
				if (_AddBookExamReminderLayout == null)
				{
					_AddBookExamReminderButton = UiUtil.CreateImageTextButton("ic_today.png", PriroBexResources.Label_Reminder, LayoutOptions.Center, LayoutOptions.Start);
					if (Device.RuntimePlatform == "Android")
					{
						_AddBookExamReminderButton.Padding = new Thickness(8, 0);
					}

					_AddBookExamReminderLayout = new StackLayout
					{
						VerticalOptions = LayoutOptions.CenterAndExpand,
						HorizontalOptions = LayoutOptions.Fill,
						Padding = new Thickness(16, 0, 0, 0),
						Children = {
							_AddBookExamReminderButton
						}
					};
					_AddBookExamReminderButton.Clicked += async (sender, e) =>
					{
						_AddBookExamReminderButton.IsEnabled = false;
						await AddBookExamReminderAsync(_TalEvent);
						_AddBookExamReminderButton.IsEnabled = true;
						return; // Done
					};
					// The reminder is placed beside the registration line only when that line
					// exists at first creation. On later reloads only its visibility changes.
					if (_RegistrationPeriodLabelButtonLayout != null)
					{
						_RegistrationPeriodLabelButtonLayout.Children.Add(_AddBookExamReminderLayout);
					}
				}
				_AddBookExamReminderLayout.IsVisible = showAddBookExamReminder;
				if (_RegistrationPeriodLabel != null)
				{
					// The registration text shrinks to Small while the reminder button is shown
					// next to it.
					_RegistrationPeriodLabel.FontSize = Device.GetNamedSize(showAddBookExamReminder ? NamedSize.Small : NamedSize.Medium, typeof(Label));
				}

				if (_RegisterButtonLayout == null)
				{
					// The text and enabled state are applied at creation. On later calls the else
					// branch below updates them.
					_RegisterButtonLayout = CreateButtonWithText(
						registerButtonText,
						registerButtonSubText,
						enableRegisterButton
					);
					_RegisterButton = _RegisterButtonLayout.Children.First() as Button;
					_RegisterButton.Clicked += (sender, e) =>
					{
						PerformRegister();
					};
					buttonsLayout.Children.Add(_RegisterButtonLayout);
				}
				else
				{
					_RegisterButton.Text = registerButtonText;
					_RegisterButton.IsEnabled = enableRegisterButton;
					(_RegisterButtonLayout.Children.ElementAt(1) as Label).Text = registerButtonSubText;
				}
				// Error styling applies to the cancelled and too-late states.
				_RegisterButton.TextColor = ButtonTextColor(showErrorRegisterButton);
				_RegisterButtonLayout.IsVisible = showRegisterButton;

				if (_UnregisterButtonLayout == null)
				{
					// The button text never changes. Only the enabled state and the too-late
					// subtext are updated on reload.
					_UnregisterButtonLayout = CreateButtonWithText(PriroBexResources.Action_Unregister, unregisterButtonSubText, enableUnregisterButton);
					_UnregisterButton = _UnregisterButtonLayout.Children.First() as Button;
					_UnregisterButton.Clicked += (sender, e) =>
					{
						PerformUnregister();
					};
					buttonsLayout.Children.Add(_UnregisterButtonLayout);
				}
				else
				{
					_UnregisterButton.IsEnabled = enableUnregisterButton;
					(_UnregisterButtonLayout.Children.ElementAt(1) as Label).Text = unregisterButtonSubText;
				}
				_UnregisterButtonLayout.IsVisible = showUnregisterButton;
			}
		}


        /// <summary>
        /// Returns a stack with the Button at index 0 and the subtext Label at index 1. Callers
        /// rely on that order through First() and ElementAt(1).
        /// </summary>
        StackLayout CreateButtonWithText(string text, string subtext, bool isEnabled = true)
        {
            Button button = new Button
            {
                Text = text,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            button.IsEnabled = isEnabled;
            if (Device.OS == TargetPlatform.Android)
            {
                button.BackgroundColor = EvdevanColors.AndroidButtonBackgroundColor;
                button.TextColor = EvdevanColors.AndroidButtonTextColor;
                button.FontFamily = "Roboto";
                // A positive user scale uses a smaller named size so the Android button text stays
                // compact.
                var scale = UserPrefScaleHelper.HasPositiveScale ? NamedSize.Micro : NamedSize.Medium;
                button.FontSize = Device.GetNamedSize(scale, typeof(Button));
                button.Padding = new Thickness(8, 0);
            }
            Label subTextLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = subtext,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    button,
                    subTextLabel
                },
                Padding = new Thickness(16, 0.0, 16, 0.0)
            };
            return layout;
        }


		/// <summary>
		/// Returns a horizontal stack with the Label at index 0 and the Switch at index 1. The
		/// unbook code reads the switch with ElementAt(1).
		/// </summary>
		StackLayout CreateSwitchButtonWithText(string text, bool isEnabled = true)
		{
			Switch button = new Switch
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				OnColor = EvdevanColors.EVDEVAN_PRIMARY_BLUE
			};
			button.IsEnabled = isEnabled;

			Label label = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			};
			var layout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = 8,
				Children =
				{
					label,
					button
				},
				Padding = new Thickness(16, 0.0, 16, 8)
			};
			return layout;
		}

		StackLayout RoomLayout(TALEventRoom room)
		{
			var roomString = room.Room;
			StackLayout btnStackLayout = null;
			Button button = null;
			// Premises rooms get a plain label and no click handler.
			if (room.IsPremises)
			{
				EvenInfoLabel roomLabel = new EvenInfoLabel
				{
					VerticalOptions = LayoutOptions.Center,
					Text = roomString
				};
				btnStackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						roomLabel
					}
				};
			}
			else
			{
				// On Android the room name sits inside the icon button. On other platforms a label
				// shows the name beside an icon-only button.
				if (Device.RuntimePlatform == "Android")
				{
					button = new Button
					{
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Center,
						ImageSource = "ic_action_web_site.png",
						Padding = new Thickness(8, 0),
						Text = roomString
					};
					btnStackLayout = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = {
							button
						}
					};
				}
				else
				{
					EvenInfoLabel roomLabel = new EvenInfoLabel
					{
						VerticalOptions = LayoutOptions.Center,
						Text = roomString
					};
					button = new Button
					{
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Center,
						ImageSource = "ic_action_web_site.png"
					};
					btnStackLayout = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = {
							roomLabel,
							button
						}
					};
				}
			}
			if (button != null)
			{
				button.Clicked += async (sender, e) =>
				{
					// Perform click web cell.
					var locLang = LocUtil.IsEnglish ? "en" : "sv";

					string template = "https://campusmap.example/karta/karta?l={language}&px_location={locationName}";
					var config = ServiceFactory.Instance.ConfigService.GetConfig();
					if (!string.IsNullOrEmpty(config?.AppConfig?.ExamMapsWebSiteUrlTemplate))
					{
						template = config.AppConfig.ExamMapsWebSiteUrlTemplate;
					}
					// The config template, when present, replaces the built-in one. The language
					// code ("en" or "sv") and the room name are URL-escaped before being put into
					// the placeholders.
					var url = template.Replace("{language}", Uri.EscapeDataString(locLang)).Replace("{locationName}", Uri.EscapeDataString(roomString));
					ServiceFactory.Instance.LogService.DLog(url, LogTag.GENERAL);
					Uri uri = null;
					try
					{
						// A URL that does not parse is logged and reported, and nothing opens.
						uri = new Uri(url);
					}
					catch (Exception ex)
					{
						ServiceFactory.Instance.LogService.ELog("Failed to create url='" + url + "'", ex, LogTag.GENERAL);
						ReportUtil.Report(ex, Severity.Error);
						return;
					}
					// iOS hands the URL to the system. Other platforms push an in-app web page.
					if (Device.OS == TargetPlatform.iOS)
					{
						// Use phone default web page handler
						Device.OpenUri(uri);
					}
					else
					{
						// Use in-app web page
						TALEventInfoWebPage webPage = new TALEventInfoWebPage(uri);
						await Navigation.PushAsync(webPage);
					}
				};
			}
			return btnStackLayout;
		}

		private Color ButtonTextColor(bool errorButton)
		{
			Color textColor;
			// Error styling uses the disabled text color on Android and the error color elsewhere.
			// Normal styling uses the Android button color, or a fresh Button's default color on
			// other platforms.
			if (errorButton)
			{
				if (Device.OS == TargetPlatform.Android)
				{
					textColor = EvdevanColors.AndroidDisabledButtonTextColor;
				}
				else
				{
					textColor = EvdevanColors.ErrorMessageColor;
				}
			}
			else
			{
				if (Device.OS == TargetPlatform.Android)
				{
					textColor = EvdevanColors.AndroidButtonTextColor;
				}
				else
				{
					textColor = new Button().TextColor;
				}
			}
			return textColor;
		}

		#region EvenInfoLabel
		/// <summary>
		/// A medium-size, black, start-aligned, word-wrapping label. Callers override any of these
		/// in their object initializers, which run after this constructor.
		/// </summary>
		private class EvenInfoLabel : Label
		{
			public EvenInfoLabel() : base()
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
				TextColor = EvdevanColors.BlackTextColor;
				HorizontalOptions = LayoutOptions.Start;
				LineBreakMode = LineBreakMode.WordWrap;
			}
		}
		#endregion // EvenInfoLabel
	}
	#endregion // GUI
}
