/*
 * Builds one HTML system-information report from the data held by an EvteTor instance and writes
 * it to disk, along with the stylesheet and images it links to. GenerateReport drives the whole
 * process. It opens an HtmlTextWriter over an in-memory StringBuilder and calls RenderHeader,
 * RenderIntroduction, a series of RenderTable overloads and RenderFooter, and only then writes
 * files. Each RenderTable overload emits a clickable headline and a hidden table, and the argument
 * type selects the layout: an object's categorised properties, a list of objects, a DataTable, or
 * raw stream text. RenderHeader leaves the html and body tags open and RenderFooter closes them,
 * so those two calls must bracket all other rendering. Embedded assembly resources supply the
 * script inlined into the page and the files copied beside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Web.UI;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Genererar rapport
    /// </summary>
    public class HTMLReportGenerator
    {
        /// <summary>
        /// Source of every value in the report: GenerateReport reads ClientMachine, Database,
        /// Alias, SqlInfos and RTFGenerator from it, and RenderHeader reads the computer name.
        /// </summary>
        private EvteTor evteTor;

        /// <summary>
        /// Stores the instance whose data will be rendered; nothing is read from it until
        /// GenerateReport is called.
        /// </summary>
        public HTMLReportGenerator(EvteTor evteTor)
        {
            this.evteTor = evteTor;
        }

        /// <summary>
        /// Lets the caller swap the data source between reports; the next GenerateReport call uses
        /// whatever instance is set at that moment.
        /// </summary>
        public EvteTor EvteTor
        {
            get { return this.evteTor; }
            set { this.evteTor = value; }
        }

        /// <summary>
        /// Renders the full page into memory, creates a ReportFiles folder next to fileName, copies
        /// the embedded stylesheet and images there, then writes the HTML. It returns four paths in
        /// a fixed order: the HTML file, style.css, minus.gif, plus.gif. Because the page is built
        /// before any file is touched, an exception thrown while reading the data leaves no files
        /// written by this call.
        /// </summary>
        public List<string> GenerateReport(string fileName)
        {
            #region add report content

            // Holds the whole page; the StringWriter below appends into it, and its text is
            // written to disk only after all rendering has finished.
            StringBuilder sb = new StringBuilder();

            // Disposing the writer at the end of the using block does not lose the output, because
            // the text already lives in sb, which is read after the block.
            using (HtmlTextWriter htmlTextWriter = new HtmlTextWriter(new StringWriter(sb)))
            {
                // Order matters here: RenderHeader opens the html and body tags, every section
                // must be rendered inside them, and RenderFooter at the end of the block closes
                // them.
                this.RenderHeader(htmlTextWriter);
                this.RenderIntroduction(htmlTextWriter);
                // The compile-time type of the value returned by GenerateHTML decides which of the
                // four-argument RenderTable overloads renders this section.
                this.RenderTable(htmlTextWriter, "Föreslagna åtgärder", "tblAtgarder", EvteTor.RTFGenerator.GenerateHTML());
                // The three-argument overload renders one object's properties as name/value rows
                // grouped by Category attribute, and takes the element id from the object's type
                // name instead of a caller-given id.
                this.RenderTable(htmlTextWriter, "Licensinformation", EvteTor.ClientMachine.Customer);

                #region Program
                // Each file collection is sorted just before its table is rendered, so the rows
                // follow the collection's own sort order; the id strings passed alongside are what
                // each headline's onclick uses to find its table.
                EvteTor.ClientMachine.CydemexPSProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Cydemex PS", "filesCydemexPS", EvteTor.ClientMachine.CydemexPSProgramFiles);
                EvteTor.ClientMachine.CydemexEntreProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Entré", "filesEntre", EvteTor.ClientMachine.CydemexEntreProgramFiles);
                EvteTor.ClientMachine.CydemexPSServicesProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Cydemex PS Services", "filesServices", EvteTor.ClientMachine.CydemexPSServicesProgramFiles);
                EvteTor.ClientMachine.CydemexRekrytProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Rekryt", "filesRekryt", EvteTor.ClientMachine.CydemexRekrytProgramFiles);
                EvteTor.ClientMachine.CydemexRekrytKonfigurationProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Rekryt konfiguration", "filesRekrytKonfiguration", EvteTor.ClientMachine.CydemexRekrytKonfigurationProgramFiles);
                EvteTor.ClientMachine.CydemexRekrytWebServicesProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Rekryt Webservices", "filesRekrytWebServices", EvteTor.ClientMachine.CydemexRekrytWebServicesProgramFiles);
                EvteTor.ClientMachine.CydemexRekrytWebServicesKonfigurationProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Rekryt Webservices Konfiguration", "filesRekrytWebServicesKonfiguration", EvteTor.ClientMachine.CydemexRekrytWebServicesKonfigurationProgramFiles);
                EvteTor.ClientMachine.SystemManagerProgramFiles.Sort();
                this.RenderTable(htmlTextWriter, @"Programfiler - Systemhanteraren", "filesSystemManager", EvteTor.ClientMachine.SystemManagerProgramFiles);
                #endregion

                #region Klient
                // The client machine object itself goes through the category layout, while its
                // list-valued members follow as separate tables below it.
                this.RenderTable(htmlTextWriter, "Klient", EvteTor.ClientMachine);
                EvteTor.ClientMachine.Video.Sort();
                this.RenderTable(htmlTextWriter, "Videoadaptrar", "videoAdapters", EvteTor.ClientMachine.Video);
                EvteTor.ClientMachine.EnvironmentVariables.Sort();
                this.RenderTable(htmlTextWriter, "Miljövariabler", "environmentVariables", EvteTor.ClientMachine.EnvironmentVariables);
                EvteTor.ClientMachine.Drives.Sort();
                this.RenderTable(htmlTextWriter, "Enheter", "drives", EvteTor.ClientMachine.Drives);
                EvteTor.ClientMachine.Printers.Sort();
                this.RenderTable(htmlTextWriter, "Skrivare", "printers", EvteTor.ClientMachine.Printers);
                EvteTor.ClientMachine.DriversODBC.Sort();
                this.RenderTable(htmlTextWriter, "Drivrutiner - ODBC", "driversODBC", EvteTor.ClientMachine.DriversODBC);
                EvteTor.ClientMachine.Frameworks.Sort();
                this.RenderTable(htmlTextWriter, "Drivrutiner - .NET Frameworks", "driversNET", EvteTor.ClientMachine.Frameworks);
                #endregion

                #region Databas
                // Database is a single object rendered by category; the collections below it are
                // rendered by whichever four-argument overload their type selects.
                this.RenderTable(htmlTextWriter, "Databas", EvteTor.Database);
                // Alias.SelectedConnection must not be null here, because the object overload
                // calls GetType on its argument without checking.
                this.RenderTable(htmlTextWriter, @"Databas - Anslutning", EvteTor.Alias.SelectedConnection);
                this.RenderTable(htmlTextWriter, "Databas - Säkerhetskopior", "dbBackups", EvteTor.Database.Backups);
                this.RenderTable(htmlTextWriter, "Databas - Återläsningar", "dbRestores", EvteTor.Database.Restores);
                this.RenderTable(htmlTextWriter, "Databas - Databasinställningar", "dbParams", EvteTor.Database.DbParams);
                this.RenderTable(htmlTextWriter, "Databas - Serverinställngar", "dbServerParams", EvteTor.Database.ServerParams);
                this.RenderTable(htmlTextWriter, "Databas - Indexinformation", "dbIndexInfo", EvteTor.Database.IndexInformation);
                #endregion

                #region Databas - Avancerat

                // SqlInfos is indexed 0 to 3 directly, so it needs at least four entries when the
                // report is generated, taken in the order sp_help, sp_helpsort, db_collation,
                // tempdb_collation as the captions label them.
                this.RenderTable(htmlTextWriter, "Databas Avancerat - sp_help", "dbSpHelp", EvteTor.SqlInfos[0]);
                this.RenderTable(htmlTextWriter, "Databas Avancerat - sp_helpsort", "sphelpsort", EvteTor.SqlInfos[1]);
                this.RenderTable(htmlTextWriter, "Databas Avancerat - db_collation", "dbcollation", EvteTor.SqlInfos[2]);
                this.RenderTable(htmlTextWriter, "Databas Avancerat - tempdb_collation", "tempdbcollation", EvteTor.SqlInfos[3]);

                #endregion

                // Closes body and html; it must be the last rendering call so that no content
                // lands after the closing html tag.
                this.RenderFooter(htmlTextWriter);
            }
            #endregion

            #region create report files

            #region create diretory incase it does not exist
            // The support files go into a ReportFiles subfolder beside the HTML file, matching the
            // relative ReportFiles/ paths the page uses for its stylesheet and images;
            // CreateDirectory does nothing when the folder already exists.
            string directoryPath = Path.Combine(Path.GetDirectoryName(fileName), "ReportFiles");
            Directory.CreateDirectory(directoryPath);
            #endregion

            #region create paths for report files

            // The list order is relied on below: indexes 1 to 3 are the targets for style.css,
            // minus.gif and plus.gif, and callers receive the same order.
            var reportFiles = new List<string>();            
            reportFiles.Add(fileName);
            reportFiles.Add(Path.Combine(directoryPath, "style.css"));
            reportFiles.Add(Path.Combine(directoryPath, "minus.gif"));
            reportFiles.Add(Path.Combine(directoryPath, "plus.gif"));
            #endregion

            #region write resources to directory if the file does not already exist
            // write resources to directory if the file does not already exist
            this.WriteResource("ReportFiles.style.css", reportFiles[1]);
            this.WriteResource("ReportFiles.minus.gif", reportFiles[2]);
            this.WriteResource("ReportFiles.plus.gif", reportFiles[3]);

            #endregion

            // write html file with coding given
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);

            // Returns the HTML path first, followed by the three support files, so a caller that
            // copies or attaches the report gets the HTML together with the files placed beside
            // it.
            return reportFiles;

            #endregion
        }


        /// <summary>
        /// Renders one table row with a cell per value in parameter, each cell using the CSS class
        /// named by first. When isExpandable is true, the row's onclick toggles the element
        /// 'exceptionInfo' + id and swaps the image named 'exceptionPic' + id. For id 3 those names
        /// become exceptionInfo3 and exceptionPic3, so id must be unique among expandable rows on
        /// the page.
        /// </summary>
        private void RenderProperty(HtmlTextWriter htmlTextWriter, string first, bool isExpandable, int id, params object[] parameter)
        {
            // HtmlTextWriter queues attributes added here and attaches them to the next
            // RenderBeginTag, which is the Tr below, not a cell.
            if (isExpandable == true)
                htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "$Toggle('exceptionInfo" + id + "');changepicByName('exceptionPic" + id + "')");

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Valign, "top");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

            // flagga som ska beskriva om vi är uppe vid index 0
            bool doOnce = true;
            // Every value is written through ToString, so each entry in parameter must be
            // non-null.
            foreach (var item in parameter)
            {
                htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, first);
                htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);

                // logik för att initaliserar expanderings komponenten i början av en rad
                if (isExpandable == true && doOnce == true)
                {                    
                    // Only the first cell gets the plus image, because doOnce turns false at the
                    // end of the first iteration; the image is begun after the Td, so it sits
                    // inside that cell ahead of the value.
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Name, "exceptionPic" + id);
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "0");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Alt, "expandera/kollaps");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "changepic(event)");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "expandable");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Height, "11");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "9");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Src, "UpdateReportFiles/plus.gif");

                    htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Img);
                    htmlTextWriter.RenderEndTag();
                }

                // body i rapporten
                htmlTextWriter.Write(item.ToString());
                htmlTextWriter.RenderEndTag();
                htmlTextWriter.WriteLine();

                doOnce = false;
            }
            // Closes the Tr; an empty parameter array still produces an empty tr element.
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
        }

        /// <summary>
        /// Renders a single object as a two-column Namn/Värde table. Only public properties that
        /// carry a CategoryAttribute appear. They are grouped under category rows in sorted order,
        /// and within each category they are ordered by display name. objectTable must not be null,
        /// because its type is read first.
        /// </summary>
        private void RenderTable(HtmlTextWriter htmlTextWriter, string caption, object objectTable)
        {
            // The runtime type name becomes the hidden table's id, and with 'Caption' appended it
            // becomes the outer div's id; an object whose type is named Foo yields the ids
            // FooCaption and Foo.
            var tableHeadingName = objectTable.GetType().Name;

            #region headline, expand button
            // This outer div is closed only at the very end of the method, so it wraps both the
            // headline div and the table div.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName + "Caption");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, "headline");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuetitle");
            // Clicking the headline calls the page script functions $Toggle, passing the table
            // div's id, and changepicByName, passing the image name set below.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "$Toggle('" + tableHeadingName + "');" + "changepicByName('settingsPic')");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Name, "settingsPic");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Alt, "expandera/kollaps");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "changepic(event)");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "expandable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Height, "11");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "9");
            // The image path is relative to the HTML file, which is why GenerateReport copies
            // plus.gif into the ReportFiles folder beside it.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Src, "ReportFiles/plus.gif");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Img);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            // The caption is written as plain text inside the headline div, after the image.
            htmlTextWriter.WriteLine(caption);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region table
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName);
            // The table starts hidden and is revealed through the headline's onclick, which names
            // this same id.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Style, "display:none;");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "infotable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "white");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "2");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "98%");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Table);
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "header");
            // The two heading cells are fixed text, Namn and Värde, and are not drawn from the
            // object.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlTextWriter.Write("Namn");
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "header");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlTextWriter.Write("Värde");
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            // börja med tabellkategorier
            // vi behöver ha uppsättningen av kategorier
            List<string> categories = new List<string>();
            // First pass: gather the distinct category names from every CategoryAttribute on the
            // type's public properties.
            foreach (PropertyInfo property in objectTable.GetType().GetProperties())
            {
                object[] attrs = property.GetCustomAttributes(typeof(CategoryAttribute), false);

                if (attrs.Length > 0)
                {
                    // The Contains check keeps each category once, even when many properties share
                    // it.
                    foreach (CategoryAttribute attribute in attrs)
                    {
                        string category = attribute.Category;
                        if (!categories.Contains(category))
                        {
                            categories.Add(category);
                        }
                    }
                }
            }

            // Categories are emitted in sorted order; with properties in categories Nätverk and
            // Allmänt, Allmänt is rendered first.
            categories.Sort();

            // Second pass per category: rescan all properties and keep those whose first
            // CategoryAttribute matches, so each property lands in at most one group.
            foreach (var identifiedCategory in categories)
            {
                // SortedList orders the rows by display name and rejects duplicate keys, so two
                // visible properties in one category with the same display name make Add throw
                // ArgumentException.
                SortedList<string, string> settingsSorted = new SortedList<string, string>();

                // köra loopen igen, för att nu hämta all information för en viss tidigare kategori
                foreach (PropertyInfo property in objectTable.GetType().GetProperties())
                {
                    // hämta kategorin på detta föremål det är viktigt att vi nu använder ett nytt namn på kategorivariabeln!!
                    object[] attrs = property.GetCustomAttributes(typeof(CategoryAttribute), false);
                    // A property without a CategoryAttribute keeps the empty string here, so it
                    // does not match a collected category name and is left out.
                    string category = string.Empty;

                    if (attrs.Length > 0)
                        category = ((CategoryAttribute)attrs[0]).Category;

                    if (category.Equals(identifiedCategory))
                    {
                        // DisplayNameAttribute, when present, replaces the property name both as
                        // the row label and as the sort key.
                        string displayName = property.Name;
                        attrs = property.GetCustomAttributes(typeof(DisplayNameAttribute), false);

                        // vi vill byta ut namnet
                        if (attrs.Length > 0)
                            displayName = ((DisplayNameAttribute)attrs[0]).DisplayName;

                        // Properties marked Browsable(false) are skipped even though they carry a
                        // category; properties without the attribute count as visible.
                        bool isVisible = true;
                        attrs = property.GetCustomAttributes(typeof(BrowsableAttribute), false);
                        if (attrs.Length > 0)
                            isVisible = ((BrowsableAttribute)attrs[0]).Browsable;

                        // Convert.ToString turns a null property value into an empty string, so
                        // null values render as an empty Värde cell.
                        if (isVisible)
                            settingsSorted.Add(displayName, Convert.ToString(property.GetValue(objectTable, null)));
                    }
                }

                // generera kategorin: om inget finns i sorterad lista ska vi inte generera
                if (settingsSorted.Count == 0)
                {
                    // A category whose properties are all hidden produces no heading row at all.
                    continue;
                }
                else
                {

                    #region kategoriseringen
                    htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "settingscategory");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                    // The category row spans both columns, so it reads as a group heading above
                    // its name/value rows.
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Colspan, "2");
                    
                    htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                    htmlTextWriter.Write(identifiedCategory);
                    htmlTextWriter.RenderEndTag();
                    htmlTextWriter.WriteLine();
                    htmlTextWriter.RenderEndTag();
                    htmlTextWriter.WriteLine();
                    #endregion

                    #region innehållet
                    foreach (KeyValuePair<string, string> item in settingsSorted)
                    {
                        htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

                        htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuecontent");
                        htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                        htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                        htmlTextWriter.Write(item.Key);
                        htmlTextWriter.RenderEndTag();
                        htmlTextWriter.WriteLine();

                        htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuecontent");
                        htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                        htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                        htmlTextWriter.Write(item.Value);
                        htmlTextWriter.RenderEndTag();
                        htmlTextWriter.WriteLine();

                        htmlTextWriter.RenderEndTag();
                        htmlTextWriter.WriteLine();
                    }
                    #endregion
                }
            }
            // These three closes pair with the Table, the table div and the Caption div, in that
            // order; the header and data rows are already closed.
            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();
            // WriteBreak emits a br tag after the section, separating it from the next headline.
            htmlTextWriter.WriteBreak();
            #endregion
        }

        /// <summary>
        /// Renders a collection as a grid with one column per public property and one row per
        /// element. Headings come from the first element's type, with DisplayNameAttribute applied,
        /// while cells come from each element's own properties. The elements are therefore expected
        /// to share one type for the columns to line up. Unlike the object overload, this one does
        /// no Category or Browsable filtering.
        /// </summary>
        private void RenderTable(HtmlTextWriter htmlTextWriter, string caption, string tableHeadingName, IEnumerable list)
        {
            // A null list, an empty one, or one whose first element is null renders nothing, so
            // the section disappears from the page instead of showing an empty table.
            if (list == null)
                return;

            // make sure there is no nullpointer
            object obj = null;
            // The enumerator fetches a sample element from the non-generic IEnumerable; the
            // content loop later enumerates the list again from the start.
            var enumerator = list.GetEnumerator();

            // move to first position
            if (enumerator.MoveNext())
                obj = enumerator.Current;

            if (obj == null)
                return;

            #region headline, expand button
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName + "Caption");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, "headline");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuetitle");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "$Toggle('" + tableHeadingName + "');" + "changepicByName('settingsPic')");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Name, "settingsPic");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Alt, "expandera/kollaps");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "changepic(event)");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "expandable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Height, "11");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "9");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Src, "ReportFiles/plus.gif");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Img);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.WriteLine(caption);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region table

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName);
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Style, "display:none;");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "infotable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "white");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "2");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "98%");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Table);
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

            #region headings
            // Headings use the type of obj, the first element, and are written once for the whole
            // table.
            foreach (PropertyInfo pi in obj.GetType().GetProperties())
            {
                string displayName = pi.Name;
                var attrs = pi.GetCustomAttributes(typeof(DisplayNameAttribute), false);
                if (attrs.Length > 0)
                    displayName = ((DisplayNameAttribute)attrs[0]).DisplayName;

                htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "header");
                htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                htmlTextWriter.Write(displayName);
                htmlTextWriter.RenderEndTag();
                htmlTextWriter.WriteLine();
            }

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region content
            // foreach asks for a fresh enumerator, so the element fetched above is included as the
            // first row.
            foreach (object item in list)
            {
                htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

                foreach (PropertyInfo pi in item.GetType().GetProperties())
                {
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuecontent");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                    htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                    // Write(object) writes the value's string form, and a null property value
                    // leaves the cell empty.
                    htmlTextWriter.Write(pi.GetValue(item, null));
                    htmlTextWriter.RenderEndTag();
                    htmlTextWriter.WriteLine();
                }

                htmlTextWriter.RenderEndTag();
                htmlTextWriter.WriteLine();
            }
            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteBreak();
            #endregion

            #endregion
        }

        /// <summary>
        /// Renders a DataTable with its column names as headings and one row per DataRow, taking
        /// the cells in column order from ItemArray. Only a null table is skipped; a table with no
        /// rows still renders its headline and heading row.
        /// </summary>
        private void RenderTable(HtmlTextWriter htmlTextWriter, string caption, string tableHeadingName, DataTable dt)
        {
            if (dt == null)
                return;

            #region headline, expand button
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName + "Caption");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, "headline");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuetitle");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "$Toggle('" + tableHeadingName + "');" + "changepicByName('settingsPic')");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Name, "settingsPic");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Alt, "expandera/kollaps");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "changepic(event)");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "expandable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Height, "11");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "9");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Src, "ReportFiles/plus.gif");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Img);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.WriteLine(caption);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region table

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName);
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Style, "display:none;");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "infotable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "white");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "2");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "98%");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Table);
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

            #region headings
            foreach (DataColumn dataColumn in dt.Columns)
            {
                htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "header");
                htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
                htmlTextWriter.Write(dataColumn.ColumnName);
                htmlTextWriter.RenderEndTag();
                htmlTextWriter.WriteLine();
            }

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region content
            foreach (DataRow item in dt.Rows)
            {
                htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

                foreach (object obj in item.ItemArray)
                {
                    
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuecontent");
                    htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
                    htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);

                    // DBNull values pass this check, but their ToString is empty, so database
                    // nulls also end up as empty cells.
                    if (obj != null)
                    {
                        htmlTextWriter.Write(obj.ToString());
                    }

                    htmlTextWriter.RenderEndTag();
                    htmlTextWriter.WriteLine();
                }

                htmlTextWriter.RenderEndTag();
                htmlTextWriter.WriteLine();
            }
            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteBreak();
            #endregion

            #endregion
        }

        /// <summary>
        /// Renders the stream's text as the single cell of a one-column table headed Information.
        /// The text is read from the stream's current position to its end and written into the cell
        /// as-is, so any markup inside it becomes part of the page.
        /// </summary>
        private void RenderTable(HtmlTextWriter htmlTextWriter, string caption, string tableHeadingName, Stream stream)
        {
            #region tester
            if (stream == null)
                return;
            #endregion

            #region headline, expand button
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName + "Caption");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, "headline");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuetitle");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "$Toggle('" + tableHeadingName + "');" + "changepicByName('settingsPic')");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Name, "settingsPic");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Alt, "expandera/kollaps");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Onclick, "changepic(event)");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "expandable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Height, "11");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "9");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Src, "ReportFiles/plus.gif");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Img);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.WriteLine(caption);

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region table

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Id, tableHeadingName);
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Style, "display:none;");            
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Div);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "infotable");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Bordercolor, "white");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "2");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Width, "98%");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Table);
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

            #region headings
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "header");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);
            htmlTextWriter.Write("Information");
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            #endregion

            #region content
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Tr);

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "issuecontent");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Td);

            if (stream != null)
            {
                // StreamReader uses its default UTF-8 decoding, unless a byte order mark at the
                // current position indicates another encoding.
                StreamReader streamReader = new StreamReader(stream);
                htmlTextWriter.Write(streamReader.ReadToEnd());
            }
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();

            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteBreak();
            #endregion

            #endregion
        }

        /// <summary>
        /// Adds a timestamp line under the page heading; DateTime.Now is formatted with the current
        /// culture, so the text differs between machines with different regional settings.
        /// </summary>
        private void RenderIntroduction(HtmlTextWriter htmlTextWriter)
        {
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.P);
            // This class attribute is queued after the P has begun, so it attaches to the Span,
            // not to the paragraph.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Class, "note");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Span);
            htmlTextWriter.Write("Rapport genererad [" + DateTime.Now + "]");
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteBreak();
            htmlTextWriter.WriteLine();
        }

        /// <summary>
        /// Writes the html and head elements, then opens body with an H1, leaving html and body
        /// open for the sections that follow; RenderFooter must close them. The embedded script is
        /// inlined in the head, so the page needs no separate script file.
        /// </summary>
        private void RenderHeader(HtmlTextWriter htmlTextWriter)
        {
            // A missing resource makes GetResource throw, which aborts the report before anything
            // is written to disk.
            string script = GetResource("ReportFiles.toggle.js");
            // The same heading text is used for the browser title and the visible H1.
            string heading = string.Format("Systeminformationsrapport för datorn [{0}]", this.EvteTor.ClientMachine.ComputerName);

            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Html);
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Head);

            // The charset declaration matches the UTF-8 encoding GenerateReport uses when it
            // writes the file.
            htmlTextWriter.Write("<META HTTP-EQUIV=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
            htmlTextWriter.WriteLine();

            // The stylesheet path is relative to the HTML file and points at the copy that
            // GenerateReport places in ReportFiles.
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Rel, "stylesheet");
            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Href, "ReportFiles/style.css");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Link);
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Title);
            htmlTextWriter.Write(heading);
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            htmlTextWriter.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Script);
            htmlTextWriter.Write(script);
            htmlTextWriter.RenderEndTag();

            // Closes head only; the html tag remains open.
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();

            // Body is left open here and is the first of the two tags RenderFooter closes.
            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.Body);

            htmlTextWriter.RenderBeginTag(HtmlTextWriterTag.H1);
            htmlTextWriter.Write(heading);
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.WriteLine();
        }

        /// <summary>
        /// The two RenderEndTag calls close body and then html, relying on RenderHeader having left
        /// exactly those two tags open; a section that left a tag open would shift this pairing.
        /// </summary>
        private void RenderFooter(HtmlTextWriter htmlTextWriter)
        {
            htmlTextWriter.RenderEndTag();
            htmlTextWriter.RenderEndTag();
        }

        // help methods: Write resources to file

        /// <summary>
        /// Get the content of the embedded resource as a string
        /// </summary>
        private string GetResource(string fileName)
        {
            // Resource names combine the namespace prefix with the dotted folder path, so
            // 'ReportFiles.toggle.js' resolves to Plugin.EvteTor.ReportFiles.toggle.js.
            // GetManifestResourceStream returns null for an unknown name, and the StreamReader
            // constructor then throws ArgumentNullException.
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            fileName = "Plugin.EvteTor." + fileName;
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(assembly.GetManifestResourceStream(fileName)))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Write the content (resource) of the file name to the outputFilePath
        /// </summary>
        private void WriteResource(string fileName, string outputFilePath)
        {
            // Copies an embedded resource to outputFilePath using the same Plugin.EvteTor. prefix
            // as GetResource; the target folder must already exist, which GenerateReport ensures
            // before calling.
            fileName = "Plugin.EvteTor." + fileName;
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(fileName))
            {
                // The whole resource is buffered in memory before writing; a missing resource
                // gives a null stream, and reading Length then throws NullReferenceException.
                byte[] binaryData = new Byte[stream.Length];
                stream.Read(binaryData, 0, (int)stream.Length);
                // FileShare.Read allows other readers to open the file while it is being written.
                using (FileStream fileStream = new FileStream(outputFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    fileStream.Write(binaryData, 0, binaryData.Length);
                    fileStream.Flush();
                    fileStream.Close();
                }
            }
        }
    }
}
