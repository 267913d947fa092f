// Stand-in for Telerik.Windows.Documents.Flow (Telerik Document Processing), written for this
// project. It holds only the members the program calls: DOCX export of the flow document model,
// written through DocumentFormat.OpenXml (styles, numbering, sections with header and footer,
// paragraphs, runs and tables).
using System;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Lists;
using Telerik.Windows.Documents.Flow.Model.Styles;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Telerik.Windows.Documents.Flow.FormatProviders.Docx
{
    public class DocxFormatProvider
    {
        public void Export(RadFlowDocument document, Stream output)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                using (WordprocessingDocument package = WordprocessingDocument.Create(buffer, WordprocessingDocumentType.Document))
                {
                    MainDocumentPart main = package.AddMainDocumentPart();
                    main.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(document.StyleRepository.Items.Select(s =>
                    {
                        // Every style is written as a paragraph style with a name, an optional
                        // link, and paragraph and run properties, unlike Telerik, which keeps each
                        // style's type, such as character or table, and its base style.
                        W.Style style = new W.Style(new W.StyleName { Val = s.Name }) { Type = W.StyleValues.Paragraph, StyleId = s.Id };
                        if (document.StyleRepository.GetStyle(s.LinkedStyleId ?? "") != null) style.Append(new W.LinkedStyle { Val = s.LinkedStyleId });
                        style.Append(Paragraph(new W.StyleParagraphProperties(), s.ParagraphProperties), Character(new W.StyleRunProperties(), s.CharacterProperties));
                        return style;
                    }));
                    if (document.Lists.Any())
                        main.AddNewPart<NumberingDefinitionsPart>().Numbering = new W.Numbering(document.Lists.Select(l => new W.AbstractNum(l.Levels.Select((v, i) =>
                            new W.Level(new W.StartNumberingValue { Val = v.Start }, new W.NumberingFormat { Val = new W.NumberFormatValues(v.NumberFormat) },
                                new W.LevelText { Val = v.LevelText }, Paragraph(new W.PreviousParagraphProperties(), v.ParagraphProperties),
                                Character(new W.NumberingSymbolRunProperties(), v.CharacterProperties)) { LevelIndex = i })) { AbstractNumberId = l.Id })
                            .Concat<OpenXmlElement>(document.Lists.Select(l => new W.NumberingInstance(new W.AbstractNumId { Val = l.Id }) { NumberID = l.Id })));

                    W.Body body = new W.Body();
                    Section[] sections = document.Sections.ToArray();
                    for (int i = 0; i < sections.Length; i++)
                    {
                        Section s = sections[i];
                        body.Append(s.Blocks.Select(Block));
                        W.SectionProperties properties = new W.SectionProperties();
                        if (s.Header != null)
                        {
                            // Only one header and one footer, both of the default type, are
                            // written per section, while Telerik also exports first-page and
                            // even-page headers and footers.
                            HeaderPart part = main.AddNewPart<HeaderPart>();
                            part.Header = new W.Header(Blocks(s.Header));
                            properties.Append(new W.HeaderReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(part) });
                        }
                        if (s.Footer != null)
                        {
                            FooterPart part = main.AddNewPart<FooterPart>();
                            part.Footer = new W.Footer(Blocks(s.Footer));
                            properties.Append(new W.FooterReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(part) });
                        }
                        properties.Append(new W.PageSize { Width = (uint)s.Page[0], Height = (uint)s.Page[1] },
                            new W.PageMargin { Left = (uint)s.Page[2], Right = (uint)s.Page[3], Top = s.Page[4], Bottom = s.Page[5], Header = 720, Footer = 720, Gutter = 0 });
                        if (i == sections.Length - 1) body.Append(properties);
                        else
                        {
                            // A section that is not the last ends with a paragraph that holds its properties.
                            W.Paragraph last = s.Blocks.LastOrDefault() is Paragraph ? (W.Paragraph)body.LastChild : body.AppendChild(new W.Paragraph(new W.ParagraphProperties()));
                            last.ParagraphProperties.Append(properties);
                        }
                    }
                    main.Document = new W.Document(body);
                }
                buffer.WriteTo(output);
            }
        }

        /// <summary>Appends the element to the parent with the lengths that are set, in twips; without any, it is left out.</summary>
        static void Twips(OpenXmlElement parent, OpenXmlElement e, params ValueTuple<string, double?>[] lengths)
        {
            foreach (ValueTuple<string, double?> l in lengths)
                if (l.Item2.HasValue) e.SetAttribute(new OpenXmlAttribute("w", l.Item1, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ((int)Math.Round(l.Item2.Value * 15)).ToString()));
            if (e.HasAttributes) parent.Append(e);
        }

        static T Paragraph<T>(T e, ParagraphProperties p) where T : OpenXmlElement
        {
            Twips(e, new W.SpacingBetweenLines(), ("before", p.SpacingBefore), ("after", p.SpacingAfter.LocalValue));
            Twips(e, new W.Indentation(), ("left", p.LeftIndent.LocalValue), ("hanging", p.HangingIndent.LocalValue), ("firstLine", p.FirstLineIndent));
            if (p.TextAlignment.LocalValue.HasValue)
                e.Append(new W.Justification { Val = new[] { W.JustificationValues.Left, W.JustificationValues.Center, W.JustificationValues.Right, W.JustificationValues.Both }[(int)p.TextAlignment.LocalValue.Value] });
            return e;
        }

        static T Character<T>(T e, CharacterProperties c) where T : OpenXmlElement
        {
            if (c.FontFamily != null) e.Append(new W.RunFonts { Ascii = c.FontFamily, HighAnsi = c.FontFamily, ComplexScript = c.FontFamily });
            if (c.Bold) e.Append(new W.Bold());
            if (c.FontStyle.LocalValue.HasValue) e.Append(new W.Italic { Val = c.FontStyle.LocalValue.Value.Italic });
            if (c.Color != null) e.Append(new W.Color { Val = c.Color });
            if (c.FontSize.LocalValue.HasValue) e.Append(new W.FontSize { Val = ((int)Math.Round(c.FontSize.LocalValue.Value * 1.5)).ToString() });
            if (c.Underline) e.Append(new W.Underline { Val = W.UnderlineValues.Single });
            return e;
        }

        /// <summary>The blocks of a header, footer or cell, which must end with a paragraph.</summary>
        static OpenXmlElement[] Blocks(BlockContainerBase container)
        {
            OpenXmlElement[] blocks = container.Blocks.Select(Block).ToArray();
            return blocks.LastOrDefault() is W.Paragraph ? blocks : blocks.Concat(new[] { new W.Paragraph() }).ToArray();
        }

        static OpenXmlElement Block(BlockBase block)
        {
            if (block is Paragraph p)
            {
                W.ParagraphProperties properties = new W.ParagraphProperties();
                if (p.StyleId != null) properties.Append(new W.ParagraphStyleId { Val = p.StyleId });
                if (p.ListId >= 0) properties.Append(new W.NumberingProperties(new W.NumberingLevelReference { Val = p.ListLevel }, new W.NumberingId { Val = p.ListId }));
                W.Paragraph paragraph = new W.Paragraph(Paragraph(properties, p.Properties));
                // Only runs reach the output; other inlines, such as images, fields or hyperlinks,
                // are dropped, whereas Telerik exports them.
                foreach (Run r in p.Inlines.OfType<Run>()) paragraph.Append(Run(r));
                return paragraph;
            }
            Table t = (Table)block;
            int[] widths = t.Rows.OrderByDescending(r => r.Cells.Count).FirstOrDefault()?.Cells.Select(c => c.Width > 0 ? c.Width : 2000).ToArray() ?? new int[0];
            double scale = t.PreferredWidth != null && widths.Sum() > 0 ? t.PreferredWidth.Value * 15 / widths.Sum() : 1;
            W.TableProperties tableProperties = new W.TableProperties(new W.TableWidth { Width = ((int)(widths.Sum() * scale)).ToString(), Type = W.TableWidthUnitValues.Dxa });
            if (t.Borders)
                tableProperties.Append(new W.TableBorders(new W.TopBorder { Val = W.BorderValues.Single, Size = 4 }, new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 }, new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                    new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 }, new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 }));
            W.Table table = new W.Table(tableProperties, new W.TableGrid(widths.Select(w => new W.GridColumn { Width = ((int)(w * scale)).ToString() })));
            foreach (TableRow row in t.Rows)
                table.Append(new W.TableRow(row.Cells.Select(c =>
                {
                    W.TableCellProperties cellProperties = new W.TableCellProperties(new W.TableCellWidth { Width = ((int)((c.Width > 0 ? c.Width : 2000) * scale)).ToString(), Type = W.TableWidthUnitValues.Dxa });
                    if (c.Shading != null) cellProperties.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = c.Shading });
                    return new W.TableCell(new OpenXmlElement[] { cellProperties }.Concat(Blocks(c)));
                })));
            return table;
        }

        /// <summary>Line breaks, tabs and page breaks in the text become their own elements.</summary>
        static W.Run Run(Run r)
        {
            W.Run run = new W.Run(Character(new W.RunProperties(), r.Properties));
            StringBuilder text = new StringBuilder();
            foreach (char c in r.Text + "\0")
            {
                if (c >= ' ') { text.Append(c); continue; }
                if (text.Length > 0) run.Append(new W.Text(text.ToString()) { Space = SpaceProcessingModeValues.Preserve });
                text.Clear();
                if (c == '\n') run.Append(new W.Break());
                else if (c == '\t') run.Append(new W.TabChar());
                else if (c == '\f') run.Append(new W.Break { Type = W.BreakValues.Page });
            }
            return run;
        }
    }
}
