/*
 * Persists a mixed list of log items as one LogContainerDTO file, splitting the list by subtype on
 * save and merging it back on load.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlbeNor.Model.API.Log;

namespace PriroBex.Core.DataAccess
{
    public class ReportDao : FileSystemDAOBase
    {
        static readonly string ReportsPath = "report/reports.json";

        public override async Task CleanOnLogoutAsync()
        {
            await DeleteReportsAsync();
        }

        public bool HasReports()
        {
            return Exists(ReportsPath);
        }

        public async Task SaveReportsAsync(List<LogItemDTOBase> reports)
        {
            // The container keeps location and request items in separate typed lists. An item of
            // any other LogItemDTOBase subtype matches neither filter and is not saved.
            var container = new LogContainerDTO()
            {
                LogLocationItems = reports.Where(r => r is LogLocationItemDTO).Select(r => r as LogLocationItemDTO).ToList(),
                LogRequestItems = reports.Where(r => r is LogRequestItemDTO).Select(r => r as LogRequestItemDTO).ToList()
            };
            await SaveObjectAsync(container, ReportsPath);

        }

        public async Task<List<LogItemDTOBase>> GetReportsAsync()
        {
            var container = await GetObjectAsync<LogContainerDTO>(ReportsPath);
            var reports = new List<LogItemDTOBase>();
            // A missing container or a null list gives an empty or partial result instead of an
            // exception.
            if (container != null)
            {
                if (container.LogLocationItems != null)
                {
                    reports.AddRange(container.LogLocationItems);
                }
                if (container.LogRequestItems != null)
                {
                    reports.AddRange(container.LogRequestItems);
                }
            }
            // Uses a culture-aware comparison of the timestamp strings, so the order is
            // chronological only when the strings sort lexically by time. A null timestamp sorts
            // first, and List.Sort does not keep equal entries in their original order.
            reports.Sort((x, y) => string.Compare(x.TimestampUtc, y.TimestampUtc));
            return reports;
        }

        public async Task DeleteReportsAsync()
        {
            await DeleteObjectAsync<LogContainerDTO>(ReportsPath);
        }
    }
}
