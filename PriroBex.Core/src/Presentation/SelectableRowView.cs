/*
 * Rows of the schedule pages: the name of the bound student group or course event and a switch
 * bound to its Selected. The caller sets the BindingContext.
 */
using PriroBex.Core.Model;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class SelectableGroupRowView : SelectableRowView
	{
		public SelectableGroupRowView() : base(SchemaStudentGroup.LocalizedGroupNameProperty)
		{
		}
	}

	public class SelectableCourseRowView : SelectableRowView
	{
		public SelectableCourseRowView() : base(SchemaCourseEvent.LocalizedCourseLabelProperty)
		{
		}
	}

	public abstract class SelectableRowView : ContentView
	{
		protected SelectableRowView(string namePropertyName)
		{
			var nameLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			nameLabel.SetBinding(Label.TextProperty, namePropertyName);

			var selectedSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
			selectedSwitch.SetBinding(Switch.IsToggledProperty, "Selected");

			Content = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(16, 4),
				Children = { nameLabel, selectedSwitch }
			};
		}
	}
}
