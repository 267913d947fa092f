// Stand-in for the SpreadsheetLight library, written for this project. It holds only the members
// the program calls, and writes a real .xlsx (one sheet "Sheet1") through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DColor = System.Drawing.Color;

namespace SpreadsheetLight
{
    public class SLFont
    {
        public bool? Bold { get; set; }
        public double? FontSize { get; set; }
        public DColor FontColor { get; set; }
    }

    public class SLFill
    {
        internal PatternValues? Pattern;
        internal DColor Foreground, Background;

        public void SetPattern(PatternValues patternType, DColor foregroundColor, DColor backgroundColor)
        {
            Pattern = patternType;
            Foreground = foregroundColor;
            Background = backgroundColor;
        }
    }

    public class SLAlignment
    {
        public HorizontalAlignmentValues? Horizontal { get; set; }
    }

    public class SLBorderProperties
    {
        public BorderStyleValues? BorderStyle { get; set; }
    }

    public class SLBorder
    {
        public SLBorderProperties LeftBorder { get; } = new SLBorderProperties();
        public SLBorderProperties RightBorder { get; } = new SLBorderProperties();
        public SLBorderProperties TopBorder { get; } = new SLBorderProperties();
        public SLBorderProperties BottomBorder { get; } = new SLBorderProperties();
    }

    public class SLStyle
    {
        internal SLStyle() { }
        public SLFont Font { get; } = new SLFont();
        public SLFill Fill { get; } = new SLFill();
        public SLAlignment Alignment { get; } = new SLAlignment();
        public SLBorder Border { get; } = new SLBorder();
        public string FormatCode { get; set; }
    }

    public class SLDocument
    {
        readonly SortedDictionary<(int Row, int Col), Cell> cells = new SortedDictionary<(int Row, int Col), Cell>();
        readonly List<int[]> merges = new List<int[]>();
        readonly SortedDictionary<int, double> widths = new SortedDictionary<int, double>();
        // Style parts, each kept once; the first entries are the defaults a workbook needs.
        readonly List<OpenXmlElement> fonts = new List<OpenXmlElement> { NewFont(null, 11, DColor.Empty) };
        readonly List<OpenXmlElement> fills = new List<OpenXmlElement> { NewFill(PatternValues.None, DColor.Empty, DColor.Empty), NewFill(PatternValues.Gray125, DColor.Empty, DColor.Empty) };
        readonly List<OpenXmlElement> borders = new List<OpenXmlElement> { NewBorder(new SLBorder()) };
        readonly List<string> formatCodes = new List<string>();
        readonly List<OpenXmlElement> formats = new List<OpenXmlElement> { new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 } };

        static string Argb(DColor c) { return "FF" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2"); }

        static OpenXmlElement NewFont(bool? bold, double size, DColor color)
        {
            Font f = new Font();
            if (bold == true) f.Append(new Bold());
            f.Append(new FontSize { Val = size });
            if (!color.IsEmpty) f.Append(new Color { Rgb = Argb(color) });
            f.Append(new FontName { Val = "Calibri" });
            return f;
        }

        static OpenXmlElement NewFill(PatternValues pattern, DColor fg, DColor bg)
        {
            PatternFill p = new PatternFill { PatternType = pattern };
            if (!fg.IsEmpty) p.Append(new ForegroundColor { Rgb = Argb(fg) });
            if (!bg.IsEmpty) p.Append(new BackgroundColor { Rgb = Argb(bg) });
            return new Fill(p);
        }

        static OpenXmlElement NewBorder(SLBorder b)
        {
            Border x = new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder());
            SLBorderProperties[] sides = { b.LeftBorder, b.RightBorder, b.TopBorder, b.BottomBorder };
            for (int i = 0; i < sides.Length; i++)
                if (sides[i].BorderStyle.HasValue) ((BorderPropertiesType)x.ChildElements[i]).Style = sides[i].BorderStyle.Value;
            return x;
        }

        /// <summary>Index of an equal element in the list, adding it when there is none.</summary>
        static uint IndexOf(List<OpenXmlElement> list, OpenXmlElement e)
        {
            int i = list.FindIndex(x => x.OuterXml == e.OuterXml);
            if (i < 0) { list.Add(e); i = list.Count - 1; }
            return (uint)i;
        }

        static string Reference(int row, int col)
        {
            string letters = "";
            for (int c = col; c > 0; c = (c - 1) / 26) letters = (char)('A' + (c - 1) % 26) + letters;
            return letters + row;
        }

        Cell CellAt(int row, int col)
        {
            var key = (row, col);
            if (!cells.TryGetValue(key, out Cell c)) cells[key] = c = new Cell { CellReference = Reference(row, col) };
            return c;
        }

        /// <summary>A text that starts with "=" is stored as a formula.</summary>
        public void SetCellValue(int rowIndex, int columnIndex, string data)
        {
            Cell c = CellAt(rowIndex, columnIndex);
            c.RemoveAllChildren();
            if (data.StartsWith("="))
            {
                c.DataType = null;
                c.Append(new CellFormula(data.Substring(1)));
            }
            else
            {
                c.DataType = CellValues.InlineString;
                c.Append(new InlineString(new Text(data) { Space = SpaceProcessingModeValues.Preserve }));
            }
        }

