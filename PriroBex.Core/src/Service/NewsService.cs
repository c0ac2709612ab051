/*
 * Serves news items downloaded through the news gateway, keeping the last download in memory for
 * 30 seconds and hiding items the user dismissed or that are not current. GetNewsAsync and
 * DismissNewsAsync share _GetNewsLock, _News and _LatestNewsFetch, and both filter the in-memory
 * list against user data from the news DAO. Dismissing adds the item's Guid to the ignore
 * collection and persists it. CleanOnLogout clears the in-memory copy so the next call downloads
 * again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using AlbeNor.Model.API.News;
using System.Linq;
using PriroBex.Core.Gateway;
using PriroBex.Core.Model;
using PriroBex.Core.Util;
using PriroBex.Core.DataAccess;
using System.Threading;

namespace PriroBex.Core.Service
{
    public class NewsService
    {
        private const double NewsCacheDelaySeconds = 30;

        public void CleanOnLogout()
        {
            // Setting the timestamp to null forces the next GetNewsAsync or DismissNewsAsync call
            // to download.
            _News = null;
            _LatestNewsFetch = null;
        }

        private List<NewsDTO> FilterNews(List<NewsDTO> newsList, NewsUserData newsUserData)
        {
            // An item is kept only if its Guid is not in IgnoreNews and IsActualNews holds.
            return newsList
                .Where(n => !newsUserData.IgnoreNews.Contains(n.Guid))
                .Where(n => n.IsActualNews())
                .ToList();
        }

        /// <summary>
        /// Dismisses the news.
        /// </summary>
        /// <returns>The updated list of news.</returns>
        public async Task<List<NewsDTO>> DismissNewsAsync(string newsGuid)
        {
            try
            {
                await _GetNewsLock.WaitAsync();

                // Only a missing download triggers a fetch here, not an expired one, so dismissing
                // filters whatever list was last fetched; the fetch also ensures _News is non-null
                // for FilterNews.
                if (_LatestNewsFetch == null)
                {
                    await DownloadAndSaveNewsAsync();
                }

                var newsPref = await GetNewsUserDataAsync();
                newsPref.IgnoreNews.Add(newsGuid);
                await SaveNewsUserData(newsPref);
                return FilterNews(_News, newsPref);
            }
            finally
            {
                _GetNewsLock.Release();
            }
        }

        private readonly SemaphoreSlim _GetNewsLock = new SemaphoreSlim(1);
        private List<NewsDTO> _News;
        private DateTime? _LatestNewsFetch;
        /// <summary>
        /// Gets the news.
        /// </summary>
        /// <returns>The news.</returns>
        public async Task<List<NewsDTO>> GetNewsAsync()
        {
            try
            {
                await _GetNewsLock.WaitAsync();

                var now = DateTime.Now;
                // The comparison is strictly greater than 30: fetched at 12:00:00, a call at
                // 12:00:20 or exactly 12:00:30 uses the cache, while 12:00:31 refetches.
                if (_LatestNewsFetch == null || (now - _LatestNewsFetch.Value).TotalSeconds > NewsCacheDelaySeconds)
                {
                    await DownloadAndSaveNewsAsync();
                }

                var newsPref = await GetNewsUserDataAsync();
                return FilterNews(_News, newsPref);
            }
            finally
            {
                _GetNewsLock.Release();
            }
        }

        private async Task<List<NewsDTO>> DownloadAndSaveNewsAsync()
        {
            // If the download throws, the timestamp and list keep their old values, so the next
            // call retries.
            var news = await DownloadNewsAsync();
            _LatestNewsFetch = DateTime.Now;
            _News = news;
            return news;
        }
        private async Task<List<NewsDTO>> DownloadNewsAsync()
        {
            var response = await GatewayFactory.Instance.NewsGateway.GetNewsAsync();
            // A null response counts as no news rather than an error, and is cached like any other
            // result.
            if (response == null)
                return new List<NewsDTO>();
            
            var customResult = response.metadata?.customResult;
            // Reachability and internal-error codes become distinct exceptions; any other code, or
            // missing metadata, returns the results.
            if (customResult?.ResultCode == GetNewsResultCode.ReachabilityError)
            {
                throw new GetNewsReachabilityException();
            }
            else if (customResult?.ResultCode == GetNewsResultCode.InternalError)
            {
                throw new GetNewsInternalErrorException();
            }
            else
            {
                return response.results?.ToList() ?? new List<NewsDTO>();
            }
        }

        public async Task<NewsUserData> GetNewsUserDataAsync()
        {
            NewsUserData newsPref;
            if (DAOFactory.Instance.NewsDao.HasNewsUserData())
            {
                newsPref = await DAOFactory.Instance.NewsDao.GetNewsUserDataAsync();
            }
            else
            {
                newsPref = new NewsUserData();
            }
            return newsPref;
        }

        public async Task SaveNewsUserData(NewsUserData newsUserData)
        {
            // IgnoreNewsList is rebuilt from IgnoreNews just before saving, so the stored list
            // matches the in-memory collection.
            newsUserData.IgnoreNewsList = newsUserData.IgnoreNews.ToList();
            await DAOFactory.Instance.NewsDao.SaveNewsUserDataAsync(newsUserData);
        }
    }

    /// <summary>
    /// Gets news reachability exception.
    /// </summary>
    public class GetNewsReachabilityException : Exception
    {
    }

    /// <summary>
    /// Gets news internal error exception.
    /// </summary>
    public class GetNewsInternalErrorException : Exception
    {
    }
}
