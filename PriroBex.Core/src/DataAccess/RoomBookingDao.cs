using System;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Util;

namespace PriroBex.Core.DataAccess
{
    /// <summary>
    /// The data access object for the Room Booking feature.
    /// </summary>
    public class RoomBookingDao : FileSystemDAOBase
    {
        private static readonly string RoomBookingFilterPath = "roombooking/filter.json";

        #region RoomBookingFilter
		/// <summary>
		/// Determines whether this instance has room booking filter.
		/// </summary>
		/// <returns><c>true</c> if this instance has room booking filter; otherwise, <c>false</c>.</returns>
	    public bool HasRoomBookingFilter()
	    {
		    return Exists(RoomBookingFilterPath);
	    }

        /// <summary>
        /// Saves the room booking filter.
        /// </summary>
        /// <returns>Nothing.</returns>
        /// <param name="filter">Filter.</param>
        public async Task SaveRoomBookingFilterAsync(RoomBookingFilter filter)
        {
            await SaveObjectAsync(filter, RoomBookingFilterPath);
        }

        /// <summary>
        /// Gets the room booking filter.
        /// </summary>
        /// <returns>The room booking filter.</returns>
        public async Task<RoomBookingFilter> GetRoomBookingFilterAsync()
        {
            return await GetObjectAsync<RoomBookingFilter>(RoomBookingFilterPath);
        }

		/// <summary>
		/// Deletes the room booking filter.
		/// </summary>
		public async Task DeleteRoomBookingFilterAsync()
		{
            await DeleteObjectAsync<RoomBookingFilter>(RoomBookingFilterPath);
		}
        #endregion

        #region IDataAccessObject
		/// <summary>
		/// Cleans the data on logout.
		/// </summary>
		/// <returns>The on logout.</returns>
        public override async Task CleanOnLogoutAsync()
        {
            try
            {
				await DeleteRoomBookingFilterAsync();
            }
			catch (Exception ex)
			{
				ReportUtil.Report(ex, Severity.Warning);
			}
        }
        #endregion
    }
}
