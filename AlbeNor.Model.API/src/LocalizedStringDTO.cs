/*
 * Holds one text in two variants, keyed sv and en.
 */
namespace AlbeNor.Model.API
{
    public class LocalizedStringDTO
    {
        public string sv { get; set; }
        public string en { get; set; }
    }
}
