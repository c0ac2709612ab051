/*
 * Shows a modal page whose body is one configured info text, chosen through LocUtil.LocaleString
 * from two config strings and split on "|" into one wrapping label per segment. A button below it
 * turns off the user preference for showing this page and then closes the modal.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evdevan.Campusbuss.Model;

using PriroBex.Core.Util;


namespace PriroBex.Core.Presentation
{
  public partial class CampusbussV2NewInfoPage : ModalPageBase
  {
    public CampusbussV2NewInfoPage() : base(true)
    {
      InitializeComponent();

      var config = Service.ServiceFactory.Instance.ConfigService.GetCampusbussV2Config();
      // A missing config yields null arguments, and the ?? "" fallback keeps Split from failing;
      // empty text still produces one empty label.
      var text = LocUtil.LocaleString(config?.NewCampusbussInfoSv, config?.NewCampusbussInfoEn) ?? "";
      // StringSplitOptions.None keeps empty segments, so "a||b" gives three labels, the middle one
      // blank.
      var lines = text.Split(new[] { "|" }, StringSplitOptions.None);

      foreach (var line in lines) {
        _InfoLinesLayout.Children.Add(new Label {
          Text = line,
          TextColor = EvdevanColors.BlackTextColor,
          LineBreakMode = LineBreakMode.WordWrap,
          FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
        });
      }

      var okButton = UiUtil.CreateLargeButton(PriroBexResources.Action_DontShowThisAgain);
      okButton.Clicked += async (sender, e) => {
        // The button is disabled while the preference is written, so repeated taps in that moment
        // are ignored; the page closes only after it is re-enabled.
        okButton.IsEnabled = false;
        Service.ServiceFactory.Instance.UserPreferencesService.SetShowNewCampusbussInfoPage(false);
        okButton.IsEnabled = true;
        await CloseAsync();
      };
      _ButtonLayout.Children.Add(okButton);
    }
  }
}
