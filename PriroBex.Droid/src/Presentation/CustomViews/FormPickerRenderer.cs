/*
 * Shows a FormPicker's selected item on one line, ends it with an ellipsis when it is too long,
 * and aligns it by the picker's HorizontalTextAlignment.
 */
using Android.Content;
using PriroBex.Core.Presentation.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PriroBex.Droid.Presentation.CustomViews
{
    public class FormPickerRenderer : PickerRenderer
	{
		public FormPickerRenderer (Context context) : base (context)
		{}

		protected override void OnElementChanged (ElementChangedEventArgs<Picker> args)
		{
			base.OnElementChanged (args);
			if ((Control != null) && (args.NewElement != null))
			{

				var txtView = Control;
							// Right alignment is the default; the switch below replaces it for
							// Start and Center and sets it again for End.
							txtView.Gravity = Android.Views.GravityFlags.Right;
				txtView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
				txtView.SetSingleLine();
				if (args.NewElement != null)
				{
                    // The cast throws if the attached element is not a FormPicker.
                    switch (((FormPicker)args.NewElement).HorizontalTextAlignment)
					{
						case TextAlignment.Start:
							{
								txtView.Gravity = Android.Views.GravityFlags.Left;
								break;
							}
						case TextAlignment.Center:
							{
								txtView.Gravity = Android.Views.GravityFlags.Center;
								break;
							}
						case TextAlignment.End:
							{
								txtView.Gravity = Android.Views.GravityFlags.Right;
								break;
							}
					}
				}
			}

		}

	}
}
