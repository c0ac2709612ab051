/*
 * Builds a TALEvent with the row's flags set, saves it through the DAO and opens its
 * TALEventInfoPage on the UI thread. It then polls until buttons appear and compares the visible
 * buttons' texts and enabled states, in order, with the row's resource keys, plus an optional note
 * label formatted with a date. Visible gives the views a user can see: an element hidden by
 * IsVisible hides everything below it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using PriroBex.Core;
using PriroBex.Core.DataAccess;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation;
using Xamarin.Forms;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>The action buttons an exam's page shows for the exam's flags.</summary>
    public class ExamActionButtonsTests
    {
        /// <summary>
        /// Expected texts come from the app's own resources, so they follow the current UI culture
        /// just as the page does.
        /// </summary>
        static readonly ResourceManager Texts = new ResourceManager("PriroBex.Core.PriroBexResources", typeof(App).Assembly);

        /// <summary>
        /// Depth-first, each view before its children; a hidden VisualElement is dropped together
        /// with its whole subtree, so the button order matches the page's logical order.
        /// </summary>
        static IEnumerable<View> Visible(Element element) =>
            element is VisualElement visual && !visual.IsVisible ? Enumerable.Empty<View>()
            : (element is View view ? new[] { view } : new View[0]).Concat(((IElementController)element).LogicalChildren.SelectMany(Visible));

        /// <summary>
        /// Flags: the TALEvent properties set to true, endsToday puts the registration's end on today. Buttons: the
        /// texts' keys, '-' for a disabled one. Note: the key of a label shown under them, formatted with its date.
        /// </summary>
        [Theory]
        [InlineData("IsCancelled", "Action_Cancelled-", null, null)]
        [InlineData("IsUnbookable IsPnrBooked", "Action_Unregister", null, null)]
        [InlineData("IsBookable endsToday", "Action_Register", "Label_TalEventRegisterUntilToday", null)]
        [InlineData("IsBookable", "Action_Register", "Label_TalEventRegisterUntilFormat", "20 Dec")]
        [InlineData("IsBookableInFuture", "Label_Reminder Action_Register-", "Label_TalEventRegisterFromFormat", "1 Dec")]
        [InlineData("IsPnrBooked", "Action_Unregister-", null, null)]
        [InlineData("", "Action_Register-", "Label_TooLate", null)]
        [InlineData("IsUnbookable IsPnrBooked ShowRequestComputer CanRequestComputer CanSeeSpecialNeeds",
            "Action_BorrowComputer Label_SpecialNeedsShort Action_Unregister", null, null)]
        public async Task ThePageShowsTheActionsTheExamsFlagsAllow(string flags, string buttons, string note, string noteDate)
        {
            var exam = new TALEvent
            {
                EventId = 4711, CourseCode = "TATA24", CourseLabelEN = "TATA24: Linear algebra", TestCode = "TEN1", TestNameEN = "Written exam",
                DateString = "20991215", FormatedDateString = "15 Dec", TimeFrom = "8", TimeTo = "12", Locality = "Valla",
                RegistrationStartDate = "20991201", FormatedRegistrationStartDate = "1 Dec",
                RegistrationEndDate = flags.Contains("endsToday") ? DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "20991220", FormatedRegistrationEndDate = "20 Dec",
                PossibleSpecialNeedStudentIds = new[] { 1, 2 }, SavedSpecialNeedStudentIds = new int[0]
            };
            // Every flag except endsToday names a bool property of TALEvent, which is set to true
            // by reflection.
            foreach (var flag in flags.Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(f => f != "endsToday"))
                typeof(TALEvent).GetProperty(flag).SetValue(exam, true);

            var page = await AppRun.OnUi(async () =>
            {
                await DAOFactory.Instance.TALEventDao.SaveEventAsync(exam);
                var eventPage = new TALEventInfoPage(exam);
                // SendAppearing raises the page's Appearing, as showing the page would.
                eventPage.SendAppearing();
                return eventPage;
            });
            List<View> shown = null;
            // Tries up to 100 times, awaiting 50 ms after each try (about five seconds), until at
            // least one visible Button shows up.
            for (var tries = 0; tries < 100 && !(shown?.OfType<Button>().Any() ?? false); tries++, await Task.Delay(50))
                shown = AppRun.OnUi(() => Visible(page).ToList());

            // A key ending in '-' expects that text with " (disabled)"; e.g. "Label_Reminder
            // Action_Register-" expects the reminder button enabled and then a disabled register
            // button.
            Assert.Equal(buttons.Split(' ').Select(b => Texts.GetString(b.TrimEnd('-')) + (b.EndsWith("-") ? " (disabled)" : "")),
                shown.OfType<Button>().Select(b => b.Text + (b.IsEnabled ? "" : " (disabled)")));
            // The note's text is the resource formatted with noteDate, e.g.
            // "Label_TalEventRegisterUntilFormat" with "20 Dec".
            if (note != null)
                Assert.Contains(string.Format(Texts.GetString(note), noteDate), shown.OfType<Label>().Select(l => l.Text));
        }
    }
}
