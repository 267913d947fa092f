// Stand-in for Telerik.Windows.Documents.Flow (Telerik Document Processing), written for this
// project. It holds only the members the program calls: the flow document model that Memoria
// edits. Lengths and font sizes are in device independent pixels (1/96 inch), as in the library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Flow.Model.Editing;
using Telerik.Windows.Documents.Flow.Model.Lists;
using Telerik.Windows.Documents.Flow.Model.Styles;

namespace Telerik.Windows.Documents.Flow.Model
{
    /// <summary>
    /// Each collection's Insert sets the added element's Parent, Document climbs Parent links to
    /// the root, and EnumerateChildrenOfType walks Children depth first, giving an element before
    /// its own descendants. In the library, elements are created with their document. Here an
    /// element is only linked to a document once it is placed under a RadFlowDocument, and Document
    /// throws InvalidCastException for a tree whose root is not one.
    /// </summary>
    public abstract class DocumentElementBase
    {
        public DocumentElementBase Parent { get; internal set; }
        internal virtual IEnumerable<DocumentElementBase> Children { get { yield break; } }

        internal RadFlowDocument Document
        {
            get
            {
                DocumentElementBase e = this;
                while (e.Parent != null) e = e.Parent;
                return (RadFlowDocument)e;
            }
        }

        /// <summary>All descendants of the type, in document order (in a section: header, body, footer).</summary>
        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElementBase
        {
            foreach (DocumentElementBase child in Children)
            {
                if (child is T t) yield return t;
                foreach (T d in child.EnumerateChildrenOfType<T>()) yield return d;
            }
        }
    }

    public class DocumentElementCollection<T> : IEnumerable<T> where T : DocumentElementBase
    {
        readonly DocumentElementBase owner;
        internal readonly List<T> Items = new List<T>();
        internal DocumentElementCollection(DocumentElementBase owner) { this.owner = owner; }

        public int Count { get { return Items.Count; } }

        internal void Insert(int index, T item)
        {
            item.Parent = owner;
            Items.Insert(index, item);
        }

        internal T Add(T item)
        {
            Insert(Items.Count, item);
            return item;
        }

        public void RemoveAt(int index) { Items.RemoveAt(index); }
        public void RemoveRange(int index, int count) { Items.RemoveRange(index, count); }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SectionCollection : DocumentElementCollection<Section>
    {
        internal SectionCollection(RadFlowDocument owner) : base(owner) { }

        /// <summary>The new section takes the page setup of the last one.</summary>
        public Section AddSection()
        {
            Section s = new Section();
            if (Count > 0) s.Page = (int[])Items[Count - 1].Page.Clone();
            return Add(s);
        }
    }

    public class BlockCollection : DocumentElementCollection<BlockBase>
    {
        internal BlockCollection(BlockContainerBase owner) : base(owner) { }
        public Paragraph AddParagraph() { return (Paragraph)Add(new Paragraph()); }
    }

    public class InlineCollection : DocumentElementCollection<InlineBase>
    {
        internal InlineCollection(Paragraph owner) : base(owner) { }
        public Run AddRun(string text) { return (Run)Add(new Run { Text = text }); }
    }

    public class RadFlowDocument : DocumentElementBase
    {
        /// <summary>
        /// The library's RadFlowDocument has a public constructor; this one is internal, so outside
        /// this assembly a document comes only from RtfFormatProvider.Import.
        /// </summary>
        internal RadFlowDocument() { Sections = new SectionCollection(this); }
        public SectionCollection Sections { get; }
        public ListCollection Lists { get; } = new ListCollection();
        public StyleRepository StyleRepository { get; } = new StyleRepository();
        internal override IEnumerable<DocumentElementBase> Children { get { return Sections; } }
    }

    public abstract class BlockBase : DocumentElementBase { }

