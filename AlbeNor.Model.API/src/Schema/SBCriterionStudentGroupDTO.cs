/*
 * A student group referenced from a criterion, with the same group id fields as SBStudentGroupDTO.
 */
namespace AlbeNor.Model.API.Schema
{
    public class SBCriterionStudentGroupDTO
    {
        public long CriterionId { get; set; }
        public string DisplayNameSv { get; set; }
        public string DisplayNameEn { get; set; }
        public string ExtId { get; set; }
        public string GroupCode { get; set; }
        public bool IsSubGroup { get; set; }
        public int GroupId { get; set; }
        /// <summary>
        /// An int, so it reads 0 when unset.
        /// </summary>
        public int ParentGroupId { get; set; }
    }
}
