/*
 * Builds one row of the menu list: a horizontal stack with an icon and a text label. The icon and
 * text are bound to the ImageSource and Name properties of the row's item, which MenuPage supplies
 * as MenuEntryVM entries. Because the constructor builds the layout, each cell the list creates
 * from its DataTemplate gets its own view.
 */
using Xamarin.Forms;
using PriroBex.Core;
using PriroBex.Core.ViewModels;

namespace PriroBex.Core.Presentation
{
	public class MenuItemCell : ViewCell
	{
		public MenuItemCell()
		{
			this.View = CreateMenuItemLayout();
		}

		private static StackLayout CreateMenuItemLayout()
		{
			// Image
			Image image = new Image {

			};
			image.SetBinding(Image.SourceProperty, "ImageSource");

			// Label
			var label = new Label
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = EvdevanColors.MenuTextColor(),
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Xamarin.Forms.Label))
			};

			// The text color comes from MenuTextColor() once per cell, when the cell is built.
			label.SetBinding(Label.TextProperty, "Name");

			StackLayout stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(14, 8, 0, 8),
				Children = { image, label },
			};
			return stackLayout;
		}
	}
}
