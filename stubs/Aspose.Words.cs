// Stand-in for Aspose.Words (a paid library, not served here): only the members RTFReportGenerator
// calls. License.SetLicense always refuses. A document keeps the text written to it, and Save writes
// that text as plain RTF or HTML; formatting is kept on the objects and not rendered.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Aspose.Words.Lists;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Rtf,
        Html,
    }

    public enum Underline
    {
        None,
        Single,
    }

    public enum BorderType
    {
        Bottom,
    }

    public enum LineStyle
    {
        None,
        Single,
    }

    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("Licensen för Aspose.Words kunde inte verifieras.");
        }
    }

    public class Font
    {
        public bool Bold { get; set; }
        public Color Color { get; set; }
        public bool Italic { get; set; }
        public string Name { get; set; }
        public double Size { get; set; }
        public Underline Underline { get; set; }

        public void ClearFormatting()
        {
            this.Bold = false;
            this.Color = Color.Empty;
            this.Italic = false;
            this.Name = null;
            this.Size = 0;
            this.Underline = Underline.None;
        }
    }

    public class Border
    {
        public LineStyle LineStyle { get; set; }
    }

    public class BorderCollection
    {
        private Border bottom = new Border();

        public double DistanceFromText { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// Returns the same Border for every BorderType in this stub; Aspose.Words returns the
        /// border of the requested side.
        /// </summary>
        public Border this[BorderType borderType]
        {
            get { return this.bottom; }
        }
    }

    public class ParagraphFormat
    {
        private BorderCollection borders = new BorderCollection();

        public BorderCollection Borders
        {
            get { return this.borders; }
        }
    }

    public class Document
    {
        private ListCollection lists = new ListCollection();
        internal StringBuilder Text = new StringBuilder();

        public ListCollection Lists
        {
            get { return this.lists; }
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            string text = this.Text.ToString();
            if (saveFormat == SaveFormat.Rtf)
            {
                text = @"{\rtf1\ansi " + text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}").Replace("\n", "\\par\n") + "}";
            }
            else
            {
                text = "<html><body>" + text.Replace("\n", "<br />\n") + "</body></html>";
            }
            using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8, 1024, true))
            {
                writer.Write(text);
            }
        }
    }

    public class DocumentBuilder
    {
        private Document document;
        private Font font = new Font();
        private ParagraphFormat paragraphFormat = new ParagraphFormat();
        private ListFormat listFormat = new ListFormat();

        public DocumentBuilder(Document document)
        {
            this.document = document;
        }

        public Font Font
        {
            get { return this.font; }
        }

        public ParagraphFormat ParagraphFormat
        {
            get { return this.paragraphFormat; }
        }

        public ListFormat ListFormat
        {
            get { return this.listFormat; }
        }

        public void Write(string text)
        {
            this.document.Text.Append(text);
        }

        public void Writeln()
        {
            this.document.Text.Append("\n");
        }

        public void InsertParagraph()
        {
            this.document.Text.Append("\n");
        }

        /// <summary>
        /// Appends the markup as literal text, so RTF output shows the tags; Aspose.Words parses
        /// the HTML into document content instead.
        /// </summary>
        public void InsertHtml(string html)
        {
            this.document.Text.Append(html);
        }
    }
}

namespace Aspose.Words.Lists
{
    public enum ListTemplate
    {
        BulletDefault,
    }

    public class ListLevel
    {
        private Font font = new Font();

        public Font Font
        {
            get { return this.font; }
        }
    }

    public class ListLevelCollection
    {
        private ListLevel level = new ListLevel();

        public ListLevel this[int index]
        {
            get { return this.level; }
        }
    }

    public class List
    {
        private ListLevelCollection listLevels = new ListLevelCollection();

        public ListLevelCollection ListLevels
        {
            get { return this.listLevels; }
        }
    }

    public class ListCollection
    {
        /// <summary>
        /// Returns a new List without adding it to the collection; Aspose.Words adds the created
        /// list to the document's lists.
        /// </summary>
        public List Add(ListTemplate listTemplate)
        {
            return new List();
        }
    }

    public class ListFormat
    {
        public List List { get; set; }

        /// <summary>
        /// This and the three methods below do nothing in this stub; in Aspose.Words they apply or
        /// remove bullets and change the list level.
        /// </summary>
        public void ApplyBulletDefault()
        {
        }

        public void RemoveNumbers()
        {
        }

        public void ListIndent()
        {
        }

        public void ListOutdent()
        {
        }
    }
}
