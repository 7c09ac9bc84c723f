// Stands in for Syncfusion.XlsIO: the engine, workbook, sheet, range, style, hyperlink and picture calls of
// DocumentGenerator, written through ClosedXML.
using ClosedXML.Excel;
using Color = Syncfusion.Drawing.Color;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion { Xlsx }
    public enum ExcelHAlign { HAlignLeft, HAlignRight }
    public enum ExcelVAlign { VAlignCenter, VAlignTop }
    public enum ExcelHyperLinkType { Url }
    /// <summary>
    /// Only three known colours exist here, where XlsIO's enum lists dozens; ToXL gives Black and
    /// White their own colour and every other value one fixed colour.
    /// </summary>
    public enum ExcelKnownColors { Black, White, Grey_25_percent }
    public enum ExcelLineStyle { Thin, Medium }
    public enum ExcelBordersIndex { EdgeTop, EdgeBottom, EdgeLeft, EdgeRight }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { set; }
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks { IWorkbook Create(int sheetCount); }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(Stream stream);
    }

    public interface IWorksheets { IWorksheet this[int index] { get; } }

    public interface IWorksheet
    {
        bool IsGridLinesVisible { set; }
        IPictures Pictures { get; }
        IHyperLinks HyperLinks { get; }
        IRange Range { get; }
    }

    public interface IPictures { void AddPicture(int topRow, int leftColumn, Stream image, int width, int height); }

    public interface IHyperLinks { IHyperLink Add(IRange range); }

    public interface IHyperLink
    {
        ExcelHyperLinkType Type { set; }
        string Address { set; }
        string ScreenTip { set; }
        string TextToDisplay { set; }
    }

    public interface IRange
    {
        IRange this[string address] { get; }
        IRange this[int row, int column] { get; }
        IRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] { get; }
        string Text { set; }
        IRichTextString RichText { get; }
        IStyle CellStyle { get; }
        void Merge();
        void Activate();
        void AutofitRows();
        void AutofitColumns();
    }

    public interface IRichTextString { string Text { set; } }

    public interface IStyle
    {
        Color Color { set; }
        ExcelHAlign HorizontalAlignment { set; }
        ExcelVAlign VerticalAlignment { set; }
        bool WrapText { set; }
        IFont Font { get; }
        IBorders Borders { get; }
    }

    public interface IFont
    {
        bool Bold { set; }
        double Size { set; }
        Color RGBColor { set; }
        ExcelKnownColors Color { set; }
    }

    public interface IBorders { IBorder this[ExcelBordersIndex index] { get; } }

    public interface IBorder
    {
        ExcelLineStyle LineStyle { set; }
        ExcelKnownColors Color { set; }
    }

    public sealed class ExcelEngine : IDisposable, IApplication, IWorkbooks
    {
        private readonly List<XLWorkbook> _workbooks = new();

        public IApplication Excel => this;
        // Xlsx is the only version: the workbook is always written as .xlsx.
        public ExcelVersion DefaultVersion { set { } }
        IWorkbooks IApplication.Workbooks => this;

        IWorkbook IWorkbooks.Create(int sheetCount)
        {
            var workbook = new XLWorkbook();
            for (int i = 1; i <= sheetCount; i++) workbook.Worksheets.Add("Sheet" + i);
            _workbooks.Add(workbook);
            return new Workbook(workbook);
        }

        public void Dispose() => _workbooks.ForEach(w => w.Dispose());

        internal static XLColor ToXL(ExcelKnownColors color) => color switch
        {
            ExcelKnownColors.Black => XLColor.Black,
            ExcelKnownColors.White => XLColor.White,
            _ => XLColor.FromArgb(0xC0, 0xC0, 0xC0),
        };
    }

    internal sealed class Workbook(XLWorkbook workbook) : IWorkbook, IWorksheets
    {
        public IWorksheets Worksheets => this;
        public IWorksheet this[int index] => new Worksheet(workbook.Worksheet(index + 1));
        public void SaveAs(Stream stream) => workbook.SaveAs(stream);
    }

    internal sealed class Worksheet(IXLWorksheet sheet) : IWorksheet, IPictures, IHyperLinks
    {
        public bool IsGridLinesVisible { set => sheet.ShowGridLines = value; }
        public IPictures Pictures => this;
        public IHyperLinks HyperLinks => this;
        // The sheet's ranges are reached through the indexers of its first cell's range.
        public IRange Range => new CellRange(sheet.Range("A1"));

        public void AddPicture(int topRow, int leftColumn, Stream image, int width, int height) =>
            sheet.AddPicture(image).MoveTo(sheet.Cell(topRow, leftColumn)).WithSize(width, height);

        public IHyperLink Add(IRange range) => new HyperLink(((CellRange)range).XL.FirstCell());
    }

    internal sealed class HyperLink(IXLCell cell) : IHyperLink
    {
        private readonly XLHyperlink _link = cell.CreateHyperlink();

        // Url is the only type: the address is an outside one.
        public ExcelHyperLinkType Type { set { } }
        public string Address { set => _link.ExternalAddress = new Uri(value); }
        public string ScreenTip { set => _link.Tooltip = value; }
        public string TextToDisplay { set => cell.Value = value; }
    }

    // A range is its own style, font, border set and rich text: each setter applies to every cell of the range.
    internal sealed class CellRange(IXLRange range) : IRange, IRichTextString, IStyle, IFont, IBorders
    {
        internal IXLRange XL => range;
        private IXLStyle Style => range.Style;

        public IRange this[string address] => new CellRange(range.Worksheet.Range(address));
        public IRange this[int row, int column] => this[row, column, row, column];
        public IRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] =>
            new CellRange(range.Worksheet.Range(firstRow, firstColumn, lastRow, lastColumn));

        public string Text { set => range.Value = value; }
        public IRichTextString RichText => this;
        public IStyle CellStyle => this;
        public void Merge() => range.Merge();
        public void Activate() => range.FirstCell().SetActive();
        public void AutofitRows() =>
            range.Worksheet.Rows(range.FirstRow().RowNumber(), range.LastRow().RowNumber()).AdjustToContents();
        public void AutofitColumns() =>
            range.Worksheet.Columns(range.FirstColumn().ColumnNumber(), range.LastColumn().ColumnNumber())
                .AdjustToContents(range.FirstRow().RowNumber(), range.LastRow().RowNumber());

        Color IStyle.Color { set => Style.Fill.BackgroundColor = XLColor.FromColor(value.Value); }
        public ExcelHAlign HorizontalAlignment
        {
            set => Style.Alignment.Horizontal = value == ExcelHAlign.HAlignLeft ? XLAlignmentHorizontalValues.Left : XLAlignmentHorizontalValues.Right;
        }
        public ExcelVAlign VerticalAlignment
        {
            set => Style.Alignment.Vertical = value == ExcelVAlign.VAlignCenter ? XLAlignmentVerticalValues.Center : XLAlignmentVerticalValues.Top;
        }
        public bool WrapText { set => Style.Alignment.WrapText = value; }
        public IFont Font => this;
        public IBorders Borders => this;

        public bool Bold { set => Style.Font.Bold = value; }
        public double Size { set => Style.Font.FontSize = value; }
        public Color RGBColor { set => Style.Font.FontColor = XLColor.FromColor(value.Value); }
        ExcelKnownColors IFont.Color { set => Style.Font.FontColor = ExcelEngine.ToXL(value); }

        public IBorder this[ExcelBordersIndex index] => new Border(Style.Border, index);
    }

    internal sealed class Border(IXLBorder border, ExcelBordersIndex index) : IBorder
    {
        public ExcelLineStyle LineStyle
        {
            set
            {
                var style = value == ExcelLineStyle.Thin ? XLBorderStyleValues.Thin : XLBorderStyleValues.Medium;
                switch (index)
                {
                    case ExcelBordersIndex.EdgeTop: border.TopBorder = style; break;
                    case ExcelBordersIndex.EdgeBottom: border.BottomBorder = style; break;
                    case ExcelBordersIndex.EdgeLeft: border.LeftBorder = style; break;
                    default: border.RightBorder = style; break;
                }
            }
        }

        public ExcelKnownColors Color
        {
            set
            {
                var color = ExcelEngine.ToXL(value);
                switch (index)
                {
                    case ExcelBordersIndex.EdgeTop: border.TopBorderColor = color; break;
                    case ExcelBordersIndex.EdgeBottom: border.BottomBorderColor = color; break;
                    case ExcelBordersIndex.EdgeLeft: border.LeftBorderColor = color; break;
                    default: border.RightBorderColor = color; break;
                }
            }
        }
    }
}
