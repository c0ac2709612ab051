/*
 * Full configuration for the new-student view, covering its date window, title, header and footer
 * paragraphs, button and checkbox list.
 */
using System.Collections.Generic;

namespace AlbeNor.Model.API.NewStudent
{
    public class NewStudentConfDTO
    {
        /// <summary>
        /// The start and end are plain strings, so no date parsing or ordering is enforced here.
        /// </summary>
        public string NewStudentStartDate { get; set; }
        public string NewStudentEndDate { get; set; }

        public LocalizedStringDTO Title { get; set; }
        /// <summary>
        /// Paragraph lists keep their order and may be null if never set.
        /// </summary>
        public List<LocalizedStringDTO> HeaderParagraphs { get; set; }
        public List<LocalizedStringDTO> FooterParagraphs { get; set; }
        public FooterButtonDTO FooterButton { get; set; }
        public List<CheckboxItemDTO> CheckboxItems { get; set; }
    }
}
