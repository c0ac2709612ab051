/*
 * Wraps one SPECIALNEEDSTUDENTID, as listed when saving an exam's special needs.
 */
namespace AlbeNor.Model.API.TAL
{
   public class TALExamSpecialNeedDTO
    {
        public int SPECIALNEEDSTUDENTID { get; set; }
    }
}
