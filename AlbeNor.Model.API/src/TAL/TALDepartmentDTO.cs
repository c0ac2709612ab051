/*
 * Department entry in the same KOD, BENAMNS, BENAMNE shape as faculties.
 */
namespace AlbeNor.Model.API.TAL
{
    public class TALDepartmentDTO
    {
        public string KOD { get; set; }
        public string BENAMNS { get; set; }
        public string BENAMNE { get; set; }
    }   
}
