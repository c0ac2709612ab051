/*
 * Builds the list cell for a suggested event. Each time the cell gets a non-null binding context,
 * it rebuilds its view from the base cell's exam-label and test-code/date lines plus a
 * register-warning line, then hands that context to the new view so the labels' bindings resolve.
 */
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class TALSuggestedEventCell : TALEventCell
    {
        public TALSuggestedEventCell()
        {
        }

        /// <summary>
        /// The three lines stack vertically with 20 units of side padding, inside a horizontal
        /// stack that fills the cell's width.
        /// </summary>
        static View TALSuggestedEventView()
        {

            var examLabelLine = TALEventCell.CreateExamLabelLine();
            var testCodeAndDateLine = TALEventCell.CreateTestCodeAndDateLine();
            var registerWarningLine = CreateRegisterWarningLine();

            var wrapLayout = new StackLayout
            {
                Children = { examLabelLine, testCodeAndDateLine, registerWarningLine},
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(20, 0),
            };

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { wrapLayout },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context leaves the current view as it is.
            if (BindingContext == null)
                return;

            View = TALSuggestedEventView();
            Height = View.HeightRequest;
            // This runs after View is replaced so the new labels bind to the current item.
            View.BindingContext = BindingContext;
        }

        protected static StackLayout CreateRegisterWarningLine()
        {
            var locationLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The label binds to the context's LocalizedRegisterWarning, and long text is cut at
            // the end.
            locationLabel.SetBinding(Label.TextProperty, new Binding("LocalizedRegisterWarning"));

            return new StackLayout
            {
                Children = { locationLabel },
                Orientation = StackOrientation.Horizontal
            };
        }
    }
}
