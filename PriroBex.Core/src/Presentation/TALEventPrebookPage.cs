/*
 * A modal page where the user writes a free-text message for an exam pre-booking and sends it
 * through a delegate given by the caller. Each time it appears, it fetches the event again by id,
 * keeping the old one if nothing comes back, and then rebuilds the whole layout: event info
 * labels, a disclaimer, a text editor and a send button. Text typed in the editor survives these
 * rebuilds. While the editor has focus, the info section is hidden and the background darkens.
 * Sending trims the text, awaits the delegate, and then pops the modal only when this page is the
 * root of the topmost navigation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Acr.UserDialogs;

using PriroBex.Core.Dependencies;

using PriroBex.Core.Service;

using PriroBex.Core.Util;



using PriroBex.Core.Model;

namespace PriroBex.Core.Presentation
{
	public class TALEventPrebookPage : SafeContentPage
	{

		private TALEvent _TalEvent;

		private readonly string _Title;
		private readonly string _Message;
		private readonly string _MessageHint;
		private readonly string _Accept;
		private readonly string _Cancel;
		private readonly int _MaxLength;
		private readonly Keyboard _Keyboard;

		private ToolbarItem closeToolbarItem;

		/// <summary>
		/// Receives the trimmed editor text, or an empty string when the editor or its text is
		/// null.
		/// </summary>
		private readonly Func<string, Task> performPrebookWithMessageAction;

		private Button _SendButton;
		private Editor _Editor;
		private StackLayout _MainStackLayout;
		private ScrollView _ScrollView;

		public TALEventPrebookPage(TALEvent talEvent, string title, string message, string messageHint, string accept, string cancel, int maxLength, Keyboard keyboard, Func<string, Task> performPrebookWithMessageAction)
		{
			_TalEvent = talEvent;
			_Title = title;
			_Message = message;
			_MessageHint = messageHint;
			_Accept = accept;
			_Cancel = cancel;
			_MaxLength = maxLength;
			_Keyboard = keyboard;
			this.performPrebookWithMessageAction = performPrebookWithMessageAction;

			// The cancel text is also the label of the toolbar item that closes the page.
			closeToolbarItem = new ToolbarItem(_Cancel, null, () => TryClose());
			ToolbarItems.Add(closeToolbarItem);
		}

		protected async Task CloseAsync()
		{
			// Pops only when the top modal is an EvdevanNavPage whose root is this page, so a
			// different modal on top is left open; in any other case it logs and does nothing.
			if (Navigation.ModalStack.Any() && Navigation.ModalStack.Last() is EvdevanNavPage && (Navigation.ModalStack.Last() as EvdevanNavPage).RootPage == this)
			{
				await Navigation.PopModalAsync();
			} else
			{
				ServiceFactory.Instance.LogService.DLog("TALEventPrebookPage: No modal view could be dismissed", LogTag.GENERAL);
			}
		}

		protected void TryClose()
		{
			TryCloseAsync().Forget();
		}

		protected async Task TryCloseAsync()
		{
			await CloseAsync();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			DelayedLoadViewAsync().Forget();
		}




		/**
		 * Lifecycle methods
		 */
		private async Task DelayedLoadViewAsync()
		{
			if (_TalEvent != null)
			{
				var newTALEvent = await ServiceFactory.Instance.TALService.GetTALEventWithIdAsync(_TalEvent.EventId);
				if (newTALEvent != null)
				{
					_TalEvent = newTALEvent;
				}
			}

			// Runs on every appearance and replaces Content each time, after the fetch has
			// finished.
			DelayedLoadView();
		}

		private void DelayedLoadView()
		{
			BuildGUI();
		}



		private async Task<bool> PerformSendAsync()
		{
			// Trims surrounding whitespace before handing the text over, e.g. "  hi \n" becomes
			// "hi".
			await performPrebookWithMessageAction(_Editor?.Text?.Trim() ?? "");
			// Always true, so the send handler closes the page once the delegate completes without
			// throwing.
			return true;
		}

		void BuildGUI()
		{
			this.Title = _Title;

			List<View> views = new List<View>();

			AddExamNameLine(views);
			AddExamDateLine(views);
			AddDisclaimerLine(views);

			// TextAreaLayout must run before BuildActionLine, because the send button's starting
			// state reads _Editor, which is created here.
			StackLayout editorLayout = TextAreaLayout();
			StackLayout actionLayout = BuildActionLine();

			// Holds the info lines as a separate layout so the focus handler can hide them without
			// hiding the editor.
			_MainStackLayout = new StackLayout {
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(14, 0, 14, 0)
			};

			_ScrollView = new ScrollView {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Content = new StackLayout {
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Fill,
					Padding = new Thickness(0, 16, 0, 4),
					
					Children = {
						_MainStackLayout,
						editorLayout
					}
				}
			};
			
			// The action line sits outside the scroll view, so the send button stays at the bottom
			// while the content scrolls.
			Content = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				
				Children = {
					_ScrollView,
					actionLayout
				}
			};

			foreach (var view in views)
			{
				_MainStackLayout.Children.Add(view);
			}

			BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
		}




		private class EvenInfoLabel : Label
		{
			public EvenInfoLabel()
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
				TextColor = EvdevanColors.BlackTextColor;
				HorizontalOptions = LayoutOptions.Start;
				LineBreakMode = LineBreakMode.WordWrap;
			}
		}

		private void AddExamNameLine(List<View> views)
		{
			var fullName = _TalEvent.LocalizedCourseLabel;
			Label nameLabel = new EvenInfoLabel {
				Text = fullName,
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};

			var courseLabel = _TalEvent.TestCode + ": " + _TalEvent.LocalizedTestName;
			// TestPoints is nullable, and the suffix appears only for a positive value, e.g. code
			// "X1", name "Math" and 5 points give "X1: Math (5p)".
			if(_TalEvent.TestPoints != null && _TalEvent.TestPoints > 0) {
				courseLabel = courseLabel + " (" + _TalEvent.TestPoints + "p)";
			}

			Label courseInfoLabel = new EvenInfoLabel {
				Text = courseLabel	
			};

			StackLayout courseLayout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children = { nameLabel, courseInfoLabel }
			};
			

			views.Add(courseLayout);
		}

		private void AddExamDateLine(List<View> views)
		{
			// TimeFrom and TimeTo are printed as whole hours with no padding, e.g. 9 and 12 give
			// ", 9:00-12:00" after the date.
			var dateString = _TalEvent.FormatedDateString + ", " + _TalEvent.TimeFrom + ":00-" + _TalEvent.TimeTo + ":00";

			var dateLabel = new EvenInfoLabel {
				Text = dateString
			};
						
			StackLayout layout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children = { dateLabel }
			};
			views.Add(layout);
		}

		private void AddDisclaimerLine(List<View> views)
		{
			var disclaimerLabel = new EvenInfoLabel {
				Text = _Message,
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.WordWrap
			};
						
			StackLayout layout = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(0, 8, 0, 0),
				Children = { disclaimerLabel }
			};
			views.Add(layout);
		}

		StackLayout TextAreaLayout()
		{
			// Keeps the text from the previous editor, because every rebuild creates a new Editor
			// and would otherwise lose what was typed.
			var typedText = _Editor?.Text;
			_Editor = new Editor(){
					Text = typedText,
					HeightRequest = 240,
					Keyboard = _Keyboard ?? Keyboard.Default,
					MaxLength = _MaxLength,
					Placeholder = _MessageHint,
					
					FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Editor))
			};

			_Editor.Focused += _Editor_Focused;
			_Editor.Unfocused += _Editor_Unfocused;

			StackLayout stackLayout = new StackLayout {
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.White,
				Spacing = 0,
				Padding = new Thickness(20, 0, 0, 0),
				Children = {
					_Editor
				}
			};

			return stackLayout;
		}

		void _Editor_Focused(object sender, FocusEventArgs e)
		{
			this.BackgroundColor = EvdevanColors.DarkGrayBackgroundColor;
			_MainStackLayout.IsVisible = false;

			// Scrolls to the top because hiding the info section moves the editor up.
			_ScrollView.ScrollToAsync(0, 0, true).Forget();
		}

		void _Editor_Unfocused(object sender, FocusEventArgs e)
		{
			// The send state is checked only here, when the view is built and after a send, so
			// typing alone does not enable the button; text that is only whitespace keeps it
			// disabled.
			_SendButton.IsEnabled = !String.IsNullOrEmpty(_Editor?.Text?.Trim());

			_MainStackLayout.IsVisible = true;
			this.BackgroundColor = EvdevanColors.LightGrayBackgroundColor;
		}

		private StackLayout BuildActionLine()
		{
			_SendButton = UiUtil.CreateMediumButton(_Accept);
			_SendButton.HorizontalOptions = LayoutOptions.Center;
			_SendButton.VerticalOptions = LayoutOptions.Start;

			_SendButton.Clicked += async (object sender, EventArgs e) => {
				// Disabled while sending to stop duplicate submissions from repeated taps.
				_SendButton.IsEnabled = false;

				var success = await PerformSendAsync();
				if(success) {
					await CloseAsync();
				}

				_SendButton.IsEnabled = !String.IsNullOrEmpty(_Editor?.Text?.Trim());
			};

			// Starts disabled unless text restored into the editor is not blank.
			_SendButton.IsEnabled = !String.IsNullOrEmpty(_Editor?.Text?.Trim());

			var actionLayout = new StackLayout {
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Fill,
				Children = {
					new StackLayout {
						VerticalOptions = LayoutOptions.CenterAndExpand,
						HorizontalOptions = LayoutOptions.Fill,
						Padding = new Thickness(16, 8, 16, 8),
						Children = { _SendButton }
					}
				}
			};

			return actionLayout;
		}
	}
}
