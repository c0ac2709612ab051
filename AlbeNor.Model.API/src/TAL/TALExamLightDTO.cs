/*
 * Base exam entry, extended by TALExamDTO and used on its own for prebookings in TALMyExamsV2DTO.
 * It holds bookability and computer-request flags, two int arrays of special-need student ids, and
 * identifying fields such as EVENTID, COURSECODE and TESTCODE.
 */
using System;

namespace AlbeNor.Model.API.TAL
{
    public class TALExamLightDTO
    {
        public bool IsBookable { get; set; }

        public Boolean IsDigitalExamination { get; set; }
        public int[] PnrPossibleSpecialNeedStudentIdResult { get; set; }
        public int[] PnrSavedSpecialNeedStudentIdResult { get; set; }
        public Boolean CanRequestComputer { get; set; }
        public Boolean ShowRequestComputer { get; set; }
        public Boolean IsPnrRequestingComputer { get; set; }

        // Generated booking info
        public string COURSECODE { get; set; }
        public int EVENTID { get; set; }
        
        // Exam student info
        public string KURSBENAMNE { get; set; }
        public string KURSBENAMNS { get; set; }
        public string KURSFAKULTET { get; set; }
        public string KURSINST { get; set; }
        /// <summary>
        /// KURSPOANG and PROVPOANG are decimal?, so a missing value stays null rather than zero.
        /// </summary>
        public decimal? KURSPOANG { get; set; }
        public string LOCALITY { get; set; }
        public string NEDLAGD { get; set; }
        public string PROVBENAMNE { get; set; }
        public string PROVBENAMNS { get; set; }
        public decimal? PROVPOANG { get; set; }
        public string TESTCODE { get; set; }
    }
}
