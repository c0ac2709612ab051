/*
 * Shows a fixed list of TAL events through the inherited TALEventListPage loading path instead of
 * fetching them. The constructor wraps the given list with HasMore false before calling
 * DelayedLoadView, so the collection already exists when loading asks for it; requests for more
 * events get an empty collection.
 */
using PriroBex.Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriroBex.Core.Presentation
{
    public class TALStaticEventListPage : TALEventListPage
    {
        private TALEventCollection _TALEventCollection;

        public TALStaticEventListPage(List<TALEvent> talEvents)
        {
            _TALEventCollection = new TALEventCollection
            {
                Events = talEvents,
                HasMore = false
            };

            DelayedLoadView();
        }

        protected override async Task<TALEventCollection> GetTALEventCollectionAsync()
        {
            return await Task.Run(() => {
                return _TALEventCollection;
            });
        }

        protected override async Task<TALEventCollection> GetMoreTALEventCollectionAsync()
        {
            return await Task.Run(() => {
                return new TALEventCollection();
            });
        }
    }
}
