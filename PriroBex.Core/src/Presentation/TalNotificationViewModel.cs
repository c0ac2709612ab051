/*
 * Builds the banner for exam registration notifications from a TALNotifications object and a
 * reference day. The constructor scans the notifications once and keeps the event with the nearest
 * registration end date that is today or later, together with its day count. Text and colors are
 * then derived from that count and from the total number of notifications: one or two days left
 * uses dark orange, otherwise turquoise. The Android background uses a slightly darker shade.
 */
using System;
using System.Globalization;
using System.Linq;
using PriroBex.Core.Model;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class TalNotificationViewModel
    {
        /// <summary>
        /// Both colors are derived per instance by setting the luminosity of base palette colors.
        /// </summary>
        private readonly Color ImportantColor = EvdevanColors.EVDEVAN_PRIMARY_TURQUOISE.WithLuminosity(0.30);
        private readonly Color VeryImportantColor = Color.DarkOrange.WithLuminosity(0.45);

        public TALNotifications TalNotification { get; }

        public TalNotificationViewModel(TALNotifications talNotification, DateTime today)
        {
            
            this.TalNotification = talNotification;

            TALEvent closestEvent = null;
            // int.MaxValue serves as the count when no notification has a usable end date.
            var dayCount = int.MaxValue;
            if (talNotification?.Notifications != null)
            {
                foreach (var talEvent in talNotification?.Notifications)
                {
                    // Only an exact yyyyMMdd string parses; any other format is skipped without
                    // error.
                    var hasRegEndDate = DateTime.TryParseExact(
                        talEvent.RegistrationEndDate,
                        "yyyyMMdd",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out DateTime regEndDate);
                    if (hasRegEndDate)
                    {
                        // The difference is measured from the end date's midnight to today; if
                        // today has a time of day the result is fractional and the int cast drops
                        // the fraction.
                        double days = (regEndDate.Date - today).TotalDays;
                        // Past end dates are ignored, and the strict comparison keeps the first of
                        // several events with the same count.
                        if (days >= 0)
                        {
                            if (days < dayCount)
                            {
                                dayCount = (int) days;
                                closestEvent = talEvent;
                            }
                        }
                    }
                }
            }

            this.ClosestEndRegEvent = closestEvent;
            this.ClosestEndRegDayCount = dayCount;
        }

        public bool HasNotification => NotificationCount > 0;

        public TALEvent ClosestEndRegEvent { get; private set; }

        public int ClosestEndRegDayCount { get; private set; }

        public int NotificationCount => this.TalNotification?.Notifications?.Count ?? 0;

        public Color NotificationTextColor
        {
            get
            {
                // Casting to long before adding 1 keeps int.MaxValue from overflowing; with no
                // qualifying event the result is huge and the turquoise color is used.
                var days = (long)ClosestEndRegDayCount+1;

                // The count plus one is at most 2 only for end dates today or tomorrow, which get
                // dark orange.
                if (days <= 2)
                {
                    // very important (1-2 days till closest end reg exam)
                    return VeryImportantColor;
                }

                // important (3 and above days till closest end reg exam)
                return ImportantColor;
            }
        }

        public Color NotificationBackgroundColor
        {
            get
            {
                // The same threshold as the text color picks the pale background shade.
                var days = (long)ClosestEndRegDayCount+1;

                if (days <= 2)
                {
                    // Important TAL notification
                    if (Device.RuntimePlatform == "Android")
                    {
                        // Tweak it a bit...
                        return VeryImportantColor.WithLuminosity(0.95);
                    }
                    return VeryImportantColor.WithLuminosity(0.98);
                }

                return ImportantColor.WithLuminosity(0.95);
            }
        }

        public string NotificationText
        {
            get
            {
                string notificationText = "";

                if (this.NotificationCount > 0)
                {
                    if (this.NotificationCount == 1)
                    {
                        // With exactly one notification, the exam is named by the first entry's
                        // course and test codes.
                        var notification = this.TalNotification.Notifications.First();

                        var exam = $"{notification.CourseCode}/{notification.TestCode}";

                        if (ClosestEndRegDayCount == 0)
                        {
                            notificationText = string.Format(PriroBexResources.Message_TalNotificationOneExamLastRegisterTodayFormat, exam);
                        }
                        else
                        {
                            // The displayed number is the day count plus one: an end date one day
                            // after today has count 1 and shows 2.
                            notificationText = string.Format(PriroBexResources.Message_TalNotificationOneExamLastRegisterXDaysFormat, exam, ClosestEndRegDayCount+1);
                        }
                    }
                    else
                    {
                        if (this.ClosestEndRegDayCount == 0)
                        {
                            // With several notifications, the text shows how many there are rather
                            // than naming an exam.
                            notificationText = string.Format(PriroBexResources.Message_TalNotificationManyExamsLastRegisterTodayFormat,  NotificationCount);
                        }
                        else
                        {
                            notificationText = string.Format(PriroBexResources.Message_TalNotificationManyExamsLastRegisterXDaysFormat, NotificationCount, ClosestEndRegDayCount+1);
                        }
                    }
                }

                return notificationText;
            }
        }
    }
}
