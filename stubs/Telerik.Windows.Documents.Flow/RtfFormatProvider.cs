// Stand-in for Telerik.Windows.Documents.Flow (Telerik Document Processing), written for this
// project. It holds only the members the program calls: RTF import into the flow document model.
// It reads the font, colour and style tables, lists, sections with page size, margins, header and
// footer, paragraphs, runs (font, size, colour, bold, italic, underline) and tables; pictures,
// fields' instructions and other groups it does not know are left out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Lists;
using Telerik.Windows.Documents.Flow.Model.Styles;

namespace Telerik.Windows.Documents.Flow.FormatProviders.Rtf
{
    /// <summary>
    /// Import runs an RtfReader that scans the text one character at a time. An opening brace
    /// pushes a clone of the current State, and a closing brace runs that group's OnClose and pops
    /// back. A backslash starts a control word with an optional signed number, and other characters
    /// are text routed by the current Destination. Body text gathers until a format or structure
    /// word flushes it as a run with the current character format. \par and \cell end paragraphs
    /// into the container or a table cell, \row builds a row, and \sect starts a section that
    /// copies the last page setup. Font, colour, style and list tables fill maps that later body
    /// words look up by number, and header and footer groups swap the paragraph and container,
    /// restoring them when the group closes.
    /// </summary>
    public class RtfFormatProvider
    {
        public RadFlowDocument Import(string input) { return new RtfReader(input).Read(); }
    }

    class RtfReader
    {
        enum Destination { Body, Skip, FontTable, ColorTable, StyleSheet, StyleEntry, ListTable, ListOverrideTable, LevelText }

        /// <summary>What a group changes; a closing brace brings back the enclosing group's state.</summary>
        class State
        {
            public Destination Destination;
            public bool Bold, Italic, Underline;
            public int FontSize = 24, Font = -1, Color, UnicodeSkip = 1;
            public ParagraphProperties Properties; // what paragraph words change outside the body
            public Action OnClose;
            public State Clone() { State s = (State)MemberwiseClone(); s.OnClose = null; return s; }
        }

        /// <summary>
        /// The headerl, headerf, footerl and footerf groups, for left and first pages, are skipped,
        /// so each section keeps only its default header and footer, while the library also imports
        /// even-page and first-page headers and footers.
        /// </summary>
        static readonly HashSet<string> Skipped = new HashSet<string> { "info", "pict", "object", "shp", "shppict", "nonshppict", "fldinst", "listtext", "pntext",
            "levelnumbers", "listname", "filetbl", "revtbl", "headerl", "headerf", "footerl", "footerf", "xe", "tc" };
        static readonly Dictionary<string, string> Symbols = new Dictionary<string, string> { { "line", "\n" }, { "tab", "\t" }, { "page", "\f" },
            { "emdash", "\u2014" }, { "endash", "\u2013" }, { "bullet", "\u2022" }, { "lquote", "\u2018" }, { "rquote", "\u2019" },
            { "ldblquote", "\u201C" }, { "rdblquote", "\u201D" }, { "emspace", " " }, { "enspace", " " } };
        static readonly Dictionary<int, string> NumberFormats = new Dictionary<int, string> { { 0, "decimal" }, { 1, "upperRoman" }, { 2, "lowerRoman" },
            { 3, "upperLetter" }, { 4, "lowerLetter" }, { 23, "bullet" }, { 255, "none" } };

        readonly string rtf;
        int index;
        readonly RadFlowDocument doc = new RadFlowDocument();
        readonly Stack<State> stack = new Stack<State>();
        State state = new State();
        bool starred;
        int skip, defaultFont;
        Encoding encoding = Encoding.GetEncoding(1252);
        readonly StringBuilder text = new StringBuilder(), name = new StringBuilder();

        Section section;
        BlockContainerBase container;
        Paragraph para = new Paragraph();
        bool inTable;
        Table table;
        List<TableCell> cells = new List<TableCell>();
        readonly List<int> cellRights = new List<int>();
        readonly List<string> cellShades = new List<string>();
        int cellIndex, shade;
        bool rowBorders;

        readonly Dictionary<int, string> fonts = new Dictionary<int, string>();
        readonly List<string> colors = new List<string>();
        int red = -1, green, blue;
        readonly Dictionary<int, string> styleIds = new Dictionary<int, string>();
        int entryNumber; // of the font or style being read
        readonly Dictionary<int, List> listsById = new Dictionary<int, List>(), listsByOverride = new Dictionary<int, List>();
        List list;
        int level, overrideListId;

