/*
 * A list cell that picks its layout from its binding context. TALEventInternSpecial items show one
 * button whose text tells apart load-more, loading and failed states. Other items show two rows of
 * labels bound to the event's course label, test code, locality and formatted date. The view is
 * rebuilt on every binding context change, so a reused cell can switch between the two forms.
 */
using System;
using Xamarin.Forms;
using PriroBex.Core.Util;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation.CustomViews;

namespace PriroBex.Core.Presentation
{
	public class TALEventCell : ViewCell
	{
		public TALEventCell () : base ()
		{

		}
		
		/// <summary>
		/// Stacks the course row above the code-and-date row with 20 units of side padding. A
		/// horizontal StackLayout that fills the width holds the stack.
		/// </summary>
		static View TALEventView() {
			StackLayout examLabelLineLayout = CreateExamLabelLine ();
			StackLayout testCodeAndDateLine = CreateTestCodeAndDateLine ();
			StackLayout container = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness (20, 0),
				Children = {
					examLabelLineLayout,
					testCodeAndDateLine
				}
			};
			return new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = {
					container
				}
			};
		}

		/// <summary>
		/// The text is chosen by subtype: TALEventLoadMoreFailed gets the failed text,
		/// TALEventLoadingMore the loading text, and any other special item the plain load-more
		/// text. No tap handler is attached in this method.
		/// </summary>
		static View MoreButtonView(TALEventInternSpecial talEvent) {
			String text = PriroBexResources.Action_LoadMoreResults;
			 
			if (talEvent is TALEventLoadMoreFailed) {
				text = PriroBexResources.Action_LoadMoreResultsFailed;
			} else if (talEvent is TALEventLoadingMore) {
				text = PriroBexResources.Label_LoadMoreResultsIsLoading;
			} 

			ListButton moreResultsButton = new ListButton {
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
			};

			StackLayout container = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness (20, 0),
				Children = {
					moreResultsButton,
				}
			};
			return new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = {
					container
				}
			};
		}

		protected override void OnBindingContextChanged () {
			base.OnBindingContextChanged ();
			// A null context leaves the current view in place.
			if (BindingContext == null) {
				return;
			}
			if (BindingContext is TALEventInternSpecial) { 
				View = MoreButtonView ((TALEventInternSpecial)BindingContext);
			} else {
				View = TALEventView ();
			}
			// The cell height is copied from the view's HeightRequest. Neither layout built here
			// sets that value, so it keeps its default.
			Height = View.HeightRequest;
			// Passing the item down lets the labels' bindings resolve against the event.
			View.BindingContext = BindingContext;
		}


		protected static StackLayout CreateExamLabelLine() {
			var examLabel = new Label {
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation,
			};
			
			// Tail truncation keeps a long course label on one line.
			examLabel.SetBinding (Label.TextProperty, TALEventMetadata.LocalizedCourseLabelProperty);
			var line1Layout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children = { examLabel }
			};

			return line1Layout;
		}

		protected static StackLayout CreateTestCodeAndDateLine() {
			var testCodeLabel = new Label {
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.NoWrap,
			};
			// These bindings use string paths. A path that does not match a property name on the
			// item leaves the label empty and raises no error.
			testCodeLabel.SetBinding(Label.TextProperty, "TestCode");

			var localityLabel = new Label {
				HorizontalOptions = LayoutOptions.End,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.NoWrap,
			};

			localityLabel.SetBinding (Label.TextProperty, "Locality");

			var dateLabel = new Label {
				HorizontalOptions = LayoutOptions.End,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				LineBreakMode = LineBreakMode.NoWrap,
			};
			dateLabel.SetBinding (Label.TextProperty, "FormatedDateString");

			// The test code label expands, which pushes the locality and date labels to the right
			// end of the row.
			var line2Layout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { 
					testCodeLabel,
					localityLabel,
					dateLabel
				}
			};

			return line2Layout;
		}
	}
}
