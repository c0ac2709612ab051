/*
 * Runs an exam search as a paged list, using the filter codes fixed when the page is built. The
 * constructor stores the five codes and starts the base page's delayed load. The first-load
 * override resets the page counter and fetches the first 20 results. The load-more override uses
 * that counter to request the next block of 20, so the two overrides share `_LoadedPages` as their
 * only paging state.
 */
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
    public class TALSearchEventListPage : TALEventListPage
    {
        private string _CourseCode;
        private string _CityCode;
        private string _Date;
        private string _DptCode;
        private string _FacCode;

        /// <summary>
        /// Counts pages already fetched. It is the only paging state; the next offset is derived
        /// from it.
        /// </summary>
        private long _LoadedPages = 0;
        private const long PageSize = 20;

        public TALSearchEventListPage(
            string courseCode,
            string cityCode,
            string date,
            string dptCode,
            string facCode)
            : base(true)
        {
            _CourseCode = courseCode;
            _CityCode = cityCode;
            _Date = date;
            _DptCode = dptCode;
            _FacCode = facCode;

            DelayedLoadView();
        }

        protected override async Task<TALEventCollection> GetTALEventCollectionAsync()
        {
            // Reset before the await so a reload always restarts at offset 0, even after several
            // "more" pages.
            _LoadedPages = 0;

            var result = await ServiceFactory.Instance.TALService.PerformSearchAsync(
                                        _CourseCode, _CityCode, 
                                        _Date, 
                                        _DptCode, _FacCode, 
                                        0, PageSize, true);

            _LoadedPages = 1;

            return result;
        }

        protected override async Task<TALEventCollection> GetMoreTALEventCollectionAsync()
        {
            // Offset of the next block: after the first load it is 1 × 20 = 20, then 40, 60 and so
            // on.
            var offsetIndex = _LoadedPages * PageSize;
            var result = await ServiceFactory.Instance.TALService.PerformSearchAsync(
                                        _CourseCode, _CityCode, 
                                        _Date, 
                                        _DptCode, _FacCode, 
                                        offsetIndex, PageSize, false);
            
            // Incremented only after the await returns, so a failed request leaves the counter
            // unchanged and the same offset is requested next time.
            _LoadedPages++;

            return result;
        }
    }
}
