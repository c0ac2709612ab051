/*
 * Wraps a list of per-database status entries as one response.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API
{
    public class DbStatusResponseDTO
    {
        public List<DbStatusDTO> DbStatuses { get; set; }
    }  
}
