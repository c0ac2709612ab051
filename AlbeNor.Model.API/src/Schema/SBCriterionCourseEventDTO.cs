/*
 * A course event referenced from a criterion, using the same long type for CriterionId as
 * SBCriterionDTO.Id.
 */
namespace AlbeNor.Model.API.Schema
{
    public class SBCriterionCourseEventDTO
    {
        public long CriterionId { get; set; }
        public string DisplayNameSv { get; set; }
        public string DisplayNameEn { get; set; }
        public string ExtId { get; set; }
    }
}