        internal RtfReader(string rtf) { this.rtf = rtf; }

        ParagraphProperties Properties { get { return state.Destination == Destination.Body ? para.Properties : state.Properties ?? new ParagraphProperties(); } }

        internal RadFlowDocument Read()
        {
            container = section = doc.Sections.AddSection();
            while (index < rtf.Length)
            {
                char c = rtf[index++];
                if (c == '{')
                {
                    Flush();
                    stack.Push(state);
                    state = state.Clone();
                    if (state.Destination == Destination.StyleSheet) BeginStyle();
                }
                else if (c == '}')
                {
                    Flush();
                    state.OnClose?.Invoke();
                    if (stack.Count > 0) state = stack.Pop();
                }
                else if (c == '\\') Control();
                else if (c != '\r' && c != '\n') Text(c.ToString());
            }
            EndSection();
            return doc;
        }

        void Control()
        {
            char c = rtf[index++];
            if (!char.IsLetter(c))
            {
                if (c == '\'')
                {
                    Text(encoding.GetString(new[] { Convert.ToByte(rtf.Substring(index, 2), 16) }));
                    index += 2;
                }
                else if (c == '*') starred = true;
                else if (c == '~') Text("\u00A0");
                else if (c == '_') Text("\u2011");
                else if (c == '\r' || c == '\n') Word("par", 0, false);
                else if (c == '\\' || c == '{' || c == '}') Text(c.ToString());
                return;
            }
            int start = index - 1;
            while (index < rtf.Length && char.IsLetter(rtf[index])) index++;
            string word = rtf.Substring(start, index - start);
            int numberStart = index;
            if (index < rtf.Length && rtf[index] == '-') index++;
            while (index < rtf.Length && char.IsDigit(rtf[index])) index++;
            bool hasNumber = index > numberStart;
            int number = hasNumber ? int.Parse(rtf.Substring(numberStart, index - numberStart)) : 0;
            if (index < rtf.Length && rtf[index] == ' ') index++;
            Word(word, number, hasNumber);
        }

