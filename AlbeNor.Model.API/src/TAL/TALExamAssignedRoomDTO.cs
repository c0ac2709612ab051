/*
 * Describes one room assigned to an exam; TALExamDTO holds a list of these.
 */
using System;

namespace AlbeNor.Model.API.TAL
{
    public class TALExamAssignedRoomDTO
    {                
        public Boolean IsPremises { get; set; }        
        public string Room { get; set; }
    }
}
