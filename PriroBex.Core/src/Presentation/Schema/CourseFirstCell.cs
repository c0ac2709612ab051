/*
 * A ViewCell that builds its content whenever its binding context is set. Binding contexts of type
 * SchemaCourseEventShowAll get a centered "show all" button row. Any other context gets a row with
 * an icon and a course label bound by property name. The new view's binding context is set to the
 * cell's own, and the cell height is taken from the view's HeightRequest.
 */
using Xamarin.Forms;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Presentation.CustomViews;

namespace PriroBex.Core.Presentation.Schema
{
    public class CourseFirstCell : ViewCell
    {
        public CourseFirstCell()
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // When the context is cleared, the method returns early and the existing View is left
            // in place.
            if (BindingContext == null)
            {
                return;
            }

            View = CreateCourseFirstCellView();

            // The type test picks the layout: a show-all marker object gets the button, any other
            // object gets the course row.
            if (BindingContext is SchemaCourseEventShowAll)
            {
                View = ShowAllButtonView();
            }
            else
            {
                View = CreateCourseFirstCellView();
            }

            // The cell height follows the HeightRequest of whichever view was just built.
            Height = View.HeightRequest;

            // The context is assigned to the view explicitly so the image and label bindings
            // resolve against the same object as the cell.
            View.BindingContext = BindingContext;

        }

        static View CreateCourseFirstCellView()
        {
            var firstLine = CreateLabelLine();

            var firstLineStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children = { firstLine },
                Padding = new Thickness(20, 0)
            };

            var stackLayout =  new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { firstLineStackLayout }
            };

            return stackLayout;
        }

        /// <summary>
        /// The icon's source binds to a ListViewImageName property and the label to
        /// SchemaCourseEvent.LocalizedCourseLabelProperty; tail truncation keeps a long course
        /// label on one line.
        /// </summary>
        protected static StackLayout CreateLabelLine()
        {
            var iconImage = new Xamarin.Forms.Image();
            iconImage.SetBinding(Xamarin.Forms.Image.SourceProperty, "ListViewImageName");
            var firstLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            firstLabel.SetBinding(Label.TextProperty, SchemaCourseEvent.LocalizedCourseLabelProperty);
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { iconImage, firstLabel }
            };
        }

        /// <summary>
        /// The button uses the Large named size and the same 20-unit horizontal padding as the
        /// course row, so both row kinds line up.
        /// </summary>
        static View ShowAllButtonView()
        {
            var showAllButton = new ListButton
            {
                Text = PriroBexResources.Action_ShowAll,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
            };

            var firstLine = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(20, 0),
                Children = {showAllButton}
            };

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {firstLine}
            };
        }

    }
}
