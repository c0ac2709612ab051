/*
 * An event list page limited to today's exams. On each navigation to the page it calls
 * DelayedLoadView after the base handling. Paging never continues, because both fetches report
 * HasMore as false and the follow-up fetch returns an empty list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using Xamarin.Forms;
using System;

namespace PriroBex.Core.Presentation
{
    public class TALTodaysEventsListPage : TALEventListPage
    {
		public override void OnNavigating()
		{
			base.OnNavigating();
			DelayedLoadView();
		}

		public TALTodaysEventsListPage() : base(true)
        {

        }

        protected async override Task<TALEventCollection> GetTALEventCollectionAsync()
        {
            var todaysEvents = await ServiceFactory.Instance.TALService.GetTodaysExamsAsync(false);
            // A null service result becomes an empty event list rather than being passed on as
            // null.
            return new TALEventCollection { Events = todaysEvents == null ? new List<TALEvent>() : todaysEvents.Events, HasMore = false };
        }

        protected async override Task<TALEventCollection> GetMoreTALEventCollectionAsync()
        {
            //No more events on todays events
            return await Task.Run<TALEventCollection>(() => new TALEventCollection { Events = new List<TALEvent>(), HasMore = false });
        }

        protected override String NoResultMessage => PriroBexResources.TALSearch_NoResultToday;
    }
}
