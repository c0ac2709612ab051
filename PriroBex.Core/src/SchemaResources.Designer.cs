#pragma warning disable 1591

namespace PriroBex.Core {
    using System;
    using System.Reflection;
    
    
    /// <summary>
    ///   Class to access scheduleresources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    class SchemaResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SchemaResources() {
        }

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan )) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PriroBex.Core.SchemaResources", typeof(SchemaResources).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

		/// <summary>
		///   Looks up a localized string similar to Edit my courses and groups.
		/// </summary>
		internal static string Action_EditCoursesAndGroups {
		  get {
			return ResourceManager.GetString("Action_EditCoursesAndGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Sync Schedule Manually.
		/// </summary>
		internal static string Action_EmailSubscribeGoogleCalendarInfo {
		  get {
			return ResourceManager.GetString("Action_EmailSubscribeGoogleCalendarInfo", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Open Google Calendar.
		/// </summary>
		internal static string Action_ToGoogleCalendar {
		  get {
			return ResourceManager.GetString("Action_ToGoogleCalendar", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Go to time table.
		/// </summary>
		internal static string Action_ToSchedule {
		  get {
			return ResourceManager.GetString("Action_ToSchedule", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Sync calendar.
		/// </summary>
		internal static string Action_SubscribeSchedule {
		  get {
			return ResourceManager.GetString("Action_SubscribeSchedule", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Sync in Google Calendar.
		/// </summary>
		internal static string Action_SubscribeScheduleToGoogleCalendar {
		  get {
			return ResourceManager.GetString("Action_SubscribeScheduleToGoogleCalendar", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to  Week {0} | {1}.
		/// </summary>
		internal static string Format_SchemaWeekPeriodFormat {
		  get {
			return ResourceManager.GetString("Format_SchemaWeekPeriodFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to {2}, week {0} | {1}.
		/// </summary>
		internal static string Format_SchemaWeekAndYearPeriodFormat {
		  get {
			return ResourceManager.GetString("Format_SchemaWeekAndYearPeriodFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Building schedule. Please wait.
		/// </summary>
		internal static string Label_BuildingSchedulePleaseWait {
		  get {
			return ResourceManager.GetString("Label_BuildingSchedulePleaseWait", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Select all courses.
		/// </summary>
		internal static string Label_ChooseAllCourses {
		  get {
			return ResourceManager.GetString("Label_ChooseAllCourses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Select all groups.
		/// </summary>
		internal static string Label_ChooseAllGroups {
		  get {
			return ResourceManager.GetString("Label_ChooseAllGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Courses.
		/// </summary>
		internal static string Label_ChooseCourse {
		  get {
			return ResourceManager.GetString("Label_ChooseCourse", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Courses.
		/// </summary>
		internal static string Label_ChooseCourses {
		  get {
			return ResourceManager.GetString("Label_ChooseCourses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Groups.
		/// </summary>
		internal static string Label_ChooseGroup {
		  get {
			return ResourceManager.GetString("Label_ChooseGroup", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Groups.
		/// </summary>
		internal static string Label_ChooseGroups {
		  get {
			return ResourceManager.GetString("Label_ChooseGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Courses.
		/// </summary>
		internal static string Label_Courses {
		  get {
			return ResourceManager.GetString("Label_Courses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Course information.
		/// </summary>
		internal static string Label_CourseInformation {
		  get {
			return ResourceManager.GetString("Label_CourseInformation", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Site: {0}.
		/// </summary>
		internal static string Label_CourseInformation_CampusFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CampusFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to {0} ({3}), {1}, {2}.
		/// </summary>
		internal static string Label_CourseInformation_CourseTimeFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CourseTimeFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Daytime.
		/// </summary>
		internal static string Label_CourseInformation_CourseTime_DAG {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CourseTime_DAG", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Evening.
		/// </summary>
		internal static string Label_CourseInformation_CourseTime_KVA {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CourseTime_KVA", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Night.
		/// </summary>
		internal static string Label_CourseInformation_CourseTime_BLA {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CourseTime_BLA", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Weekend.
		/// </summary>
		internal static string Label_CourseInformation_CourseTime_EFT {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CourseTime_EFT", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Morning nights.
		/// </summary>
		internal static string Label_CourseInformation_CourseTime_VSL {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_CourseTime_VSL", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to  Preriod {0}.
		/// </summary>
		internal static string Label_CourseInformation_PeriodFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_PeriodFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to  Semester {0}.
		/// </summary>
		internal static string Label_CourseInformation_SemesterOrderFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_SemesterOrderFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to  Study pace: {0}%.
		/// </summary>
		internal static string Label_CourseInformation_StudyPaceFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_StudyPaceFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to  Teaching form: {0}.
		/// </summary>
		internal static string Label_CourseInformation_TeachingFormFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_TeachingFormFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Lecture.
		/// </summary>
		internal static string Label_CourseInformation_TeachingForm_NML {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_TeachingForm_NML", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Distance.
		/// </summary>
		internal static string Label_CourseInformation_TeachingForm_DST {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_TeachingForm_DST", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Group work in other time.
		/// </summary>
		internal static string Label_CourseInformation_TeachingForm_ITD {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_TeachingForm_ITD", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to  Turn: {0}.
		/// </summary>
		internal static string Label_CourseInformation_TurnFormat {
		  get {
			return ResourceManager.GetString("Label_CourseInformation_TurnFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Search course.
		/// </summary>
		internal static string Label_CoursesSearchPlaceholder {
		  get {
			return ResourceManager.GetString("Label_CoursesSearchPlaceholder", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Groups.
		/// </summary>
		internal static string Label_Groups {
		  get {
			return ResourceManager.GetString("Label_Groups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Group information.
		/// </summary>
		internal static string Label_GroupInformation {
		  get {
			return ResourceManager.GetString("Label_GroupInformation", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Search group .
		/// </summary>
		internal static string Label_GroupsSearchPlaceholder {
		  get {
			return ResourceManager.GetString("Label_GroupsSearchPlaceholder", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Edit courses.
		/// </summary>
		internal static string Label_HelpTitle {
		  get {
			return ResourceManager.GetString("Label_HelpTitle", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Time table.
		/// </summary>
		internal static string Label_Schedule {
		  get {
			return ResourceManager.GetString("Label_Schedule", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Search for courses.
		/// </summary>
		internal static string Label_SearchForCourses {
		  get {
			return ResourceManager.GetString("Label_SearchForCourses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Search for groups.
		/// </summary>
		internal static string Label_SearchForGroups {
		  get {
			return ResourceManager.GetString("Label_SearchForGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Sync schedule to calendar.
		/// </summary>
		internal static string Label_SubscribeToSchedule {
		  get {
			return ResourceManager.GetString("Label_SubscribeToSchedule", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Now.
		/// </summary>
		internal static string Label_ScheduleEventTimeDiffOngoing {
		  get {
			return ResourceManager.GetString("Label_ScheduleEventTimeDiffOngoing", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to In {0} {0, plural, one { minutes} few { minutes} many { minutes} other { minutes}}.
		/// </summary>
		internal static string Label_ScheduleEventTimeDiffMinutesFormat {
		  get {
			return ResourceManager.GetString("Label_ScheduleEventTimeDiffMinutesFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to In {0} { hours {0, plural, one { hour} few { hours} many { hours} other { hours}} }and in {1} { minutes {1, plural, one { minutes} few { minutes} many { minutes} other { minutes}} }.
		/// </summary>
		internal static string Label_ScheduleEventTimeDiffHoursMinutesFormat {
		  get {
			return ResourceManager.GetString("Label_ScheduleEventTimeDiffHoursMinutesFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Tomorrow.
		/// </summary>
		internal static string Label_ScheduleEventTimeDiffTomorrow {
		  get {
			return ResourceManager.GetString("Label_ScheduleEventTimeDiffTomorrow", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to In {0} { days {0, plural, one { days} few { day} many { day} other { day}} }.
		/// </summary>
		internal static string Label_ScheduleEventTimeDiffDaysFormat {
		  get {
			return ResourceManager.GetString("Label_ScheduleEventTimeDiffDaysFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Show timetable on home screen.
		/// </summary>
		internal static string Label_ShowScheduleOnHomePage {
		  get {
			return ResourceManager.GetString("Label_ShowScheduleOnHomePage", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Could not find Schedule, please try again later.
		/// </summary>
		internal static string Error_UnavailableScheduleProxy {
		  get {
			return ResourceManager.GetString("Error_UnavailableScheduleProxy", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to An unknown error occurred while starting schedule sync.
		/// </summary>
		internal static string Error_UnavailableScheduleProxyUnknownError {
		  get {
			return ResourceManager.GetString("Error_UnavailableScheduleProxyUnknownError", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Could not find Schedule service, please try again later..
		/// </summary>
		internal static string Error_UnavailableScheduleProxyDialog {
		  get {
			return ResourceManager.GetString("Error_UnavailableScheduleProxyDialog", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to An unknown error occurred while starting schedule sync..
		/// </summary>
		internal static string Error_UnavailableScheduleProxyUnknownErrorDialog {
		  get {
			return ResourceManager.GetString("Error_UnavailableScheduleProxyUnknownErrorDialog", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Could not find calendar, please try again later.
		/// </summary>
		internal static string Error_UnexpectedNullSubscriptionLink {
		  get {
			return ResourceManager.GetString("Error_UnexpectedNullSubscriptionLink", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Could not save filtering criteria, please try again later.
		/// </summary>
		internal static string Error_WhileSavingCriteria {
		  get {
			return ResourceManager.GetString("Error_WhileSavingCriteria", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Could not save filtering criteria or create subscription, please try again later.
		/// </summary>
		internal static string Error_WhileSavingCriteriaAndCreatingSubscription {
		  get {
			return ResourceManager.GetString("Error_WhileSavingCriteriaAndCreatingSubscription", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to An error occurred while fetching your schedule data, please try again later.
		/// </summary>
		internal static string Error_WhileFetchingScheduleData {
		  get {
			return ResourceManager.GetString("Error_WhileFetchingScheduleData", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to To see information about the course, please choose a course from the list above.
		/// </summary>
		internal static string Message_CourseInformation_ChooseCourseWithoutGroups {
		  get {
			return ResourceManager.GetString("Message_CourseInformation_ChooseCourseWithoutGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Please, also select any group to see more details about the course.
		/// </summary>
		internal static string Message_CourseInformation_ChooseCourseWithGroups {
		  get {
			return ResourceManager.GetString("Message_CourseInformation_ChooseCourseWithGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Choose a course!.
		/// </summary>
		internal static string Message_CourseInformation_CourseHasNoBookingsFromSearch {
		  get {
			return ResourceManager.GetString("Message_CourseInformation_CourseHasNoBookingsFromSearch", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to {0} ({1}) has no bookings..
		/// </summary>
		internal static string Message_CourseInformation_CourseHasNoBookings {
		  get {
			return ResourceManager.GetString("Message_CourseInformation_CourseHasNoBookings", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to No course found, please try again with another search for .
		/// </summary>
		internal static string Message_CoursesSearchNoSearchResultMessage {
		  get {
			return ResourceManager.GetString("Message_CoursesSearchNoSearchResultMessage", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to An error occurred while loading the search results, please try again later..
		/// </summary>
		internal static string Message_CoursesSearchError {
		  get {
			return ResourceManager.GetString("Message_CoursesSearchError", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Enter a code name, course name or date to search for a course.\n\nTest e.g "123PAG-XX: .Net" or #exam.
		/// </summary>
		internal static string Message_CoursesSearchSearchTipsMessage {
		  get {
			return ResourceManager.GetString("Message_CoursesSearchSearchTipsMessage", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Search course name, code or date.
		/// </summary>
		internal static string Message_CoursesSearchSearchBarPlaceholder {
		  get {
			return ResourceManager.GetString("Message_CoursesSearchSearchBarPlaceholder", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to To see information about the group, please choose a group from the list above or a course above which has the group.
		/// </summary>
		internal static string Message_GroupInformation_ChooseGroupWithoutCourses {
		  get {
			return ResourceManager.GetString("Message_GroupInformation_ChooseGroupWithoutCourses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to To see more information about the course, please choose a course from the list above.
		/// </summary>
		internal static string Message_GroupInformation_ChooseGroupWithCourses {
		  get {
			return ResourceManager.GetString("Message_GroupInformation_ChooseGroupWithCourses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Choose a course!.
		/// </summary>
		internal static string Message_GroupsSearchNoSearchResultMessage {
		  get {
			return ResourceManager.GetString("Message_GroupsSearchNoSearchResultMessage", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to An error occurred while loading the search results, please try again later..
		/// </summary>
		internal static string Message_GroupsSearchError {
		  get {
			return ResourceManager.GetString("Message_GroupsSearchError", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Enter a group name to search for it.\n\nTest e.g P1IT_T09. If you wish to search for all groups in a campus type #campusname ie. #renvozo.
		/// </summary>
		internal static string Message_GroupsSearchSearchTipsMessage {
		  get {
			return ResourceManager.GetString("Message_GroupsSearchSearchTipsMessage", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Search group name.
		/// </summary>
		internal static string Message_GroupsSearchSearchBarPlaceholder {
		  get {
			return ResourceManager.GetString("Message_GroupsSearchSearchBarPlaceholder", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to For many Evdevan students it has seemed that calendar events after 22 PM or before 6 AM (and especially between 23 PM to 5 AM)  are not showing up in Apple calendars. This bug seems to make recurring weekly events disappear from the iOS calendar entierly. Evdevan are working with Google and Apple to resolve the issue. In the meantime we must advise to use another calendar app or use the web version of Google calendar..
		/// </summary>
		internal static string Message_IosCalendarBugDisclaimer1 {
		  get {
			return ResourceManager.GetString("Message_IosCalendarBugDisclaimer1", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to If you use Google calendar through the web version you will not experience this issue..
		/// </summary>
		internal static string Message_IosCalendarBugDisclaimer2 {
		  get {
			return ResourceManager.GetString("Message_IosCalendarBugDisclaimer2", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to To see your schedule, please choose which courses you are interested in and tap the Go to time table button above! You can select courses by using the search field or by scrolling through the list..
		/// </summary>
		internal static string Message_NoCourses {
		  get {
			return ResourceManager.GetString("Message_NoCourses", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to To see your schedule, please choose which groups you are interested in and tap the Go to time table button above! You can select groups by using the search field or by scrolling through the list..
		/// </summary>
		internal static string Message_NoGroups {
		  get {
			return ResourceManager.GetString("Message_NoGroups", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Hmm, it seems like you haven&apos;t choosen any courses! To see your schedule, please choose which courses you are interested in and tap the button above!.
		/// </summary>
		internal static string Message_NoSubscriptionPossible_Course {
		  get {
			return ResourceManager.GetString("Message_NoSubscriptionPossible_Course", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Hmm, it seems like you haven&apos;t choosen any groups! To see your schedule, please choose which groups you are interested in and tap the button above!.
		/// </summary>
		internal static string Message_NoSubscriptionPossible_Group {
		  get {
			return ResourceManager.GetString("Message_NoSubscriptionPossible_Group", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Hmm, it seems like you haven&apos;t choosen any groups! To see your schedule, please choose which groups you are interested in and tap the button above!.
		/// </summary>
		internal static string Message_NoCalEventResult {
		  get {
			return ResourceManager.GetString("Message_NoCalEventResult", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Your schedule is ready in your Google calendar! &lt;p&gt;Your schedule will be synced in automatically every week!&lt;/p&gt;There is just one more step, you need to sync your schedule to Google calendar..
		/// </summary>
		internal static string Message_GoogleCalSubIntro {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubIntro", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to First tap the &quot;Copy Link&quot; button below and then follow the instructions.\n.
		/// </summary>
		internal static string Message_GoogleCalSubTapCopyLinkButton {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubTapCopyLinkButton", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Tap &quot;Go to Google Calendar&quot; below.
		/// </summary>
		internal static string Message_GoogleCalSubGoToGoogleCal {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubGoToGoogleCal", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Then you tap the the plus sign and tap &quot;From URL&quot;.
		/// </summary>
		internal static string Message_GoogleCalSubInGoogleCalAddByUrl {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubInGoogleCalAddByUrl", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to You should now see your schedule in the calendar..
		/// </summary>
		internal static string Message_GoogleCalSubSyncCalendar {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubSyncCalendar", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Sent from Time table&lt;br/&gt;&lt;br/&gt;To sync your EvdeVan schedule into your google calendar. Tap the following link on your mobile device having the Google Calendar app installed.&lt;br/&gt;&lt;br/&gt;{0}.
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfo1Format {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfo1Format", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to If you wish to use your laptop, open Google Calender using a desktop browser and then:&lt;br/&gt;1. Choose &quot;From URL&quot;.
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfo2 {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfo2", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to 2. Tap &quot;+&quot; next to &quot;Other Calendars&quot;. &lt;br/&gt;3. Paste the link above into the field labeled &quot;URL of calendar&quot;.\nUse Ctrl+V for pasting on Windows, and Cmd+V when pasting on a MacBook..
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfo3Format {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfo3Format", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to This will sync your schedule into your Google Calendar and sync your schedule to the calendar every Sunday automatically..
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfo4 {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfo4", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to For more information please visit:&lt;link&gt;{0}&lt;/link&gt;.
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfoReadMoreFormat {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfoReadMoreFormat", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Google calendar schedule sync.
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfoSubject {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfoSubject", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to Open Mail with.
		/// </summary>
		internal static string Message_GoogleCalSubEmailInfoSendMailWith {
		  get {
			return ResourceManager.GetString("Message_GoogleCalSubEmailInfoSendMailWith", resourceCulture);
		  }
		}
		/// <summary>
		///   Looks up a localized string similar to As you probably know it is currently not possible to sync with iOS owned Apple calendar app. However you can sync your schedule by using the built in web browser on your iPhone, iPad. 
		/// For more information please visit the link below:.
		/// </summary>
		internal static string Message_GoogleCalIOS {
		  get {
			return ResourceManager.GetString("Message_GoogleCalIOS", resourceCulture);
		  }
		}
	}
}
