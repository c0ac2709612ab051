/*
 * One news item, carrying paired Sv and En text for subject, body, links and detailed body, plus
 * three date strings and display flags.
 */
namespace AlbeNor.Model.API.News
{
    public class NewsDTO
    {
        /// <summary>
        /// Same pattern as the log timestamp: four-digit year through seconds with a zone
        /// designator, and no fractional seconds.
        /// </summary>
        public const string NewsDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ssK";

        public string Guid { get; set; }
        public NewsImportanceLevel Importance { get; set; }
        /// <summary>
        /// Dates are strings, so any parsing and comparison of the created, not-before and expiry
        /// values happens outside this type.
        /// </summary>
        public string CreatedDateString { get; set; }
        public string NotBeforeDateString { get; set; }
        public string ExpiresDateString { get; set; }
        public string SubjectSv { get; set; }
        public string SubjectEn { get; set; }
        public string BodySv { get; set; }
        public string BodyEn { get; set; }
        public string LinkSv { get; set; }
        public string LinkEn { get; set; }
        public string LinkTitleSv { get; set; }
        public string LinkTitleEn { get; set; }
        public string DetailedBodySv { get; set; }
        public string DetailedBodyEn { get; set; }
        public string LinkDetailedTitleSv { get; set; }
        public string LinkDetailedTitleEn { get; set; }
        /// <summary>
        /// Initializers give new instances non-notification, non-overriding and dismissable
        /// defaults until something sets them.
        /// </summary>
        public bool IsNotification { get; set; } = false;
        public bool IsOverrideNotificationSettings { get; set; } = false;
        public bool IsDismissable { get; set; } = true;
    }
}