        void Word(string word, int n, bool hasNumber)
        {
            bool wasStarred = starred;
            starred = false;
            if (state.Destination == Destination.Skip) return;
            if (Symbols.TryGetValue(word, out string symbol)) { Text(symbol); return; }
            if (word == "u")
            {
                Text(((char)(n < 0 ? n + 65536 : n)).ToString());
                skip = state.UnicodeSkip;
                return;
            }
            if (state.Destination == Destination.Body) Flush();
            if (Skipped.Contains(word)) { state.Destination = Destination.Skip; return; }
            switch (word)
            {
                case "fonttbl": state.Destination = Destination.FontTable; return;
                case "colortbl": state.Destination = Destination.ColorTable; return;
                case "stylesheet": state.Destination = Destination.StyleSheet; return;
                case "listtable": state.Destination = Destination.ListTable; return;
                case "listoverridetable": state.Destination = Destination.ListOverrideTable; return;
                case "header": case "headerr": BeginHeaderFooter(new Header()); return;
                case "footer": case "footerr": BeginHeaderFooter(new Footer()); return;
                case "leveltext":
                    state.Destination = Destination.LevelText;
                    name.Clear();
                    state.OnClose = EndLevelText;
                    return;
            }
            if (wasStarred) { state.Destination = Destination.Skip; return; }
            ParagraphProperties pp = Properties;
            switch (word)
            {
                case "ansicpg": encoding = Encoding.GetEncoding(n); break;
                case "deff": defaultFont = n; break;
                case "uc": state.UnicodeSkip = n; break;
                case "f":
                    if (state.Destination == Destination.FontTable) entryNumber = n; else state.Font = n;
                    break;
                case "red": red = n; break;
                case "green": green = n; break;
                case "blue": blue = n; break;
                case "plain":
                    state.Bold = state.Italic = state.Underline = false;
                    state.FontSize = 24;
                    state.Font = -1;
                    state.Color = 0;
                    break;
                case "b": state.Bold = !hasNumber || n != 0; break;
                case "i": state.Italic = !hasNumber || n != 0; break;
                case "ul": state.Underline = !hasNumber || n != 0; break;
                case "ulnone": state.Underline = false; break;
                case "fs": state.FontSize = n; break;
                case "cf": state.Color = n; break;
                case "paperw": section.Page[0] = n; break;
                case "paperh": section.Page[1] = n; break;
                case "margl": section.Page[2] = n; break;
                case "margr": section.Page[3] = n; break;
                case "margt": section.Page[4] = n; break;
                case "margb": section.Page[5] = n; break;
                case "sect":
                    EndSection();
                    container = section = doc.Sections.AddSection();
                    break;
                case "pard":
                    para.Properties = new ParagraphProperties();
                    para.StyleId = null;
                    para.ListId = -1;
                    para.ListLevel = 0;
                    inTable = false;
                    break;
                case "s":
                    if (state.Destination == Destination.StyleEntry) entryNumber = n;
                    else para.StyleId = styleIds.TryGetValue(n, out string id) ? id : null;
                    break;
                case "ql": pp.TextAlignment.LocalValue = Alignment.Left; break;
                case "qc": pp.TextAlignment.LocalValue = Alignment.Center; break;
                case "qr": pp.TextAlignment.LocalValue = Alignment.Right; break;
                case "qj": pp.TextAlignment.LocalValue = Alignment.Justified; break;
                case "li": pp.LeftIndent.LocalValue = n / 15.0; break;
                case "fi":
                    if (n < 0) pp.HangingIndent.LocalValue = -n / 15.0; else pp.FirstLineIndent = n / 15.0;
                    break;
                case "sa": pp.SpacingAfter.LocalValue = n / 15.0; break;
                case "sb": pp.SpacingBefore = n / 15.0; break;
                case "par": EndParagraph(false); break;
                case "intbl": inTable = true; break;
                case "cell": EndParagraph(true); break;
                case "trowd":
                    cellRights.Clear();
                    cellShades.Clear();
                    break;
                case "clcbpat": shade = n; break;
                case "cellx":
                    cellRights.Add(n);
                    cellShades.Add(shade > 0 && shade < colors.Count ? colors[shade] : null);
                    shade = 0;
                    break;
                case "row": EndRow(); break;
                case "ls":
                    if (state.Destination == Destination.Body) para.ListId = listsByOverride.TryGetValue(n, out List l) ? l.Id : -1;
                    else if (listsById.TryGetValue(overrideListId, out List overridden))
                    {
                        listsByOverride[n] = overridden;
                        if (!doc.Lists.Contains(overridden)) doc.Lists.Add(overridden);
                    }
                    break;
                case "ilvl": para.ListLevel = n; break;
                case "list":
                    list = new List();
                    level = -1;
                    break;
                case "listlevel":
                    level++;
                    state.Properties = level < 9 ? list.Levels[level].ParagraphProperties : null;
                    break;
                case "levelnfc":
                case "levelnfcn":
                    if (level < 9) list.Levels[level].NumberFormat = NumberFormats.TryGetValue(n, out string format) ? format : "decimal";
                    break;
                case "levelstartat": if (level < 9) list.Levels[level].Start = n; break;
                case "listid":
                    if (state.Destination == Destination.ListTable) listsById[n] = list; else overrideListId = n;
                    break;
                default:
                    // Any cell or row border word only switches on one flag for the whole table,
                    // whereas the library keeps the style, width and colour of each border.
                    if (word.StartsWith("clbrdr") || word.StartsWith("trbrdr")) rowBorders = true;
                    break;
            }
        }

        void Text(string s)
        {
            if (skip > 0) { skip--; return; }
            switch (state.Destination)
            {
                case Destination.Body: text.Append(s); break;
                case Destination.FontTable:
                    if (s == ";") { fonts[entryNumber] = name.ToString().Trim(); name.Clear(); }
                    else name.Append(s);
                    break;
                case Destination.ColorTable:
                    if (s == ";")
                    {
                        colors.Add(red < 0 ? null : red.ToString("X2") + green.ToString("X2") + blue.ToString("X2"));
                        red = -1;
                        green = blue = 0;
                    }
                    break;
                case Destination.StyleEntry:
                case Destination.LevelText:
                    name.Append(s);
                    break;
            }
        }

