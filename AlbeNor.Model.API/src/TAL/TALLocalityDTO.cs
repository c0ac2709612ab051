/*
 * Locality entry, shaped like the faculty and department entries.
 */
namespace AlbeNor.Model.API.TAL
{
     public class TALLocalityDTO
    {
        public string KOD { get; set; }
        public string BENAMNS { get; set; }
        public string BENAMNE { get; set; }
    }
}
