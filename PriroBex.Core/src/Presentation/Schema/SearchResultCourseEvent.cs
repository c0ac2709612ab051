/*
 * Builds the row view for one item in a course-event search list, choosing per item between a
 * three-line event summary and a load-more button. Each time the cell gets a new item,
 * OnBindingContextChanged rebuilds the whole view tree through the static factory methods and then
 * hands the item to that tree, so the label bindings resolve against it. Labels in a summary row
 * are ScheduleSearchResultLabel instances, whose text color is bound to HasBookings through
 * BoolToTextColorValueConverter, so events without bookings appear grayed.
 */
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;
using System;
using System.Globalization;


namespace PriroBex.Core.Presentation.Schema
{
	/// <summary>
	/// Viewcell for schedule search result.
	/// </summary>
	public class SearchResultCourseEvent : ViewCell // class ViewCell, is a view, not layout
	{
		public SearchResultCourseEvent()
		{
			// dont use binding context change here

		}

		/// <summary>
		/// Raises the binding context changed event.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// A null item means the list is being cleared, so no new view is built and the
			// previous one is left in place.
			if (BindingContext == null)
			{
				// dont handle if user has cleard search result already
				return;
			}

			// check binding context type if this should be more button
			if (BindingContext is SchemaCourseEventInternSpecial)
			{
				// Any SchemaCourseEventInternSpecial, including its failed and loading subtypes,
				// becomes a button row; every other item gets the event summary.
				View = MoreButtonView((SchemaCourseEventInternSpecial)BindingContext);
			}
			else {
				View = CreateCellView();
			}

			// Height is read only after View is assigned, so the row uses the requested height of
			// the tree just built.
			Height = View.HeightRequest;
			// The tree is created without an item, so the bindings set up in the factories only
			// show data once the item is passed down here.
			View.BindingContext = BindingContext;
		}

		/// <summary>
		/// Stacks the name, campus and time lines vertically in a column padded 20 on each side,
		/// wrapped in a horizontal row that fills the width.
		/// </summary>
		static View CreateCellView()
		{
			var labelView = CreateLabelLine();
			var secondLine = CreateSecondLine();
			var thirdLine = CreateThirdLine();

			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(20, 0, 20, 0)
			};

			stackLayout.Children.Add(labelView);
			stackLayout.Children.Add(secondLine);
			stackLayout.Children.Add(thirdLine);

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

			var nameLabel = new ScheduleSearchResultLabel()
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation

			};
			// Binds through the property name constant on SchemaCourseEvent, while the other lines
			// bind by nameof on SchemaCourseEvent; all paths resolve against whatever item
			// ends up as the binding context.
			nameLabel.SetBinding(Label.TextProperty, SchemaCourseEvent.LocalizedCourseLabelProperty);

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children = { nameLabel }
			};
		}

		protected static StackLayout CreateSecondLine()
		{
			var campusLabel = new ScheduleSearchResultLabel()
			{
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			campusLabel.SetBinding(Label.TextProperty, nameof(SchemaCourseEvent.Campus));

			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children = { campusLabel }
			};
		}

		protected static StackLayout CreateThirdLine()
		{
			// Period, pace and turn sit side by side, 12 apart, with NoWrap so that each keeps its
			// text on one line.
			var periodLabel =
				new ScheduleSearchResultLabel()
				{
					HorizontalOptions = LayoutOptions.End,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					LineBreakMode = LineBreakMode.NoWrap
				};
			periodLabel.SetBinding(Label.TextProperty, nameof(SchemaCourseEvent.Period));

			var paceLabel = new ScheduleSearchResultLabel()
			{
				HorizontalOptions = LayoutOptions.End,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.NoWrap
			};
			paceLabel.SetBinding(Label.TextProperty, nameof(SchemaCourseEvent.PaceLabel));


			var turnLabel =
				new ScheduleSearchResultLabel()
				{
					HorizontalOptions = LayoutOptions.End,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					LineBreakMode = LineBreakMode.NoWrap
				};
			turnLabel.SetBinding(Label.TextProperty, nameof(SchemaCourseEvent.TurnLabel));
			// The turn label hides when ShowTurnInfo is false, leaving only period and pace in the
			// line.
			turnLabel.SetBinding(Label.IsVisibleProperty, nameof(SchemaCourseEvent.ShowTurnInfo));


			return new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 12,
				Children = { periodLabel, paceLabel, turnLabel }
			};


		}

		protected static StackLayout CreateDebugLine()
		{
			var debugLabel = new ScheduleSearchResultLabel()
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

		private static View MoreButtonView(SchemaCourseEventInternSpecial schemaCourseEvent)
		{
			/*   
			- loadMore from link, first time 
	    		  status: loadMore
				- loadMore from button tap
	    		  status: loadingMore
				- loadMore from button tap if previous load is failed
	    		  status: loadMoreFailed
				-after load success, header is removed 	
			*/

			string actionText = PriroBexResources.Action_LoadMoreResults;
			// Failed is tested first, so the failed subtype gets the retry text; a special item
			// that is neither failed nor loading keeps the default load-more text.
			if (schemaCourseEvent is SchemaCourseEventLoadMoreFailed)
			{
				actionText = PriroBexResources.Action_LoadMoreResultsFailed;
			}
			else if (schemaCourseEvent is SchemaCourseEventLoadingMore)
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

		public class ScheduleSearchResultLabel : Label
		{
			public ScheduleSearchResultLabel() : base()
			{
				// Every label binds its color to HasBookings on the same item as its text, so all
				// lines of one row gray out together.
				SetBinding(TextColorProperty,
						   new Binding("HasBookings",
									   converter: new BoolToTextColorValueConverter()));
			}

		}

		public class BoolToTextColorValueConverter : IValueConverter
		{
			public object Convert(object value,
								  Type targetType,
								  object parameter,
								  CultureInfo culture)
			{

				// A new Label supplies the default text color, used both for booked items and as
				// the fallback.
				var label = new Label();

				var defaultColor = label.TextColor;
				try
				{


					// Unboxing throws for null or non-bool values, and the catch then returns the
					// default color. Example: HasBookings false yields
					// EvdevanColors.GrayedTextColor, while true or a missing value yields the
					// default.
					if ((bool)value)
					{
						return defaultColor;
					}
					else
					{
						return EvdevanColors.GrayedTextColor;
					}
				}
				catch (Exception)
				{
					return defaultColor;
				}

			}

			public object ConvertBack(object value,
									  Type targetType,
									  object parameter,
									  CultureInfo culture)
			{
				// The binding only reads from the item into the label, so conversion back is
				// refused.
				throw new NotSupportedException();
			}
		}
	}
}
