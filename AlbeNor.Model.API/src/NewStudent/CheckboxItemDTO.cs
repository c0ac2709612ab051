/*
 * One checkbox entry with a string ID and localized title, description and link.
 */
namespace AlbeNor.Model.API.NewStudent
{
    public class CheckboxItemDTO
    {
        public string ID { get; set; }
        public LocalizedStringDTO Title { get; set; }
        public LocalizedStringDTO Description { get; set; }
        public LocalizedStringDTO Link { get; set; }
    }
}
