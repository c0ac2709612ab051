// Stand-in for the app proxy's Resources/ files: the seed's map data (GeoJSON) and the kalas programmes, each a PDF
// made here from the seed's lines.
using System.Text;

static class Resources
{
    public static void Map(WebApplication app)
    {
        var resources = app.MapGroup("/Resources").RequireHost("appproxy.example");
        resources.MapGet("/geodata.json", () => Store.Seed["geodata"]);
        resources.MapGet("/{name}.pdf", (string name) => Store.Seed["kalas"]![name] is { } lines
            ? Results.File(Pdf(lines.AsArray().Select(line => (string)line!)), "application/pdf")
            : Results.NotFound());
    }

    // A one-page PDF with the lines in Helvetica: catalog, pages, page, contents, font, then the cross-reference table.
    static byte[] Pdf(IEnumerable<string> lines)
    {
        var text = "BT /F1 14 Tf 18 TL 56 780 Td " + string.Concat(lines.Select(line =>
            "(" + line.Replace(@"\", @"\\").Replace("(", @"\(").Replace(")", @"\)") + ") Tj T* ")) + "ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(offset => pdf.Append($"{offset:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
