/*
 * Describes the current user: an authentication flag, names, LiUid and LiUdomain, email and Pnr, a
 * TTL held as a long with an Expires string, and a CanOverride flag.
 */
using System;

namespace AlbeNor.Model.API
{
    public class WhoamiDTO
    {
        public bool IsAuthenticated { get; set; }
        public String FullName { get; set; }
        public String LiUid { get; set; }
        public String LiUdomain { get; set; }
        public String Email { get; set; }
        public String Pnr { get; set; }
        public String GivenName { get; set; }
        public String FamilyName { get; set; }
        public Int64 TTL { get; set; }
        public String Expires { get; set; }
        public Boolean CanOverride { get; set; }
    }
}
