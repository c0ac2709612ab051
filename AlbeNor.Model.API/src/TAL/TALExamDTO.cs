/*
 * Extends the light exam entry with the full detail used for booked and suggested exams: assigned
 * rooms, state flags and uppercase-named fields such as dates, times, group, limits and payment
 * fields. The nullable int and Boolean? fields keep a missing value distinct from zero or false,
 * so null must be handled before use.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALExamDTO : TALExamLightDTO
    {
        public List<TALExamAssignedRoomDTO> AssignedRooms { get; set; }

        public bool IsCachable { get; set; }
        public Boolean IsUnbookable { get; set; }
        public Boolean isBookableInFuture { get; set; }
        public Boolean isCancelled { get; set; }
        public Boolean isFirstTimerExamination { get; set; }
        public Boolean? isPnrBooked { get; set; }
        public string PnrPossibleSN { get; set; }
        public string PnrSavedSN { get; set; }


        /// <summary>
        /// Dates are kept as strings, not DateTime, so parsing and format are left to the caller.
        /// </summary>
        public string DATUM { get; set; }
        public string ENDDATE { get; set; }
        public Nullable<int> GROUPNR { get; set; }
        public Nullable<int> ISFINAL { get; set; }
        public Nullable<int> ISFIRSTTIMER { get; set; }            
        public string LOCALE { get; set; }
        public string LOCKED { get; set; }
        public Nullable<int> MAXNUMBER { get; set; }
        public string ONLYONE { get; set; }
        public string PNR { get; set; }
        public string STARTDATE { get; set; }
        public string STUDENTINFO { get; set; }
        public Nullable<int> TIMEFROM { get; set; }                
        public Nullable<int> TIMETO { get; set; }
        public string PAYFAK { get; set; }        
        public string PAYINST { get; set; }      
    }
}
