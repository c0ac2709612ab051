/*
 * The footer button, with a localized title and a link.
 */
namespace AlbeNor.Model.API.NewStudent
{
    public class FooterButtonDTO
    {
        public LocalizedStringDTO Title { get; set; }
        public LocalizedStringDTO Link { get; set; }
    }
}