    public abstract class BlockContainerBase : DocumentElementBase
    {
        internal BlockContainerBase() { Blocks = new BlockCollection(this); }
        public BlockCollection Blocks { get; }
        internal override IEnumerable<DocumentElementBase> Children { get { return Blocks; } }
    }

    public class Section : BlockContainerBase
    {
        internal Section() { }
        internal Header Header;
        internal Footer Footer;
        /// <summary>Page width, height and left, right, top, bottom margins in twips; A4 by default.</summary>
        internal int[] Page = { 11906, 16838, 1440, 1440, 1440, 1440 };

        internal override IEnumerable<DocumentElementBase> Children
        {
            get { return new DocumentElementBase[] { Header }.Concat(Blocks).Concat(new[] { Footer }).Where(e => e != null); }
        }
    }

    class Header : BlockContainerBase { }
    class Footer : BlockContainerBase { }

    public class Paragraph : BlockBase
    {
        /// <summary>
        /// The library's Paragraph constructor takes the RadFlowDocument it belongs to; this one
        /// takes nothing and is internal, so code outside adds paragraphs only through
        /// BlockCollection.AddParagraph.
        /// </summary>
        internal Paragraph() { Inlines = new InlineCollection(this); }
        internal ParagraphProperties Properties = new ParagraphProperties();
        public InlineCollection Inlines { get; }
        public string StyleId { get; set; }
        public int ListId { get; set; } = -1;
        public int ListLevel { get; set; }
        public Alignment TextAlignment
        {
            get { return Properties.TextAlignment.LocalValue ?? Alignment.Left; }
            set { Properties.TextAlignment.LocalValue = value; }
        }
        internal override IEnumerable<DocumentElementBase> Children { get { return Inlines; } }

        /// <summary>A new empty paragraph with the same style, list and properties.</summary>
        internal Paragraph CloneEmpty()
        {
            return new Paragraph { StyleId = StyleId, ListId = ListId, ListLevel = ListLevel, Properties = Properties.Clone() };
        }
    }

    public abstract class InlineBase : DocumentElementBase
    {
        public RadFlowDocumentEditor GetEditorAfter()
        {
            Paragraph p = (Paragraph)Parent;
            return new RadFlowDocumentEditor(p, p.Inlines.Items.IndexOf(this) + 1);
        }
    }

    /// <summary>Text with one character format. "\n" is a line break, "\t" a tab, "\f" a page break.</summary>
    public class Run : InlineBase
    {
        internal Run() { }
        internal string Text;
        internal CharacterProperties Properties = new CharacterProperties();
    }

    public class TableWidthUnit
    {
        internal readonly double Value;
        public TableWidthUnit(double value) { Value = value; }
    }

    public class Table : BlockBase
    {
        internal Table() { }
        internal readonly List<TableRow> Rows = new List<TableRow>();
        internal bool Borders;
        public TableWidthUnit PreferredWidth { get; set; }
        internal override IEnumerable<DocumentElementBase> Children { get { return Rows; } }
    }

    class TableRow : DocumentElementBase
    {
        internal readonly List<TableCell> Cells = new List<TableCell>();
        internal override IEnumerable<DocumentElementBase> Children { get { return Cells; } }
    }

    /// <summary>Width in twips; Shading is the background as RRGGBB, or null.</summary>
    class TableCell : BlockContainerBase
    {
        internal int Width;
        internal string Shading;
    }
}

namespace Telerik.Windows.Documents.Flow.Model.Styles
{
    public enum Alignment { Left, Center, Right, Justified }

    public class StyleProperty<T> where T : struct
    {
        internal StyleProperty() { }
        public T? LocalValue { get; set; }
    }

    public class ParagraphProperties
    {
        internal ParagraphProperties() { }
        public StyleProperty<double> LeftIndent { get; } = new StyleProperty<double>();
        public StyleProperty<double> HangingIndent { get; } = new StyleProperty<double>();
        public StyleProperty<double> SpacingAfter { get; } = new StyleProperty<double>();
        public StyleProperty<Alignment> TextAlignment { get; } = new StyleProperty<Alignment>();
        public string StyleId { get; set; }
        internal double? FirstLineIndent, SpacingBefore;

