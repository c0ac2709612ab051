/*
 * Turns configuration objects received from the API into the app's own model types and answers
 * date-based questions about that configuration. The two period checks share one helper that
 * parses a start and an end day and tests whether today's local date lies between them, returning
 * false when either string is missing or malformed. The Kalas programme check compares a config
 * timestamp with the one kept on the device. The new-student conversion maps its nested
 * two-language texts through a private helper that keeps nulls as null.
 */
using System;
using System.Globalization;
using System.Linq;
using PriroBex.Core.Model;
using AlbeNor.Model.API;
using AlbeNor.Model.API.NewStudent;

namespace PriroBex.Core.Util
{
    public static class ConfigModelExtensions
    {
        /// <summary>Convert an AuthConfigDTO to an AuthConfig</summary>
        /// <returns>AuthConfig</returns>
        public static AuthConfig ToAuthConfig(this AuthConfigDTO authConfigDto)
        {
            return new AuthConfig
            {
                OAuth2AdfsHost = authConfigDto.OAuth2AdfsHost,
                OAuth2ClientId = authConfigDto.OAuth2ClientId,
                OAuth2Resource = authConfigDto.OAuth2Resource,
                OAuth2CallbackUrl = authConfigDto.OAuth2CallbackUrl,
                IsAdfsWarningEnabled = authConfigDto.IsAdfsWarningEnabled,
                AdfsWarningTextEn = authConfigDto.AdfsWarningTextEn,
                AdfsWarningTextSv = authConfigDto.AdfsWarningTextSv,
                AdfsWarningButtonLabelEn = authConfigDto.AdfsWarningButtonLabelEn,
                AdfsWarningButtonLabelSv = authConfigDto.AdfsWarningButtonLabelSv,
                AdfsWarningButtonUrlEn = authConfigDto.AdfsWarningButtonUrlEn,
                AdfsWarningButtonUrlSv = authConfigDto.AdfsWarningButtonUrlSv
            };
        }

        /// <summary>
        /// A missing NewStudentPeriod passes two nulls to the helper; null strings fail to parse,
        /// so the result is false.
        /// </summary>
        public static bool IsNewStudentPeriod(this ConfigDTO config)
        {
            return IsTodayWithin(config.NewStudentPeriod?.NewStudentStartDate, config.NewStudentPeriod?.NewStudentEndDate);
        }

        /// <summary>
        /// Same as the new-student check but using the Kalas period; a missing period gives false.
        /// </summary>
        public static bool IsKalasPeriod(this ConfigDTO config)
        {
            return IsTodayWithin(config.KalasPeriod?.KalasStartDate, config.KalasPeriod?.KalasEndDate);
        }

        /// <summary>
        /// The programme is downloaded when the device has none, or when the config names a newer one than the
        /// device's copy.
        /// </summary>
        public static bool ShouldDownloadKalasProgram(this ConfigDTO config, DateTime? lastModifiedOnDevice)
        {
            // With nothing on the device the result is true without any parsing. Otherwise a
            // missing or malformed config timestamp gives false, and an equal timestamp also gives
            // false because the comparison is strictly greater.
            DateTime lastModified;
            return lastModifiedOnDevice == null
                || DateTime.TryParseExact(config.KalasConfig?.PdfProgramLastModifiedDate, "yyyy'-'MM'-'dd'T'HH':'mm':'ssK",
                                          CultureInfo.InvariantCulture, DateTimeStyles.None, out lastModified)
                   && lastModified > lastModifiedOnDevice.Value;
        }

        /// <summary>Dates are 'yyyy-MM-dd'; both days are included.</summary>
        private static bool IsTodayWithin(string startDate, string endDate)
        {
            // Parsed days carry a midnight time, and today's local date is also taken at midnight,
            // so a period whose start and end are both today counts as within.
            DateTime start, end;
            return DateTime.TryParseExact(startDate, "yyyy'-'MM'-'dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                && DateTime.TryParseExact(endDate, "yyyy'-'MM'-'dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end)
                && start <= DateTime.Now.Date && DateTime.Now.Date <= end;
        }

        /// <summary>
        /// dto itself must not be null, but any absent list, button or text inside it comes through
        /// as null instead of throwing.
        /// </summary>
        public static NewStudentConfig ToNewStudentConfig(this NewStudentConfDTO dto)
        {
            return new NewStudentConfig
            {
                NewStudentStartDate = dto.NewStudentStartDate,
                NewStudentEndDate = dto.NewStudentEndDate,
                Title = dto.Title.ToLocalizedString(),
                HeaderParagraphs = dto.HeaderParagraphs?.Select(p => p.ToLocalizedString()).ToList(),
                FooterParagraphs = dto.FooterParagraphs?.Select(p => p.ToLocalizedString()).ToList(),
                FooterButton = dto.FooterButton == null ? null : new NewStudentFooterButton
                {
                    Title = dto.FooterButton.Title.ToLocalizedString(),
                    Link = dto.FooterButton.Link.ToLocalizedString()
                },
                CheckboxItems = dto.CheckboxItems?.Select(i => new NewStudentCheckboxItem
                {
                    ID = i.ID,
                    Title = i.Title.ToLocalizedString(),
                    Description = i.Description.ToLocalizedString(),
                    Link = i.Link.ToLocalizedString()
                }).ToList()
            };
        }

        /// <summary>
        /// Being an extension method, this can be called on a null reference, which is how null
        /// titles, descriptions and links above become null without their own checks.
        /// </summary>
        private static LocalizedString ToLocalizedString(this LocalizedStringDTO dto)
        {
            return dto == null ? null : new LocalizedString { sv = dto.sv, en = dto.en };
        }
    }
}
