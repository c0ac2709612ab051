/*
 * Builds a single-line header row that shows an icon, the group code in bold and the localized
 * group name for a student-group item. The view tree is rebuilt whenever the cell gets a non-null
 * item, which is then passed down so the bindings resolve. RootGroupFirstCell adds no members; its
 * type alone makes CreateLabelLine bind the icon to RootListViewImageName instead of
 * ListViewImageName.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;
namespace PriroBex.Core.Presentation.Schema
{
	/// <summary>
	/// Empty cell class
	/// </summary>
	public class RootGroupFirstCell : GroupFirstCell
	{

	}

	/// <summary>
	/// Big cell showing group name and code.
	/// </summary>
	public class GroupFirstCell : ViewCell // class ViewCell, is a view, not layout
	{

		public GroupFirstCell() // constructor
		{
			// dont use binding context change here

		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// A cleared item leaves the previous view in place.
			if (BindingContext == null)
			{
				// dont handle if user has cleard search result already
				return;
			}


			View = CreateGroupFirstCellView(this);

			Height = View.HeightRequest;
			View.BindingContext = BindingContext;
		}

		/// <summary>
		/// Takes the cell itself only so that CreateLabelLine can check its runtime type.
		/// </summary>
		static View CreateGroupFirstCellView(GroupFirstCell cell)
		{
			var labelView = CreateLabelLine(cell);

			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 0, 20, 0)
			};
			// add line one
			stackLayout.Children.Add(labelView);

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { stackLayout }
			};
		}


		protected static StackLayout CreateLabelLine(GroupFirstCell cell)
		{

			var image = new Image()
			{
				VerticalOptions = LayoutOptions.Center
			};
			// Example: a RootGroupFirstCell binds Image.Source to RootListViewImageName and a
			// plain GroupFirstCell binds it to ListViewImageName. The names come from
			// SchemaStudentGroup but resolve on whatever item is bound.
			var imagePropertyName = (cell is RootGroupFirstCell) ? nameof(SchemaStudentGroup.RootListViewImageName) : nameof(SchemaStudentGroup.ListViewImageName);
			image.SetBinding(Image.SourceProperty, imagePropertyName);

			var nameLabel = new Label()
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation

			};
			nameLabel.SetBinding(Label.TextProperty, SchemaStudentGroup.LocalizedGroupNameProperty);

			var groupCodeLabel = new Label()
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.NoWrap
			};
			groupCodeLabel.SetBinding(Label.TextProperty, nameof(SchemaStudentGroup.GroupCode));


			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center
			};

			// Image and code take only the width they need, and the name gets all the remaining
			// width in the star column, where tail truncation shortens it if it is too long.
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

			// Added without a position, the image lands in column 0, row 0.
			grid.Children.Add(image);
			grid.Children.Add(groupCodeLabel, 1, 0);
			grid.Children.Add(nameLabel, 2, 0);

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children = { grid }
			};
		}
	}
}
