/*
 * Wraps the list of saved criteria.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.Schema
{
    public class SBCriteriaDTO
    {
        public List<SBCriterionDTO> Criteria { get; set; }
    }
}
