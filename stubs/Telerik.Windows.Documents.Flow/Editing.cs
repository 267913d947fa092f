// Stand-in for Telerik.Windows.Documents.Flow (Telerik Document Processing), written for this
// project. It holds only the members the program calls: the editor that inserts paragraphs, text
// and whole documents at a position.
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Flow.Model.Lists;
using Telerik.Windows.Documents.Flow.Model.Styles;

namespace Telerik.Windows.Documents.Flow.Model.Editing
{
    public enum ConflictingStylesResolutionMode { UseTargetStyle }

    public class InsertDocumentOptions
    {
        public ConflictingStylesResolutionMode ConflictingStylesResolutionMode { get; set; }
    }

    /// <summary>The position is before inline number "position" of "paragraph".</summary>
    public class RadFlowDocumentEditor
    {
        readonly RadFlowDocument document;
        Paragraph paragraph;
        int position;

        /// <summary>The position is the start of the document.</summary>
        public RadFlowDocumentEditor(RadFlowDocument document) { this.document = document; }

        internal RadFlowDocumentEditor(Paragraph paragraph, int position)
        {
            document = paragraph.Document;
            this.paragraph = paragraph;
            this.position = position;
        }

        /// <summary>The paragraph at the position; in an empty document, a new one.</summary>
        Paragraph Current
        {
            get
            {
                if (paragraph == null)
                {
                    Section s = document.Sections.FirstOrDefault() ?? document.Sections.AddSection();
                    paragraph = s.Blocks.FirstOrDefault() as Paragraph;
                    if (paragraph == null) s.Blocks.Insert(0, paragraph = new Paragraph());
                }
                return paragraph;
            }
        }

        /// <summary>Moves the inlines after the position to a new paragraph with the same properties, placed next.</summary>
        Paragraph Split()
        {
            Paragraph p = Current, tail = p.CloneEmpty();
            foreach (InlineBase i in p.Inlines.Skip(position).ToList()) tail.Inlines.Add(i);
            p.Inlines.RemoveRange(position, p.Inlines.Count - position);
            BlockCollection blocks = ((BlockContainerBase)p.Parent).Blocks;
            blocks.Insert(blocks.Items.IndexOf(p) + 1, tail);
            return tail;
        }

        public void InsertParagraph()
        {
            paragraph = Split();
            position = 0;
        }

        public void InsertText(string text)
        {
            Current.Inlines.Insert(position++, new Run { Text = text });
        }

        /// <summary>
        /// Inserts the blocks of all the source's sections. As when pasting, the first source
        /// paragraph joins the paragraph at the position and gives it its properties, and the rest
        /// of that paragraph follows the last source block. The position ends before that rest.
        /// Styles whose id the target has keep the target's definition (UseTargetStyle).
        /// </summary>
        public void InsertDocument(RadFlowDocument sourceDocument, InsertDocumentOptions insertOptions)
        {
            foreach (Style s in sourceDocument.StyleRepository.Items)
                if (document.StyleRepository.GetStyle(s.Id) == null) document.StyleRepository.Items.Add(s);
            foreach (List l in sourceDocument.Lists) document.Lists.Add(l);

            List<BlockBase> blocks = sourceDocument.Sections.SelectMany(s => s.Blocks).ToList();
            Paragraph target = Current, tail = Split();
            if (blocks.FirstOrDefault() is Paragraph first)
            {
                blocks.RemoveAt(0);
                foreach (InlineBase i in first.Inlines) target.Inlines.Add(i);
                target.StyleId = first.StyleId;
                target.ListId = first.ListId;
                target.ListLevel = first.ListLevel;
                target.Properties = first.Properties;
            }
            BlockCollection into = ((BlockContainerBase)target.Parent).Blocks;
            int at = into.Items.IndexOf(target) + 1;
            foreach (BlockBase b in blocks) into.Insert(at++, b);
            paragraph = tail;
            position = 0;
        }
    }
}
