/*
 * Holds a single last-modified date for the PDF program, as text.
 */
namespace AlbeNor.Model.API.Kalas
{
    public class KalasConfigDTO
    {
        public string PdfProgramLastModifiedDate { get; set; }
    }
}
