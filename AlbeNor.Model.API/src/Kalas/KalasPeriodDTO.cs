/*
 * Holds a start date and an end date, both as strings.
 */
namespace AlbeNor.Model.API.Kalas
{
    public class KalasPeriodDTO
    {
        public string KalasStartDate { get; set; }
        public string KalasEndDate { get; set; }
    }
}
