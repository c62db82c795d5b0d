using Aspose.Words;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Aspose.Words.Lists;
using Cydemex.CydemexPS.Server.DbCore;
using System.Drawing;
using System.Web;
using System;
namespace Plugin.EvteTor
{
    /// <summary>
    /// Collects ReportAction entries and renders them, one section per ActionCategory, into an
    /// Aspose.Words document saved as RTF or HTML.
    /// </summary>
    public class RTFReportGenerator
    {
        /// <summary>
        /// Insertion order is kept, and within each category section entries appear in the order
        /// they were added.
        /// </summary>
        private List<ReportAction> actions;
        private EvteTor evteTor;
        public RTFReportGenerator(EvteTor evteTor)
        {
            this.evteTor = evteTor;
            this.actions = new List<ReportAction>();
        }

        /// <summary>
        /// Hämtas vissa properties som innehåller information om agdadatabasen.
        /// </summary>
        public EvteTor EvteTor
        {
            get
            {
                return this.evteTor;
            }

            set
            {
                this.evteTor = value;
            }
        }


        /// <summary>
        /// Rensar alla warning och error i samlingen.
        /// </summary>
        public void ClearActions()
        {
            // After this, Create produces a document without any sections.
            this.actions = new List<ReportAction>();
        }


        /// <summary>
        /// Lägg till an ReportAction i samlingen med actions.
        /// </summary>
        /// <param name="action"></param>
        public void AddAction(ReportAction action)
        {
            this.actions.Add(action);
        }


        public void AddWarning(string message, string solution, ActionCategory category)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Warn;
            action.Category = category;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }



