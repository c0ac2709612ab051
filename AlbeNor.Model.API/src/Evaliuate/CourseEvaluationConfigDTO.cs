/*
 * Holds Sv and En disclaimer texts (general, short and Vfu), Sv and En read-more links, a dismiss
 * timeout counted in days, and a contact email.
 */
namespace AlbeNor.Model.API.Evaliuate
{
    public class CourseEvaluationConfigDTO
    {
        public string GeneralDisclaimerSv { get; set; }
        public string GeneralDisclaimerEn { get; set; }
        public string ShortGeneralDisclaimerSv { get; set; }
        public string ShortGeneralDisclaimerEn { get; set; }
        public string VfuDisclaimerSv { get; set; }
        public string VfuDisclaimerEn { get; set; }
        public string ReadMoreUrlSv { get; set; }
        public string ReadMoreUrlEn { get; set; }
        public int DismissWarningTimeoutDays { get; set; }
        public string EvaliuateContactEmail { get; set; }
    }
}
