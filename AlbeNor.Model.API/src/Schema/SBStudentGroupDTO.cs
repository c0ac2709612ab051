/*
 * One student group with ids, a code, paired names and sub-group and registration flags.
 */
namespace AlbeNor.Model.API.Schema
{
    public class SBStudentGroupDTO
    {
        public int GroupId { get; set; }
        /// <summary>
        /// A non-nullable int, so a group with no parent still holds a number, 0 by default.
        /// </summary>
        public int ParentGroupId { get; set; }
        public string ExtId { get; set; }
        public string GroupCode { get; set; }
        public string GroupNameSv { get; set; }
        public string GroupNameEn { get; set; }
        public bool IsSubGroup { get; set; }
        /// <summary>
        /// Nullable, giving three states: true, false, or null when unknown.
        /// </summary>
        public bool? IsRegisteredOnProgram { get; set; }
    }
}