        public void SetCellValue(int rowIndex, int columnIndex, decimal data)
        {
            Cell c = CellAt(rowIndex, columnIndex);
            c.RemoveAllChildren();
            c.DataType = null;
            c.Append(new CellValue(data.ToString(CultureInfo.InvariantCulture)));
        }

        public SLStyle CreateStyle() { return new SLStyle(); }

        /// <summary>The style is taken as it is now; later changes to it do not reach the cell.</summary>
        public void SetCellStyle(int rowIndex, int columnIndex, SLStyle style)
        {
            CellFormat xf = new CellFormat
            {
                NumberFormatId = 0,
                FontId = IndexOf(fonts, NewFont(style.Font.Bold, style.Font.FontSize ?? 11, style.Font.FontColor)),
                FillId = IndexOf(fills, NewFill(style.Fill.Pattern ?? PatternValues.None, style.Fill.Foreground, style.Fill.Background)),
                BorderId = IndexOf(borders, NewBorder(style.Border)),
                ApplyFont = true, ApplyFill = true, ApplyBorder = true
            };
            if (style.FormatCode != null)
            {
                if (!formatCodes.Contains(style.FormatCode)) formatCodes.Add(style.FormatCode);
                xf.NumberFormatId = (uint)(164 + formatCodes.IndexOf(style.FormatCode));
                xf.ApplyNumberFormat = true;
            }
            if (style.Alignment.Horizontal.HasValue)
            {
                xf.Append(new Alignment { Horizontal = style.Alignment.Horizontal.Value });
                xf.ApplyAlignment = true;
            }
            CellAt(rowIndex, columnIndex).StyleIndex = IndexOf(formats, xf);
        }

        /// <summary>
        /// Records the range as given and returns nothing, with no check against other merges;
        /// SpreadsheetLight's MergeWorksheetCells returns a bool and gives false when the merge
        /// cannot be made, such as when it overlaps an existing merged range.
        /// </summary>
        public void MergeWorksheetCells(int startRowIndex, int startColumnIndex, int endRowIndex, int endColumnIndex)
        {
            merges.Add(new[] { startRowIndex, startColumnIndex, endRowIndex, endColumnIndex });
        }

        /// <summary>
        /// Sets each column's width from the longest content of its cells, scaled by the font
        /// size. Merged cells do not count, as in Excel. Column indexes start at 1.
        /// </summary>
        public void AutoFitColumn(int startColumnIndex, int endColumnIndex)
        {
            foreach (KeyValuePair<(int Row, int Col), Cell> kv in cells)
            {
                int row = kv.Key.Row, col = kv.Key.Col;
                if (col < startColumnIndex || col > endColumnIndex || merges.Any(m => row >= m[0] && row <= m[2] && col >= m[1] && col <= m[3])) continue;
                Font font = (Font)fonts[(int)((CellFormat)formats[(int)(kv.Value.StyleIndex?.Value ?? 0)]).FontId.Value];
                // The width is the text's character count times font size over 11, plus 2, capped
                // at 255. For example, 20 characters at size 11 give 22, and at size 22 give 42. A
                // formula cell counts its formula text, not its result. SpreadsheetLight instead
                // measures the text as it would be drawn.
                double width = Math.Min(255, kv.Value.InnerText.Length * font.FontSize.Val.Value / 11 + 2);
                widths[col] = Math.Max(width, widths.TryGetValue(col, out double w) ? w : 0);
            }
        }

        public void SaveAs(string fileName)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart book = doc.AddWorkbookPart();
                Stylesheet styles = new Stylesheet();
                if (formatCodes.Count > 0)
                    styles.Append(new NumberingFormats(formatCodes.Select((f, i) => new NumberingFormat { NumberFormatId = (uint)(164 + i), FormatCode = f })));
                styles.Append(new Fonts(fonts.Select(e => e.CloneNode(true))), new Fills(fills.Select(e => e.CloneNode(true))),
                    new Borders(borders.Select(e => e.CloneNode(true))),
                    new CellStyleFormats(new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }),
                    new CellFormats(formats.Select(e => e.CloneNode(true))));
                book.AddNewPart<WorkbookStylesPart>().Stylesheet = styles;

                Worksheet sheet = new Worksheet();
                if (widths.Count > 0)
                    sheet.Append(new Columns(widths.Select(w => new Column { Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, CustomWidth = true })));
                sheet.Append(new SheetData(cells.GroupBy(kv => kv.Key.Row).Select(g =>
                    new Row(g.Select(kv => kv.Value.CloneNode(true))) { RowIndex = (uint)g.Key })));
                if (merges.Count > 0)
                    sheet.Append(new MergeCells(merges.Select(m => new MergeCell { Reference = Reference(m[0], m[1]) + ":" + Reference(m[2], m[3]) })));
                WorksheetPart part = book.AddNewPart<WorksheetPart>();
                part.Worksheet = sheet;

                // No cached results are written, so the formulas are worked out when the file opens.
                book.Workbook = new Workbook(new Sheets(new Sheet { Id = book.GetIdOfPart(part), SheetId = 1, Name = "Sheet1" }),
                    new CalculationProperties { FullCalculationOnLoad = true });
            }
        }
    }
}