        /// <summary>Makes a run of the text gathered since the last change of format.</summary>
        void Flush()
        {
            if (text.Length == 0) return;
            Run run = para.Inlines.AddRun(text.ToString());
            text.Clear();
            CopyFormat(run.Properties);
        }

        void CopyFormat(CharacterProperties p)
        {
            p.Bold = state.Bold;
            p.Underline = state.Underline;
            if (state.Italic) p.FontStyle.LocalValue = System.Windows.FontStyles.Italic;
            p.FontSize.LocalValue = state.FontSize * 2 / 3.0;
            p.FontFamily = fonts.TryGetValue(state.Font < 0 ? defaultFont : state.Font, out string font) ? font : null;
            p.Color = state.Color > 0 && state.Color < colors.Count ? colors[state.Color] : null;
        }

        /// <summary>Ends the paragraph into the container, or in a table into the cell; a new paragraph keeps its properties.</summary>
        void EndParagraph(bool cellEnd)
        {
            Flush();
            if (inTable)
            {
                if (table == null)
                {
                    table = (Table)container.Blocks.Add(new Table());
                    cells = new List<TableCell>();
                    cellIndex = 0;
                }
                while (cells.Count <= cellIndex) cells.Add(new TableCell());
                cells[cellIndex].Blocks.Add(para);
                if (cellEnd) cellIndex++;
            }
            else
            {
                table = null;
                container.Blocks.Add(para);
            }
            para = para.CloneEmpty();
        }

        /// <summary>As in a word processor, a section ends with a paragraph: the text after the last \par, or an empty one after a table.</summary>
        void EndSection()
        {
            inTable = false;
            if (text.Length > 0 || para.Inlines.Count > 0 || !(section.Blocks.LastOrDefault() is Paragraph)) EndParagraph(false);
        }

        void EndRow()
        {
            if (table == null) return;
            TableRow row = new TableRow { Parent = table };
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Parent = row;
                if (i < cellRights.Count)
                {
                    cells[i].Width = cellRights[i] - (i > 0 ? cellRights[i - 1] : 0);
                    cells[i].Shading = cellShades[i];
                }
                row.Cells.Add(cells[i]);
            }
            table.Rows.Add(row);
            table.Borders |= rowBorders;
            rowBorders = false;
            cells = new List<TableCell>();
            cellIndex = 0;
        }

        void BeginHeaderFooter(BlockContainerBase part)
        {
            part.Parent = section;
            if (part is Header h) section.Header = h; else section.Footer = (Footer)part;
            Paragraph savedPara = para;
            BlockContainerBase savedContainer = container;
            Table savedTable = table;
            bool savedInTable = inTable;
            para = new Paragraph();
            container = part;
            table = null;
            inTable = false;
            state.OnClose = () =>
            {
                if (para.Inlines.Count > 0) EndParagraph(false);
                para = savedPara;
                container = savedContainer;
                table = savedTable;
                inTable = savedInTable;
            };
        }

        /// <summary>A group in the style sheet is one paragraph style; character and table styles are starred and left out.</summary>
        void BeginStyle()
        {
            state.Destination = Destination.StyleEntry;
            state.Properties = new ParagraphProperties();
            entryNumber = 0;
            name.Clear();
            state.OnClose = () =>
            {
                string styleName = name.ToString().Split(';')[0].Split(',')[0].Trim();
                Match m = Regex.Match(styleName, @"^(heading|toc) (\d)$", RegexOptions.IgnoreCase);
                if (m.Success) styleName = (m.Groups[1].Value.Length == 3 ? "TOC " : "Heading ") + m.Groups[2].Value;
                string id = styleName.Replace(" ", "");
                if (styleName.Length == 0 || doc.StyleRepository.GetStyle(id) != null) return;
                Style style = new Style(id, styleName, state.Properties);
                CopyFormat(style.CharacterProperties);
                doc.StyleRepository.Items.Add(style);
                styleIds[entryNumber] = id;
            };
        }

        /// <summary>The level text starts with its length; characters below 10 stand for the number of that level.</summary>
        void EndLevelText()
        {
            if (level >= 9) return;
            string raw = name.ToString().Split(';')[0];
            ListLevel l = list.Levels[level];
            l.LevelText = l.NumberFormat == "bullet" ? "\u2022" : string.Concat(raw.Skip(1).Select(ch => ch < 10 ? "%" + (ch + 1) : ch.ToString()));
        }
    }
}
