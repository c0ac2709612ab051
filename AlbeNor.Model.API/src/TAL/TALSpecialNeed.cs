/*
 * Describes one special need: its ids, ORDERNR, a LABEL, SVTEXT and ENTEXT, string STARTDATE and
 * ENDDATE, and EXTRATEXT with its HASEXTRATEXT flag. MASTERSPECIALNEEDID is nullable, unlike the
 * other ids.
 */
using System;

namespace AlbeNor.Model.API.TAL
{
    public class TALSpecialNeed
    {
        public String ENDDATE { get; set; }
        public String ENTEXT { get; set; }
        public bool HASEXTRATEXT { get; set; }
        public String EXTRATEXT { get; set; }
        public String LABEL { get; set; }
        public Nullable<int> MASTERSPECIALNEEDID { get; set; }
        public int ORDERNR { get; set; }
        public int SPECIALNEEDID { get; set; }
        public int SPECIALNEEDSTUDENTID { get; set; }
        public String STARTDATE { get; set; }
        public String SVTEXT { get; set; }

    }


}
