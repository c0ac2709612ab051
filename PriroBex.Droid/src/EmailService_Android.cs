/*
 * Opens the user's mail app with a prefilled draft through a mailto SENDTO intent wrapped in a
 * chooser. The single-recipient overload forwards to the array version with empty cc and bcc
 * lists.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Text;
using PriroBex.Core.Dependencies;


namespace PriroBex.Droid
{
    public class EmailService_Android : IEmailService
    {
        /// <summary>
        /// Always true because no mail app check is made; the chooser deals with the case where
        /// none exists.
        /// </summary>
        public bool CanSend => true;

        public Task ShowDraftAsync(string subject, string body, bool html, string to, string chooseMailAppTitle)
        {
            return ShowDraftAsync(subject, body, html, new string[] { to }, new string[0], new string[0], chooseMailAppTitle);
        }

        public Task ShowDraftAsync(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, string chooseMailAppTitle)
        {
            // The first recipient also goes into the mailto Uri; an empty array gives an empty
            // address there.
            var firstTo = to.Length > 0 ? to[0] : "";

            var email = new Intent(Intent.ActionSendto, Android.Net.Uri.FromParts("mailto", firstTo, null));

            email.PutExtra(Intent.ExtraEmail, to);
            if (cc != null && cc.Length > 0)
            {
                email.PutExtra(Intent.ExtraCc, cc);
            }
            if (bcc != null && bcc.Length > 0)
            {
                email.PutExtra(Intent.ExtraBcc, bcc);
            }
            email.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);

            if (html)
            {
                // HTML bodies are converted to styled text, while a null plain body becomes an
                // empty string.
                email.PutExtra(Intent.ExtraText, Html.FromHtml(body));
            }
            else
            {
                email.PutExtra(Intent.ExtraText, body ?? string.Empty);
            }

            // The returned task completes as soon as the chooser starts, not when the mail is
            // sent.
            Xamarin.Forms.Forms.Context.StartActivity(Android.Content.Intent.CreateChooser(email, chooseMailAppTitle));

            // Make it awaitable
            return Task.FromResult(0);
        }
    }
}