        /// <summary>
        /// Stores the action as given. Message and solution are later inserted as HTML, so markup
        /// in them is rendered rather than shown as text.
        /// </summary>
        public void AddError(string message, string solution, ActionCategory category)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Error;
            action.Category = category;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }


        /// <summary>
        /// Algemen metod för att lägga till databaswarning
        /// </summary>
        /// <param name="message"></param>
        /// <param name="solution"></param>
        public void AddDatabaseWarning(string message, string solution)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Warn;
            action.Category = ActionCategory.Databas;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }

        /// <summary>
        /// Algemen metod för att lägga till programwarning
        /// </summary>
        /// <param name="message"></param>
        /// <param name="solution"></param>
        public void AddProgramWarning(string message, string solution)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Warn;
            action.Category = ActionCategory.Program;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }


        /// <summary>
        /// Algemen metod för att lägga till system warning
        /// </summary>
        /// <param name="message"></param>
        /// <param name="solution"></param>
        public void AddSystemWarning(string message, string solution)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Warn;
            action.Category = ActionCategory.System;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }

        /// <summary>
        /// Algemen metod för att lägga till database error
        /// </summary>
        /// <param name="message"></param>
        /// <param name="solution"></param>
        public void AddDatabaseError(string message, string solution)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Error;
            action.Category = ActionCategory.Databas;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }

        /// <summary>
        /// Algemen metod för att lägga till programerror
        /// </summary>
        /// <param name="message"></param>
        /// <param name="solution"></param>
        public void AddProgramError(string message, string solution)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Error;
            action.Category = ActionCategory.Program;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }


        /// <summary>
        /// Algemen metod för att lägga till sysemerror
        /// </summary>
        /// <param name="message"></param>
        /// <param name="solution"></param>
        public void AddSystemError(string message, string solution)
        {
            ReportAction action = new ReportAction();
            action.Level = ActionLevel.Error;
            action.Category = ActionCategory.System;
            action.Message = message;
            action.SolutionMessage = solution;

            AddAction(action);
        }


        private void WriteTitle(DocumentBuilder builder, string text)
        {
            Aspose.Words.Font font = builder.Font;
            font.Bold = false;
            font.Color = Color.FromArgb(23, 54, 93);
            font.Italic = false;
            font.Name = "Calibri";
            font.Size = 16;
            font.Underline = Underline.None;

            // The bottom border marks only the title paragraph.
            BorderCollection borders = builder.ParagraphFormat.Borders;
            borders.DistanceFromText = 1;
            borders[BorderType.Bottom].LineStyle = LineStyle.Single;
            borders.Color = Color.FromArgb(79, 129, 189);

            builder.Write(text);

            // Font is reset before the new paragraph so body text does not take the title font.
            font.ClearFormatting();
            builder.InsertParagraph();

            // The paragraph from InsertParagraph takes over the current paragraph format. Without
            // turning the border off here, every following paragraph would keep the bottom line.
            borders = builder.ParagraphFormat.Borders;
            borders[BorderType.Bottom].LineStyle = LineStyle.None;
        }



        private static Aspose.Words.Lists.List CreateBulletsList(Document document)
        {
            // A new list per call, so bullets do not continue across category sections.
            Aspose.Words.Lists.List list = document.Lists.Add(ListTemplate.BulletDefault);
            ListLevel level = list.ListLevels[0];
            Aspose.Words.Font font = level.Font;
            font.Bold = false;
            font.Color = System.Drawing.Color.Black;
            font.Italic = false; 
            font.Name = "MS Sans Serif";
            font.Size = 12;
            font.Underline = Underline.None;
            return list;
        }


        private static void ApplyBullets(DocumentBuilder builder)
        {
            builder.ListFormat.ApplyBulletDefault();
        }


        private static void StopListformat(DocumentBuilder builder)
        {
            builder.ListFormat.RemoveNumbers();
        }


        /// <summary>
        /// Each call builds a new document from the current actions. SetupLicense throws when the
        /// licence resource is missing, so no document is produced then.
        /// </summary>
        private Document Create()
        {
            AtgarderUtil.GetAtgarderInfo(this.EvteTor);
            
            SetupLicense();

            Document document = new Document();
            DocumentBuilder builder = new DocumentBuilder(document);

            // Sections follow the declaration order of ActionCategory. Categories without actions
            // get no title.
            foreach (ActionCategory category in Enum.GetValues(typeof(ActionCategory)))
            {
                if (CategoryHasActions(category))
                {
                    WriteTitle(builder, Enum.GetName(typeof(ActionCategory), category));
                    ApplyBullets(builder);
                    // The default bullets are replaced by a fresh list carrying the report's
                    // bullet font.
                    builder.ListFormat.List = CreateBulletsList(document);
                    foreach (ReportAction action in this.actions)
                    {
                        if (action.Category == category)
                        {
                            WriteAction(builder, action.Message, action.SolutionMessage);

                        }
                    }
                    // Numbering is removed so the next title is not written as a bullet item.
                    StopListformat(builder);
                }
            }

            return document;
        }

        private void SetupLicense()
        {
            License license = new License();
            Assembly asm = Assembly.GetAssembly(typeof(RTFReportGenerator));
            string[] resources = asm.GetManifestResourceNames();
            // Matched with Contains because manifest resource names carry the default namespace
            // and folder as a prefix. The first match is used.
            string name = Array.Find<string>(resources, delegate(string resourceName) { return resourceName.Contains("Aspose.Words.lic"); });
            if (name == null)
            {
                throw new Exception("Kunde inte hitta licens information för Aspose.Words");
            }
            using (Stream stream = asm.GetManifestResourceStream(name))
            {
                license.SetLicense(stream);
            }
        }

        /// <summary>
        /// Kör Create och returnerar
        /// </summary>
        /// <returns></returns>
        public Stream GenerateRTF()
        {
            // Every call runs Create again, including GetAtgarderInfo and licence setup.
            Document document = this.Create();
            Stream stream = new MemoryStream();
            document.Save(stream, SaveFormat.Rtf);
            // Rewound so the caller reads from the start. The caller owns the stream and must
            // dispose it.
            stream.Position = 0;
            return stream;
        }

        public Stream GenerateHTML()
        {
            Document document = this.Create();
            Stream stream = new MemoryStream();
            // Same steps as GenerateRTF, but saved as HTML.
            document.Save(stream, SaveFormat.Html);
            stream.Position = 0;
            return stream;
        }


        private bool CategoryHasActions(ActionCategory category)
        {
            foreach (ReportAction action in this.actions)
            {
                if (action.Category == category)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The solution is indented one list level under its message, then the level is restored so
        /// the next message starts at the outer level.
        /// </summary>
        private void WriteAction(DocumentBuilder builder, string message, string solutionMessage)
        {
            builder.Write(string.Empty);
            builder.InsertHtml(message);
            builder.Writeln();
            builder.ListFormat.ListIndent();
            builder.Font.Bold = true;
            builder.Write("Åtgärd: ");
            builder.Font.Bold = false;
            builder.Write(string.Empty);
            builder.InsertHtml(solutionMessage);
            builder.Writeln();
            builder.ListFormat.ListOutdent();
        }
    }
}
