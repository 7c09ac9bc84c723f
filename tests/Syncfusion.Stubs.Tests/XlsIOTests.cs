/*
 * Builds a one-sheet workbook through the XlsIO API, saves it into a memory stream, then reopens
 * those bytes with ClosedXML and checks that each written feature survived: cell text, bold font,
 * fill and font colors, bottom border, hyperlink, merged range, gridline setting and picture.
 */
using ClosedXML.Excel;
using Syncfusion.XlsIO;
using Color = Syncfusion.Drawing.Color;

namespace Syncfusion.Stubs.Tests;

// The workbook stand-in, called the way DocumentGenerator calls it, writes a real .xlsx.
public class XlsIOTests
{
    /// <summary>
    /// Base64 image bytes that are decoded and added as the sheet's only picture.
    /// </summary>
    const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4//8/AwAI/AL+p5qgoAAAAABJRU5ErkJggg==";

    [Fact]
    public void WorkbookKeepsItsCellsStylesHyperlinkAndPicture()
    {
        var ms = new MemoryStream();
        // SaveAs runs inside this block, before the engine is disposed.
        using (var excelEngine = new ExcelEngine())
        {
            var application = excelEngine.Excel;
            application.DefaultVersion = ExcelVersion.Xlsx;
            var workbook = application.Workbooks.Create(1);
            var worksheet = workbook.Worksheets[0];
            worksheet.IsGridLinesVisible = false;
            worksheet.Pictures.AddPicture(1, 1, new MemoryStream(Convert.FromBase64String(Png)), 32, 32);
            var hyperlink = worksheet.HyperLinks.Add(worksheet.Range["B2"]);
            hyperlink.Type = ExcelHyperLinkType.Url;
            hyperlink.Address = "https://example.org/";
            hyperlink.TextToDisplay = "example.org";
            // Range[row, column] counts from one, so row 7 columns 1 and 2 are A7 and B7.
            worksheet.Range[7, 1].Text = "Group";
            worksheet.Range[7, 2].Text = "MEMORY001A";
            var header = worksheet.Range[7, 1, 7, 2];
            header.CellStyle.Font.Bold = true;
            header.CellStyle.Color = Color.DarkRed;
            header.CellStyle.Font.Color = ExcelKnownColors.White;
            header.CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;
            // Rows 3 to 5 and columns 4 to 6 give D3:F5, the range checked below.
            var note = worksheet.Range[3, 4, 5, 6];
            note.Merge();
            note.RichText.Text = "editor note";
            workbook.SaveAs(ms);
        }

        // Rewind so ClosedXML reads the saved bytes from their start.
        ms.Position = 0;
        var sheet = new XLWorkbook(ms).Worksheet(1);
        var cell = sheet.Cell("B7");
        Assert.Equal("MEMORY001A", cell.GetString());
        Assert.True(cell.Style.Font.Bold);
        // Colors are compared as ARGB integers because the writer and reader use different Color
        // types.
        Assert.Equal(System.Drawing.Color.DarkRed.ToArgb(), cell.Style.Fill.BackgroundColor.Color.ToArgb());
        Assert.Equal(System.Drawing.Color.White.ToArgb(), cell.Style.Font.FontColor.Color.ToArgb());
        Assert.Equal(XLBorderStyleValues.Medium, cell.Style.Border.BottomBorder);
        Assert.Equal("https://example.org/", sheet.Cell("B2").GetHyperlink().ExternalAddress.ToString());
        // TextToDisplay becomes the cell's value.
        Assert.Equal("example.org", sheet.Cell("B2").GetString());
        Assert.True(sheet.Range("D3:F5").IsMerged());
        Assert.Equal("editor note", sheet.Cell("D3").GetString());
        Assert.False(sheet.ShowGridLines);
        Assert.Single(sheet.Pictures);
    }
}
