/*
 * Copies the course-evaluation settings received from the API field by field into the app's model
 * type, with no value converted along the way.
 */
using PriroBex.Core.Model;

namespace PriroBex.Core.Util
{
    public static class CourseEvaluationModelExtenstions
    {
        /// <summary>
        /// The argument must not be null; the disclaimer texts, links, timeout days and contact
        /// address pass through exactly as received, nulls included.
        /// </summary>
        public static CourseEvaluationConfig ToCourseEvaluationConfig(this AlbeNor.Model.API.Evaliuate.CourseEvaluationConfigDTO courseEvaluationConfigDTO)
        {
            return new CourseEvaluationConfig
            {
                GeneralDisclaimerSv = courseEvaluationConfigDTO.GeneralDisclaimerSv,
                GeneralDisclaimerEn = courseEvaluationConfigDTO.GeneralDisclaimerEn,
                ShortGeneralDisclaimerSv = courseEvaluationConfigDTO.ShortGeneralDisclaimerSv,
                ShortGeneralDisclaimerEn = courseEvaluationConfigDTO.ShortGeneralDisclaimerEn,
                VfuDisclaimerSv = courseEvaluationConfigDTO.VfuDisclaimerSv,
                VfuDisclaimerEn = courseEvaluationConfigDTO.VfuDisclaimerEn,
                ReadMoreUrlSv = courseEvaluationConfigDTO.ReadMoreUrlSv,
                ReadMoreUrlEn = courseEvaluationConfigDTO.ReadMoreUrlEn,
                DismissWarningTimeoutDays = courseEvaluationConfigDTO.DismissWarningTimeoutDays,
                EvaliuateContactEmail = courseEvaluationConfigDTO.EvaliuateContactEmail
            };
        }
    }
}
