namespace Evdevan.Ostgo.Model
{
    public class OstgoConstants
    {
        /// <summary>
        /// Ostgo uses this datetime format for all parameters in query string and in response JSON. Example: '2017-12-20'T'18:29:53'
        /// </summary>
        public const string DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
    }
}
