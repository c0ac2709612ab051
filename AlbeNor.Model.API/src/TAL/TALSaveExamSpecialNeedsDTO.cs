/*
 * Request body that saves a list of special needs for one exam event.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    public class TALSaveExamSpecialNeedsDTO
    {
        public int eventId { get; set; }
        public List<TALExamSpecialNeedDTO> specialNeedsForExamination { get; set; }
    }
}
