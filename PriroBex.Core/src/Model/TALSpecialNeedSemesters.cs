/*
 * Special-need semesters whose data expires after one week.
 */
using System.Collections.Generic;
namespace PriroBex.Core.Model
{
    public class TALSpecialNeedSemesters:ExpiringServerObject
    {
        /// <summary>
        /// 86400 seconds per day times 7 is 604800 seconds.
        /// </summary>
        public const long TALSpecialNeedSemestersTTL = (86400L * 7L); // One week
        public TALSpecialNeedSemesters ()
        {
            _ttl = TALSpecialNeedSemestersTTL;
        }
        public IEnumerable<TALSpecialNeedSemester> SpecialNeedSemesters { get; set; }
    }
}
