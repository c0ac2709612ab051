
/*
 * Holds the text that explains why calendar access is used; each read of Default builds a fresh
 * instance from the resource string, so changing one copy never affects the next caller.
 */
namespace PriroBex.Core.Dependencies
{
    public class CheckCalendarMessages
    {
        public static CheckCalendarMessages Default
        {
            get
            {
                return new CheckCalendarMessages
                {
                    CalendarUsageExplanationMessage = PriroBexResources.Message_TalCalendarUsageExplanationMessage
                };
            }
        }

        public string CalendarUsageExplanationMessage
        {
            get;
            set;
        }
    }
}
