/*
 * Builds the row view for one item in a student-group search list, choosing per item between a
 * two-line group summary and a load-more button. Whenever the cell receives a new item, it
 * rebuilds the view tree from the static factories and then passes the item to that tree, so the
 * code and name bindings resolve against it. Unlike the course-event rows, these labels are plain
 * Labels with no booking-based text color.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation.Schema
{
	/// <summary>
	/// Viewcell for schedule search result.
	/// </summary>
	public class SearchResultStudentGroup : ViewCell // class ViewCell, is a view, not layout
	{

		public SearchResultStudentGroup() // constructor
		{
			// dont use binding context change here

		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Null means the results were cleared, so no view is built.
			if (BindingContext == null)
			{
				// dont handle if user has cleard search result already
				return;
			}

			// check binding context type if this should be more button
			if (BindingContext is SchemaStudentGroupInternSpecial)
			{
				// The special group item and its failed and loading subtypes all become the button
				// row; other items get the code and localized name.
				View = MoreButtonView((SchemaStudentGroupInternSpecial)BindingContext);
			}
			else {
				View = CreateCellView();
			}

			// Read after View is set, so it reflects the tree just built; the item is handed down
			// last so the new labels bind to it.
			Height = View.HeightRequest;
			View.BindingContext = BindingContext;
		}

		static View CreateCellView()
		{
			var labelView = CreateLabelLine();
			var secondLine = CreateSecondLine();

			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 0, 20, 0)
			};
			// add line one
			stackLayout.Children.Add(labelView);
			stackLayout.Children.Add(secondLine);

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					stackLayout
				}
			};
		}


		protected static StackLayout CreateLabelLine()
		{

			var groupCodeLabel = new Label()
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation

			};
			// GroupCode is bound by a literal name, so renaming that property on the item type
			// would not be caught at compile time.
			groupCodeLabel.SetBinding(Label.TextProperty, "GroupCode");

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children = { groupCodeLabel }
			};
		}

		protected static StackLayout CreateSecondLine()
		{
			var groupNameLabel = new Label()
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};

			// The second line shows the localized name through the property name constant defined
			// on SchemaStudentGroup.
			groupNameLabel.SetBinding(Label.TextProperty, SchemaStudentGroup.LocalizedGroupNameProperty);

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children = { groupNameLabel }
			};
		}


		protected static StackLayout CreateDebugLine()
		{
			var debugLabel = new Label()
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			debugLabel.SetBinding(Label.TextProperty, "ExtID");

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children = { debugLabel }
			};

		}

		private static View MoreButtonView(SchemaStudentGroupInternSpecial schemaStudentGroup)
		{
			string actionText = PriroBexResources.Action_LoadMoreResults;
			// Failed is tested before loading, and any other special item keeps the default
			// load-more text.
			if (schemaStudentGroup is SchemaStudentGroupLoadMoreFailed)
			{
				actionText = PriroBexResources.Action_LoadMoreResultsFailed;
			}
			else if (schemaStudentGroup is SchemaStudentGroupLoadingMore)
			{
				// loading
				actionText = PriroBexResources.Label_LoadMoreResultsIsLoading;
			}

			var moreResultsViewButton = new ListButton()
			{
				Text = actionText,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
			};

			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 0, 20, 0)
			};

			stackLayout.Children.Add(moreResultsViewButton);

			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					stackLayout

				}
			};


		}


	}
}
