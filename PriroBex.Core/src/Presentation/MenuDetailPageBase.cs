/*
 * Base for pages that show a list of named entries. LoadView binds a ListView to _MenuCollection
 * with one cell per entry. Each selection clears itself and is passed to the overridable
 * DidSelectMenuEntry. Subclasses call base.LoadView and then add entries, which the list shows as
 * they arrive.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class MenuDetailPageBase : DetailPageBase
	{
		protected ObservableCollection<MenuEntry> _MenuCollection = new ObservableCollection<MenuEntry>();

		public MenuDetailPageBase() : base(true)
		{
		}

		protected override void LoadView()
		{
			var listView = new ListView
			{
				RowHeight = 64,
				BackgroundColor = Color.Transparent,
				// Hack to get a non-visible header (top margin on iOS)
				Header = new Label { HeightRequest = 0 },
				// Hack to get a non-visible footer (bottom margin on iOS)
				Footer = new Label { HeightRequest = 0 }
			};

			// Every LoadView creates a new collection and drops earlier entries, so subclasses
			// must add entries after this call.
			_MenuCollection = new ObservableCollection<MenuEntry>();
			listView.ItemsSource = _MenuCollection;
			listView.ItemTemplate = new DataTemplate(typeof(MenuEntryCell));
			listView.ItemSelected += async (sender, e) => 
			{
				if (e.SelectedItem == null || !(e.SelectedItem is MenuEntry))
				{
					return;
				}

				var menuEntry = (MenuEntry)e.SelectedItem;
				// Clearing the selection lets the same entry be tapped again; the ItemSelected
				// that follows with null is ignored by the check above.
				listView.SelectedItem = null;

				await DidSelectMenuEntry(menuEntry);
			};

			var stackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				Children = { listView }
			};

			Content = stackLayout;
		}

		/// <summary>
		/// Does nothing by default; subclasses override it to react to a chosen entry.
		/// </summary>
		protected virtual async Task DidSelectMenuEntry(MenuEntry menuEntry)
		{
			await Task.Run(() => {});
		}

		protected class MenuEntry
		{
			/// <summary>
			/// Property names used as binding paths by the cell.
			/// </summary>
			public static string KeyProperty = "Key";
			public static string NameProperty = "Name";

			public string Key { get; set; }
			public string Name { get; set; }
		}

		class MenuEntryCell : ViewCell
		{
			/// <summary>
			/// The view is rebuilt on every binding context change, and the cell height follows the
			/// view's height request.
			/// </summary>
			protected override void OnBindingContextChanged()
			{
				base.OnBindingContextChanged();
				View = CreateView();
				Height = View.HeightRequest;
				View.BindingContext = BindingContext;
			}

			StackLayout CreateView()
			{
				var nameLabel = new Label {
					HorizontalOptions = LayoutOptions.Start,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				nameLabel.SetBinding(Label.TextProperty, MenuEntry.NameProperty);

				var panel = new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Vertical,
					Padding = new Thickness(20, 0),
					Children = { nameLabel }
				};

				var layout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Children = { panel }
				};

				return layout;
			}
		}
	}
}
