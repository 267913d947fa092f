// Stand-in for the Elistia.DotNetRtfWriter library, written for this project. It holds only the
// members the program calls, and writes real RTF: font and colour tables, paragraphs and tables.
// Sizes and widths are in points, as in the library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Elistia.DotNetRtfWriter
{
    public enum PaperSize { A4 }
    public enum PaperOrientation { Portrait }
    public enum Lcid { Spanish = 1034 }
    public enum Align { Left, Center }
    public enum FontStyleFlag { Bold, Underline }
    public enum Direction { Bottom }
    public enum BorderStyle { Single, Dotted }

    public class FontDescriptor
    {
        internal readonly int Index;
        internal FontDescriptor(int index) { Index = index; }
    }

    public class ColorDescriptor
    {
        internal readonly int Index;
        internal ColorDescriptor(int index) { Index = index; }
    }

    public class RtfColor
    {
        internal readonly int R, G, B;
        public RtfColor(int red, int green, int blue) { R = red; G = green; B = blue; }
        public RtfColor(string hex) : this(Convert.ToInt32(hex.Substring(0, 2), 16), Convert.ToInt32(hex.Substring(2, 2), 16), Convert.ToInt32(hex.Substring(4, 2), 16)) { }
        public RtfColor(System.Drawing.Color color) : this(color.R, color.G, color.B) { }
    }

    public class RtfFontStyle
    {
        static readonly string[] Words = { @"\b", @"\ul" };
        readonly List<FontStyleFlag> flags = new List<FontStyleFlag>();
        public void addStyle(FontStyleFlag flag) { if (!flags.Contains(flag)) flags.Add(flag); }
        internal void Render(StringBuilder sb) { foreach (FontStyleFlag f in flags) sb.Append(Words[(int)f]); }
    }

    public class RtfCharFormat
    {
        public FontDescriptor Font { get; set; }
        public FontDescriptor AnsiFont { get; set; }
        public float FontSize { get; set; }
        public RtfFontStyle FontStyle { get; } = new RtfFontStyle();

        internal string Render()
        {
            StringBuilder sb = new StringBuilder();
            FontDescriptor font = Font ?? AnsiFont;
            if (font != null) sb.Append(@"\f" + font.Index);
            if (FontSize > 0) sb.Append(@"\fs" + (int)Math.Round(FontSize * 2));
            FontStyle.Render(sb);
            return sb.ToString();
        }
    }

    public class RtfParagraph
    {
        string text = "";
        public Align Alignment { get; set; }
        public RtfCharFormat DefaultCharFormat { get; } = new RtfCharFormat();
        public void setText(string text) { this.text = text; }

        /// <summary>Writes the paragraph without its closing \par or \cell.</summary>
        internal void Render(StringBuilder sb, string outerFormat, bool inTable)
        {
            string format = outerFormat + DefaultCharFormat.Render();
            sb.Append(@"\pard" + (inTable ? @"\intbl" : "") + (Alignment == Align.Center ? @"\qc" : @"\ql") + "{" + format + (format.Length > 0 ? " " : ""));
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append(@"\line ");
                else if (c > 127) sb.Append(@"\u" + (short)c + "?");
                else if (c != '\r') sb.Append(c);
            }
            sb.Append('}');
        }
    }

    public class RtfBlockList
    {
        internal readonly List<object> Blocks = new List<object>();
        public RtfCharFormat DefaultCharFormat { get; } = new RtfCharFormat();

        public RtfParagraph addParagraph()
        {
            RtfParagraph p = new RtfParagraph();
            Blocks.Add(p);
            return p;
        }
    }

    public class RtfTableCell : RtfBlockList
    {
        public ColorDescriptor BackgroundColour { get; set; }
    }

    public class Margins
    {
        /// <summary>
        /// Only one side is stored, reached through Direction.Bottom. The library's Margins holds
        /// all four sides, but here no other Direction member exists to ask for them.
        /// </summary>
        readonly float[] values = new float[1];
        public float this[Direction side] { get { return values[(int)side]; } set { values[(int)side] = value; } }
    }

    public class RtfTable
    {
        readonly RtfTableCell[,] cells;
        readonly float[] widths;
        string inner, outer;

        internal RtfTable(int rows, int cols, float width, float fontSize)
        {
            cells = new RtfTableCell[rows, cols];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++) cells[r, c] = new RtfTableCell();
            widths = new float[cols];
            for (int c = 0; c < cols; c++) widths[c] = width / cols;
            DefaultCharFormat.FontSize = fontSize;
        }

        public RtfCharFormat DefaultCharFormat { get; } = new RtfCharFormat();
        public Margins Margins { get; } = new Margins();
        public ColorDescriptor HeaderBackgroundColour { get; set; }
        public ColorDescriptor RowBackgroundColour { get; set; }
        public ColorDescriptor RowAltBackgroundColour { get; set; }
        public int ColCount { get { return widths.Length; } }
        public void setColWidth(int col, float width) { widths[col] = width; }
        public RtfTableCell cell(int row, int col) { return cells[row, col]; }
        public void setInnerBorder(BorderStyle style, float width) { inner = Border(style, width); }
        public void setOuterBorder(BorderStyle style, float width) { outer = Border(style, width); }

        static string Border(BorderStyle style, float width)
        {
            return (style == BorderStyle.Dotted ? @"\brdrdot" : @"\brdrs") + @"\brdrw" + RtfDocument.Twips(width);
        }

        static string Side(string word, string border) { return border == null ? "" : word + border; }

        internal void Render(StringBuilder sb)
        {
            int rows = cells.GetLength(0), cols = widths.Length;
            string tableFormat = DefaultCharFormat.Render();
            for (int r = 0; r < rows; r++)
            {
                sb.Append(@"\trowd\trgaph108");
                if (Margins[Direction.Bottom] > 0) sb.Append(@"\trpaddb" + RtfDocument.Twips(Margins[Direction.Bottom]) + @"\trpaddfb3");
                ColorDescriptor rowColour = r == 0 && HeaderBackgroundColour != null ? HeaderBackgroundColour : r % 2 == 1 ? RowBackgroundColour : RowAltBackgroundColour;
                float right = 0;
                for (int c = 0; c < cols; c++)
                {
                    sb.Append(Side(@"\clbrdrt", r == 0 ? outer : inner) + Side(@"\clbrdrl", c == 0 ? outer : inner)
                        + Side(@"\clbrdrb", r == rows - 1 ? outer : inner) + Side(@"\clbrdrr", c == cols - 1 ? outer : inner));
                    ColorDescriptor colour = cells[r, c].BackgroundColour ?? rowColour;
                    if (colour != null) sb.Append(@"\clcbpat" + colour.Index);
                    right += widths[c];
                    sb.Append(@"\cellx" + RtfDocument.Twips(right));
                }
                sb.AppendLine();
                for (int c = 0; c < cols; c++)
                {
                    RtfTableCell cell = cells[r, c];
                    if (cell.Blocks.Count == 0) sb.Append(@"\pard\intbl");
                    for (int i = 0; i < cell.Blocks.Count; i++)
                    {
                        if (i > 0) sb.Append(@"\par");
                        ((RtfParagraph)cell.Blocks[i]).Render(sb, tableFormat + cell.DefaultCharFormat.Render(), true);
                    }
                    sb.AppendLine(@"\cell");
                }
                sb.AppendLine(@"\row");
            }
            sb.AppendLine(@"\pard");
        }
    }

    public class RtfDocument : RtfBlockList
    {
        readonly List<string> fonts = new List<string> { "Times New Roman" };
        readonly List<RtfColor> colors = new List<RtfColor>();
        readonly Lcid lcid;

        /// <summary>A4 is the only size the program asks for, in portrait: 210 x 297 mm.</summary>
        public RtfDocument(PaperSize size, PaperOrientation orientation, Lcid lcid) { this.lcid = lcid; }

        internal static int Twips(float points) { return (int)Math.Round(points * 20); }

        public FontDescriptor createFont(string name)
        {
            if (!fonts.Contains(name)) fonts.Add(name);
            return new FontDescriptor(fonts.IndexOf(name));
        }

        /// <summary>Entry 0 of the colour table is the automatic colour, so the first colour is 1.</summary>
        public ColorDescriptor createColor(RtfColor color)
        {
            colors.Add(color);
            return new ColorDescriptor(colors.Count);
        }

        public RtfTable addTable(int rows, int cols, float width, float fontSize)
        {
            RtfTable t = new RtfTable(rows, cols, width, fontSize);
            Blocks.Add(t);
            return t;
        }

        public void save(string path)
        {
            StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0\deflang" + (int)lcid + @"{\fonttbl");
            for (int i = 0; i < fonts.Count; i++) sb.Append(@"{\f" + i + @"\fnil " + fonts[i] + ";}");
            sb.Append(@"}{\colortbl ;");
            foreach (RtfColor c in colors) sb.Append(@"\red" + c.R + @"\green" + c.G + @"\blue" + c.B + ";");
            sb.AppendLine(@"}\paperw11906\paperh16838\margl1440\margr1440\margt1440\margb1440\uc1");
            foreach (object block in Blocks)
            {
                if (block is RtfTable table) table.Render(sb);
                else
                {
                    ((RtfParagraph)block).Render(sb, "", false);
                    sb.AppendLine(@"\par");
                }
            }
            sb.Append('}');
            File.WriteAllText(path, sb.ToString(), Encoding.ASCII);
        }
    }
}
