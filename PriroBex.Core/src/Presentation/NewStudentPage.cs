/*
 * The new-student checklist of the new-student config: title and header paragraphs, one switch per
 * checkbox item with its title, description and link, then the footer paragraphs and button. The
 * ticks are saved in NewStudentService's user data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class NewStudentPage : DetailPageBase
	{
		/// <summary>
		/// Passing true adds the login and logout toolbar items; the base constructor then calls
		/// LoadView.
		/// </summary>
		public NewStudentPage() : base(true)
		{
		}

		protected override void LoadView()
		{
			Title = PriroBexResources.Label_NewStudentQuestionMark;
			// The load is not awaited because LoadView is synchronous, so Content stays unset
			// until the config and user data arrive.
			LoadContentAsync().Forget();
		}

		async Task LoadContentAsync()
		{
			var newStudentService = ServiceFactory.Instance.NewStudentService;
			// The user data carries both the config that drives the layout and the saved ticks.
			var userData = await newStudentService.GetNewStudentUserDataAsync();
			var config = userData.NewStudentConfig;
			var layout = new StackLayout { Padding = new Thickness(16) };

			layout.Children.Add(CreateLabel(config.LocalizedTitle, NamedSize.Large));
			AddParagraphs(layout, config.HeaderParagraphs);

			// A missing checkbox list is treated as empty, so the header and footer are still
			// shown.
			foreach (var item in config.CheckboxItems ?? new List<NewStudentCheckboxItem>())
			{
				// The initial state comes from the saved data and is set before the handler is
				// attached, so it does not trigger a save.
				var itemSwitch = new Switch { IsToggled = userData.IsChecked(item) };
				// Every handler changes the same userData object and saves all of it, so ticks on
				// several items add up in one saved record.
				itemSwitch.Toggled += async (sender, e) =>
				{
					if (e.Value)
					{
						userData.CheckItem(item);
					}
					else
					{
						userData.UncheckItem(item);
					}
					await newStudentService.SaveNewStudentUserDataAsync(userData);
				};

				var itemLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
				itemLayout.Children.Add(CreateLabel(item.LocalizedTitle, NamedSize.Medium));
				itemLayout.Children.Add(CreateLabel(item.LocalizedDescription, NamedSize.Small));
				// The read-more button appears only for items that have a link.
				if (!string.IsNullOrEmpty(item.LocalizedLink))
				{
					itemLayout.Children.Add(CreateLinkButton(PriroBexResources.Action_ReadMore, item.LocalizedLink));
				}

				layout.Children.Add(new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = { itemSwitch, itemLayout }
				});
			}

			AddParagraphs(layout, config.FooterParagraphs);
			// The footer button is added only when it exists and has a non-empty link.
			if (!string.IsNullOrEmpty(config.FooterButton?.LocalizedLink))
			{
				layout.Children.Add(CreateLinkButton(config.FooterButton.LocalizedTitle, config.FooterButton.LocalizedLink));
			}

			// A ScrollView wraps the whole page because the item list can be longer than the
			// screen.
			Content = new ScrollView { Content = layout };
		}

		static void AddParagraphs(StackLayout layout, List<LocalizedString> paragraphs)
		{
			foreach (var paragraph in paragraphs ?? new List<LocalizedString>())
			{
				layout.Children.Add(CreateLabel(paragraph.Localized, NamedSize.Medium));
			}
		}

		static Label CreateLabel(string text, NamedSize size)
		{
			return new Label { Text = text, FontSize = Device.GetNamedSize(size, typeof(Label)) };
		}

		static Button CreateLinkButton(string text, string link)
		{
			var button = UiUtil.CreateMediumButton(text);
			// The link is parsed into a Uri when tapped, not when the button is built.
			button.Clicked += (sender, e) => Device.OpenUri(new Uri(link));
			return button;
		}
	}
}
