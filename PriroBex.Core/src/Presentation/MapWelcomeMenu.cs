/*
 * Shows a translucent panel that lists every campus as a tappable row and reports the user's pick
 * through CampusSelected. In popup mode it also has a decline button, which reports a null campus.
 * The constructor builds the whole view tree once and starts both the control and its separate
 * backdrop hidden and fully transparent. ShowAsync and HideAsync fade the two together and record
 * the state in a shared flag that ToggleShowHideAsync reads. The panel's background is drawn on an
 * NGraphics canvas whose color comes from FillColor, and every change to FillColor triggers a
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using NGraphics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Color = Xamarin.Forms.Color;
using Page = Xamarin.Forms.Page;

namespace PriroBex.Core.Presentation
{
    public class MapWelcomeMenu : NControl.Abstractions.NControlView
    {
        public event EventHandler<CampusSelectedEventArgs> CampusSelected;

        /// <summary>
        /// The change callback sends a bound value through the FillColor setter so the canvas is
        /// redrawn. The second SetValue carries the same value, so it does not raise the callback
        /// again.
        /// </summary>
        public static BindableProperty FillColorProperty = BindableProperty.Create("FillColor", typeof(Color), typeof(MapWelcomeMenu), Color.Gray, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((MapWelcomeMenu)bindable).FillColor = (Color)newValue);


        private readonly NControl.Abstractions.NControlView _WelcomeMenu;
        private readonly List<GeoCampus> _CampusList;
        /// <summary>
        /// The backdrop is supplied by the caller, and this control only toggles its visibility and
        /// opacity in step with its own.
        /// </summary>
        private readonly View _Background;


        /// <summary>
        /// Read only in ShowAsync, and only when not a popup, to get the iOS safe-area insets.
        /// </summary>
        Page ParentPage { get; }
        /// <summary>
        /// Chooses the prompt text, adds the decline button and skips the safe-area padding.
        /// </summary>
        bool IsPopup { get; }

        public MapWelcomeMenu(View background, Page parentPage, bool popup = false)
        {
            ParentPage = parentPage;
            IsPopup = popup;
            // Runs before _WelcomeMenu is created, so the setter's null-conditional Invalidate
            // skips the redraw here.
            FillColor = Color.White;
            // Starts transparent and invisible so the first ShowAsync fades in from zero.
            Opacity = 0.0;
            _CampusList = GeoCampus.AllCampus.ToList();
            _Background = background;
            _Background.IsVisible = false;

            IsVisible = false;

            _WelcomeMenu = new NControl.Abstractions.NControlView
            {
                DrawingFunction = (canvas, rect) =>
                {
                    // FillColor is read on every draw, so calling Invalidate is enough to pick up
                    // a new color.
                    var fillColor = new NGraphics.Color(FillColor.R, FillColor.G, FillColor.B, FillColor.A);
                    // The whole area is first filled with black at 12% alpha. The shrunk and
                    // shifted rectangle painted over it leaves part of that black showing as a
                    // thin edge, wider on the left and bottom.
                    canvas.FillRectangle(rect, Colors.Black.WithAlpha(0.12));

                    rect.Inflate(new NGraphics.Size(-0.5, -0.5));
                    rect.X += 0.5;
                    rect.Y -= 0.5;

                    canvas.FillRectangle(rect, fillColor);
                },
            };
            // This opacity applies on top of FillColor's own alpha, so even a white fill leaves
            // the panel slightly see-through.
            _WelcomeMenu.Opacity = 0.9;


            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Text = popup ? PriroBexResources.Map_Message_DoYouWantToJumpToCampus : PriroBexResources.Map_Label_ToJumpToCampus
            };

            var labelLayout = new StackLayout
            {
                Padding = new Thickness(16, 4),
                Children = { label }
                
            };

            // This button is added to the layout only in popup mode.
            var button = UiUtil.CreateMediumButton(PriroBexResources.Action_NoThanks);
            button.HorizontalOptions = LayoutOptions.End;
            button.Clicked += (sender, e) =>
            {
                // The button is disabled only while the synchronous handlers run, which blocks a
                // repeat click from inside them. The null campus marks the decline.
                button.IsEnabled = false;
                DidSelectCampus(null);
                button.IsEnabled = true;
            };
            var cancelButtonLayout = new StackLayout
            {
                Padding = new Thickness(16, 4),
                Children = { button }
            };

            var campusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 8,
                Padding = new Thickness(0, 8),
                Children = { labelLayout }
            };

            // One row is built per campus, once, from the list copied at construction.
            foreach (var campus in _CampusList)
            {
                campusLayout.Children.Add(CreateViewForCampus(campus));
            }
            if (popup)
            {
                campusLayout.Children.Add(cancelButtonLayout);
            }

            campusLayout.GestureRecognizers.Add(new TapGestureRecognizer());
            campusLayout.InputTransparent = false;

            // Container trick.
            var container = new Grid();
            // A Grid with no row or column definitions puts both children in the same cell, so the
            // drawn panel lies underneath the rows.
            container.Children.Add(_WelcomeMenu);
            container.Children.Add(campusLayout);

            Content = container;
        }

        protected View CreateViewForCampus(GeoCampus campus)
        {
            var name = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 16,
                Text = campus.LocalizedName
            };

            var line = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 16,
                Children = { name }
            };

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(16, 4),
                Children = { line }
            };

            // The recognizer sits on the padded outer layout, so the whole row is the tap target,
            // while only the inner line fades.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (sender, e) =>
            {
                // The quick fade-out finishes before the event is raised, and the slow fade-in
                // starts only after the handlers return, so the flash lasts at least 690 ms.
                await line.FadeTo(0, 90);
                DidSelectCampus(campus);
                await line.FadeTo(1, 600, Easing.CubicOut);
            };
            layout.GestureRecognizers.Add(tapGesture);

            return layout;
        }


        /// <summary>
        /// Raises CampusSelected with the chosen campus, or with null from the decline button.
        /// Nothing is raised when there are no subscribers.
        /// </summary>
        protected virtual void DidSelectCampus(GeoCampus campus)
        {
            if (CampusSelected != null)
            {
                var args = new CampusSelectedEventArgs()
                {
                    SelectedCampus = campus
                };
                CampusSelected(this, args);
            }
        }


        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set
            {
                SetValue(FillColorProperty, value);
                _WelcomeMenu?.Invalidate();
            }
        }


        /// <summary>
        /// Set at the start of ShowAsync and HideAsync rather than after the fade, so a
        /// ToggleShowHideAsync call made mid-animation reverses it.
        /// </summary>
        bool showing;

        const uint ShowHideDuration = 250;


        public async Task ToggleShowHideAsync()
        {
            if (showing)
            {
                await HideAsync();
            }
            else
            {
                await ShowAsync();
            }
        }

        public async Task ShowAsync()
        {
            if (!IsPopup)
            {
                // Only the right inset is used. For example, an inset of 44 gives a right padding
                // of 44, and a later show with no inset clears padding left over from before.
                var insets = ParentPage.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();

                if (insets.Right > 0)
                {
                    Padding = new Thickness(0, 0, insets.Right, 0);
                }
                else if (Padding.Right > 0)
                {
                    Padding = new Thickness();
                }
            }

            showing = true;
            InputTransparent = false;
            _Background.IsVisible = true;
            IsVisible = true;

            if (Device.OS == TargetPlatform.iOS)
            {
                _WelcomeMenu.Invalidate();
            }

            // Stopping any running fade keeps a half-finished hide from competing with the new
            // fade-in.
            this.CancelAnimations();
            _Background.CancelAnimations();

            // Both fades start before either is awaited, so they run together and the method
            // returns after about 250 ms.
            var showingTask = this.FadeTo(1.0, ShowHideDuration, Easing.CubicOut);
            var showingTaskBg = _Background.FadeTo(1.0, ShowHideDuration, Easing.CubicOut);

            await showingTask;
            await showingTaskBg;
        }

        public async Task HideAsync()
        {
            showing = false;
            // Input passes through at once, so taps reach what lies beneath during the fade, while
            // visibility is cleared only after both fades end.
            InputTransparent = true;

            this.CancelAnimations();
            _Background.CancelAnimations();

            var hidingTask = this.FadeTo(0.0, ShowHideDuration, Easing.CubicOut);
            // The backdrop fades out in half the panel's time.
            var hidingTaskBg = _Background.FadeTo(0, 125, Easing.CubicOut);

            var cancelled = await hidingTask;
            cancelled |= await hidingTaskBg;

            if (cancelled)
            {
                return;
            }

            _Background.IsVisible = false;
            IsVisible = false;
        }


    }
}
