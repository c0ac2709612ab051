/*
 * Chooses between Swedish and English text from the two-letter language name of the culture
 * reported by the localization service. The service is queried afresh on every call, so a change
 * of language is picked up at once. Swedish is chosen only for "sv", and every other language
 * falls to the English variant. Format wraps string.Format so that bad localized format strings
 * are logged as warnings instead of thrown, and GetLocalizedString applies the same
 * Swedish-or-English choice to TalMessage objects.
 */
using System;

using PriroBex.Core.Service;

using Xamarin.Forms;

namespace PriroBex.Core.Util
{
	public static class LocUtil
	{
		public static bool IsSwedish {
			get {
				String lang = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo().TwoLetterISOLanguageName;
				return "sv".Equals(lang);
			}
		}

		/// <summary>
		/// IsSwedish and IsEnglish can both be false, for example when the language is "de".
		/// </summary>
		public static bool IsEnglish {
			get {
				String lang = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo().TwoLetterISOLanguageName;
				return "en".Equals(lang);
			}
		}

        /// <summary>
        /// Return a string depending on current language settings.
        /// </summary>
        public static string LocaleString(string stringSv, string stringEn)
        {
            String lang = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo().TwoLetterISOLanguageName;

            if ("sv".Equals(lang))
            {
                return stringSv;
            }
            else
            {
                // Any language other than "sv" lands here, so a device set to "fi" still gets the
                // English text.
                return stringEn;
            }
        }

        /// <summary>
        /// Return an array of string depending on current language settings.
        /// </summary>
        public static string[] LocaleStrings(string[] stringsSv, string[] stringsEn)
        {
            String lang = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo().TwoLetterISOLanguageName;

            if ("sv".Equals(lang))
            {
                // The array passed in is returned as it is, so a caller that changes its elements
                // changes them for every holder of that array.
                return stringsSv;
            }
            else
            {
                return stringsEn;
            }
        }

        /// <summary>
        /// Format string with provided arguments.
        /// It does not trow exceptions, and fallback to the given format
        /// string if it fails to format.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            try
            {
                // A FormatException arises when a placeholder index exceeds the arguments. For
                // example, Format("{0} of {1}", 3) logs a warning and returns "{0} of {1}"
                // unchanged.
                return string.Format(format, args);
            }
            catch (System.FormatException)
            {
                Dependencies.ILogService ls = ServiceFactory.Instance.LogService;
                ls.WLog("Failed to format localized message, format='" + format + "', #args=" + args.Length, Dependencies.LogTag.GENERAL);
            }
            catch (System.ArgumentNullException)
            {
                Dependencies.ILogService ls = ServiceFactory.Instance.LogService;
                // The value returned below is the four-letter text "null", not a null reference.
                ls.WLog("Failed to format localized message, format was null.", Dependencies.LogTag.GENERAL);

                // since format was null just return 'null'.
                return "null";
            }

            // On exception just return the given format.
            return format;
        }
        
        /// <summary>
        /// Get the localized string for a TalMessage (which has two versions, one Swedish and one English).
        /// Return the localization that match the current locale. If the given TalMessage is null, return null.
        /// </summary>
        public static string GetLocalizedString(this AlbeNor.Model.API.TAL.TalMessage talMessage)
        {
            // This is an extension method, so it can be called on a null reference; that case
            // returns null instead of throwing.
            if (talMessage == null) {
                return null;
            }

            // The chosen member is returned as it is, so a message whose Sv or En is null yields
            // null for that language.
            return LocaleString(talMessage.Sv, talMessage.En);
        }
	}
}
