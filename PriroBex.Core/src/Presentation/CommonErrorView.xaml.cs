using System;
using Xamarin.Forms;
using System.Linq;

namespace PriroBex.Core.Presentation
{
    public partial class CommonErrorView : ContentView
    {
        #region Fields

        private Button _ExtraButton;

        #endregion


        #region Constructor

        public CommonErrorView()
        {
            InitializeComponent();

            var tryAgainButton = new Button { Text = PriroBexResources.Action_TryAgain, HorizontalOptions = LayoutOptions.Center, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) };
            if (Device.RuntimePlatform == "Android")
            {
                tryAgainButton.Padding = new Thickness(8, 0);
            }

            tryAgainButton.Clicked += async (sender, e) =>
            {
                tryAgainButton.IsEnabled = false;
                if (RetryButtonClickedAsync != null)
                {
                    await RetryButtonClickedAsync();
                }
                tryAgainButton.IsEnabled = true;
            };
            _ErrorViewTryAgainButtonLayout.Children.Add(tryAgainButton);
        }


        #endregion


        #region Public Properties

        public Func<System.Threading.Tasks.Task> RetryButtonClickedAsync { get; set; }
        public Func<System.Threading.Tasks.Task> ExtraButtonClickedAsync { get; set; }

        public Label ErrorLabel
        {
            get { return _ErrorViewLayoutErrorLabel; }
        }

        public Label ExtraErrorLabel
        {
            get { return _ErrorViewLayoutExtraErrorLabel; }
        }

        /// <summary>
        /// Extra text below the error label
        /// </summary>
        public string ExtraErrorLabelText
        {
            get
            {
                return ExtraErrorLabel.Text;
            }
            set
            {
                ExtraErrorLabel.Text = value;
                _ErrorViewLayoutExtraLayout.IsVisible = !string.IsNullOrEmpty(ExtraErrorLabelText) || !string.IsNullOrEmpty(ExtraButtonText);
            }
        }

        /// <summary>
        /// The button should only be crated when it is used - this is to save space
        /// To use this class's ExtraButtonText set and ExtraButtonClickedAsync for the button to be shown
        /// </summary>
        Button ExtraButton
        {
            get
            {
                if (_ExtraButton == null)
                {
                    var extraButton = new Button { HorizontalOptions = LayoutOptions.Center, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) };
                    if (Device.RuntimePlatform == "Android")
                    {
                        extraButton.Padding = new Thickness(8, 0);
                    }

                    extraButton.Clicked += async (sender, e) =>
                    {
                        extraButton.IsEnabled = false;
                        if (ExtraButtonClickedAsync != null)
                        {
                            await ExtraButtonClickedAsync();
                        }
                        extraButton.IsEnabled = true;
                    };
                    _ExtraButton = extraButton;
                    _ErrorViewExtraButtonLayout.Children.Add(extraButton);
                }
                return _ExtraButton;
            }
        }

        /// <summary>
        /// The TextSize of the ExtraButton.
        /// If this is used before the other ExtraButton attributes are used, the button will still not be visible for the user.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double ExtraButtonTextSize
        {
            get
            {
                return ExtraButton.FontSize;
            }
            set 
            {
                ExtraButton.FontSize = value;
            }
        }

        /// <summary>
        /// The text of the ExtraButton
        /// To use this class's ExtraButtonText set and ExtraButtonClickedAsync for the button to be shown
        /// </summary>
        public string ExtraButtonText
        {
            get
            {
                if (_ErrorViewExtraButtonLayout.Children.Count > 0)
                {
                    return ((Button)_ErrorViewExtraButtonLayout.Children.ElementAt(0)).Text;
                }
                return null;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ExtraButton.Text = value;
                }
                else
                {
                    ExtraButton.Text = "";
                }
                _ErrorViewLayoutExtraLayout.IsVisible = !string.IsNullOrEmpty(ExtraErrorLabelText) || !string.IsNullOrEmpty(ExtraButtonText);
            }
        }

        #endregion
    }
}
