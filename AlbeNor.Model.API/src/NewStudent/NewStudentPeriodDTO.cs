/*
 * Only the new-student start and end date strings, without the page content.
 */
namespace AlbeNor.Model.API.NewStudent
{
    public class NewStudentPeriodDTO
    {
        public string NewStudentStartDate { get; set; }
        public string NewStudentEndDate { get; set; }
    }
}
