/*
 * Wraps the result code of saving an exam's special needs.
 */
namespace AlbeNor.Model.API.TAL
{
    public class TALSaveExamSpecialNeedsResult
    {

        public TALSaveExamSpecialNeedsResultCode SaveExamSpecialNeedsResultCode { get; set; }
    }
}
