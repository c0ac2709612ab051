/*
 * Shows one taken exam through a view model and draws a horizontal progress bar. ProgressView
 * keeps its front colour, back colour and progress as bindable properties. Every change, whether
 * set in code or through a binding, passes through a property setter that asks the inner
 * NControlView to redraw. The drawing function reads the current values each time it runs, so the
 * bar always paints the latest state.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public partial class ExamResultView : ContentView
    {
        public ExamResultView(Model.StudentTakenExam exam)
        {
            InitializeComponent();
            // Bindings in this view resolve against this view model wrapping the exam, not against
            // the exam model itself.
            BindingContext = new ExamResultViewModel(exam);
        }
    }

    public class ProgressView : NControl.Abstractions.NControlView
    {


        /// <summary>
        /// The change callback sends a new value back through the CLR property, whose setter
        /// redraws the inner view; BackColor and Progress use the same pattern.
        /// </summary>
        public static BindableProperty FrontColorProperty = BindableProperty.Create(propertyName: "FrontColor",
            returnType: typeof(Color),
            declaringType: typeof(ProgressView),
            defaultValue: Color.Gray,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ProgressView)bindable).FrontColor = (Color)newValue);

        public static BindableProperty BackColorProperty = BindableProperty.Create(propertyName: "BackColor",
            returnType: typeof(Color),
            declaringType: typeof(ProgressView),
            defaultValue: Color.Gray,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ProgressView)bindable).BackColor = (Color)newValue);

        public static BindableProperty ProgressProperty = BindableProperty.Create(propertyName: "Progress",
            returnType: typeof(double),
            declaringType: typeof(ProgressView),
            defaultValue: 0.0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ProgressView)bindable).Progress = (double)newValue);

        public Color FrontColor
        {
            get { return (Color)GetValue(FrontColorProperty); }
            set
            {
                SetValue(FrontColorProperty, value);
                if (_mainView != null)
                {
                    _mainView.Invalidate();
                }
            }
        }

        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set
            {
                SetValue(BackColorProperty, value);
                if (_mainView != null)
                {
                    _mainView.Invalidate();
                }
            }
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set
            {
                SetValue(ProgressProperty, value);
                if (_mainView != null)
                {
                    _mainView.Invalidate();
                }
            }
        }

        private readonly NControl.Abstractions.NControlView _mainView;

        public ProgressView() : base()
        {
            // These run before _mainView is assigned, so the setters only store the colours and
            // their null check skips the redraw.
            FrontColor = EvdevanColors.MainTaintColor;
            BackColor = EvdevanColors.GrayBackgroundColor;

            _mainView = new NControl.Abstractions.NControlView
            {
                DrawingFunction = (canvas, rect) =>
                {
                    // Colours are converted channel by channel on every draw, so the current
                    // FrontColor and BackColor are painted.
                    var myFrontColor = new NGraphics.Color(FrontColor.R, FrontColor.G, FrontColor.B, FrontColor.A);
                    var myBackColor = new NGraphics.Color(BackColor.R, BackColor.G, BackColor.B, BackColor.A);


                    canvas.FillRectangle(rect, myBackColor);

                    // Progress is read as a fraction of the width: 1 keeps the full rectangle in
                    // front colour, 0 leaves only the back colour.
                    var progress = Progress;
                    var leftWidth = rect.Width * (1 - progress);
                    // Inflate trims half of leftWidth from each side and the X shift moves the
                    // result back to the left edge. For example, width 200 and Progress 0.25 give
                    // leftWidth 150, so Inflate makes X+75 and width 50, and X -= 75 puts the
                    // 50-wide front bar at the left.
                    rect.Inflate(-leftWidth/2.0, 0);
                    rect.X -= leftWidth/2.0;

                    canvas.FillRectangle(rect, myFrontColor);
                }
            };

            var grid = new Grid();
            grid.Children.Add(_mainView);
            this.Content = grid;

            this.PropertyChanged += ProgressView_PropertyChanged;
        }

        void ProgressView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // On Android the bar is also redrawn after a size or visibility change, not only after
            // a value change.
            if ("Height".Equals(e.PropertyName) || "Width".Equals(e.PropertyName) || "IsVisible".Equals(e.PropertyName))
            {
                if (Device.OS == TargetPlatform.Android &&
                    _mainView != null)
                {
                    _mainView.Invalidate();
                }
            }
        }
    }
}
