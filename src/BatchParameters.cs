/*
 * Holds a batch task's two settings, a database alias and an output file name, with attributes
 * that group and describe them for a property grid and name their XML elements.
 */
using PluginInterface.Batch;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Plugin.EvteTor
{
    public class BatchParameters : TaskParametersBase
    {
        string aliasNamn;
        string filename;

        [Category("Databas")]
        [Description("Vilken databas informationen skall hämtas ifrån.")]
        [DefaultValue("mittalias")]
        [XmlElement("Alias")]
        public string AliasNamn
        {
            get { return aliasNamn; }
            set { aliasNamn = value; }
        }

        [Category("Utdata")]
        [Description("Anger till vilken fil informationen ska sparas.")]
        [DefaultValue(@"c:\EvteTor.txt")]
        [XmlElement("Filename")]
        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }
    }
}