        internal ParagraphProperties Clone()
        {
            ParagraphProperties p = new ParagraphProperties { StyleId = StyleId, FirstLineIndent = FirstLineIndent, SpacingBefore = SpacingBefore };
            p.LeftIndent.LocalValue = LeftIndent.LocalValue;
            p.HangingIndent.LocalValue = HangingIndent.LocalValue;
            p.SpacingAfter.LocalValue = SpacingAfter.LocalValue;
            p.TextAlignment.LocalValue = TextAlignment.LocalValue;
            return p;
        }
    }

    /// <summary>Color is RRGGBB, or null for automatic.</summary>
    public class CharacterProperties
    {
        internal CharacterProperties() { }
        public StyleProperty<double> FontSize { get; } = new StyleProperty<double>();
        public StyleProperty<System.Windows.FontStyle> FontStyle { get; } = new StyleProperty<System.Windows.FontStyle>();
        internal bool Bold, Underline;
        internal string FontFamily, Color;
    }

    public class Style
    {
        internal Style(string id, string name, ParagraphProperties paragraphProperties)
        {
            Id = id;
            Name = name;
            ParagraphProperties = paragraphProperties;
        }

        public string Id { get; }
        public string Name { get; set; }
        public string LinkedStyleId { get; set; }
        public ParagraphProperties ParagraphProperties { get; }
        public CharacterProperties CharacterProperties { get; } = new CharacterProperties();
    }

    /// <summary>Holds paragraph styles only.</summary>
    public class StyleRepository
    {
        internal StyleRepository() { }
        internal readonly List<Style> Items = new List<Style>();
        public IEnumerable<Style> Styles { get { return Items; } }
        internal Style GetStyle(string id) { return Items.Find(s => s.Id == id); }
    }
}

namespace Telerik.Windows.Documents.Flow.Model.Lists
{
    public enum ListTemplateType { NumberedHierarchical }

    /// <summary>NumberFormat and LevelText are as in a .docx: "decimal" and "%1.%2.".</summary>
    public class ListLevel
    {
        internal ListLevel() { }
        public ParagraphProperties ParagraphProperties { get; } = new ParagraphProperties();
        public CharacterProperties CharacterProperties { get; } = new CharacterProperties();
        internal string NumberFormat = "decimal", LevelText = "";
        internal int Start = 1;
    }

    /// <summary>Ids are unique across documents, so that a list keeps its id when its document is inserted in another.</summary>
    public class List
    {
        static int lastId;
        internal List() { Levels = Enumerable.Range(0, 9).Select(i => new ListLevel()).ToArray(); }
        public int Id { get; } = System.Threading.Interlocked.Increment(ref lastId);
        public string StyleId { get; set; }
        public IList<ListLevel> Levels { get; }
    }

    public class ListCollection : IEnumerable<List>
    {
        internal ListCollection() { }
        readonly System.Collections.Generic.List<List> items = new System.Collections.Generic.List<List>();
        internal void Add(List list) { items.Add(list); }

        /// <summary>NumberedHierarchical: decimal numbers that hold the numbers of the levels above, "1.", "1.1.", "1.1.1." ...</summary>
        public List Add(ListTemplateType type)
        {
            List list = new List();
            for (int i = 0; i < list.Levels.Count; i++)
                list.Levels[i].LevelText = string.Concat(Enumerable.Range(1, i + 1).Select(n => "%" + n + "."));
            Add(list);
            return list;
        }

        public IEnumerator<List> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace System.Windows
{
    /// <summary>The WPF type the list levels take, defined here because WPF is not under Mono.</summary>
    public struct FontStyle
    {
        internal readonly bool Italic;
        internal FontStyle(bool italic) { Italic = italic; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(false); } }
        public static FontStyle Italic { get { return new FontStyle(true); } }
    }
}
