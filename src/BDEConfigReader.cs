using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Microsoft.Win32;

namespace Plugin.EvteTor
{
    public class BDEConfigReader
    {
        /// <summary>
        /// Shared by all callers. It is filled on the first read of BDEFile and kept until it is
        /// replaced through the setter.
        /// </summary>
        static List<KeyValuePair<string, string>> bdeFileCache;

        /// <summary>
        /// Läser in BDE-filen i en Lista av KeyValuePair
        /// </summary>
        public static List<KeyValuePair<string, string>> GetBDEConfigFile()
        {
            return GetBDEConfigFile(GetBDEConfigFilePath());
        }

        /// <summary>
        /// Söker upp BDE-aliasfilens plats genom att läsa ur registret
        /// </summary>
        public static string GetBDEConfigFilePath()
        {
            try
            {
                // OpenSubKey returns null for a missing key, so an absent key ends in the catch
                // below. The default path applies only when the key exists without CONFIGFILE01.
                return (string)Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Borland").OpenSubKey("Database Engine").GetValue("CONFIGFILE01", @"C:\Program Files\Common Files\Borland Shared\BDE\idapi32.cfg");
            }
            catch (Exception e)
            {
                throw new Exception("Kunde inte hitta BDE alias konfiguration (idapi32.cfg)", e);
            }
        }
        
        /// <summary>
        /// Läser in BDE-filen i en Lista av KeyValuePair
        /// </summary>
        public static List<KeyValuePair<string, string>> GetBDEConfigFile(string fileName)
        {
            List<KeyValuePair<string, string>> bdeFile = new List<KeyValuePair<string, string>>();

            // Record-framing control characters are trimmed along with whitespace, so names and
            // values come out bare.
            char[] trimCharList = { '\u0003', '\u0004', '\u0000', '\u0001', '\u0002', ' ', '\t', '\n', '\r' };
            string splitAliasChar = "\u0000\u0004";
            string splitSetChar = "\u0000\u0003";

            string content = File.ReadAllText(fileName, System.Text.Encoding.GetEncoding(1252)).Trim(trimCharList);

            // Records are split on NUL followed by 0x03. A count equal to the length sets no real
            // limit, and empty pieces are dropped.
            string[] aliasRows = content.Split(new string[] { splitSetChar }, content.Length, StringSplitOptions.RemoveEmptyEntries);

            foreach (string alias in aliasRows)
            {
                string trimmedalias = alias.Trim(trimCharList);
                // Within a record, NUL followed by 0x04 separates the name from the value. Columns
                // after the second are ignored.
                string[] column = trimmedalias.Split(new string[] { splitAliasChar }, trimmedalias.Length, StringSplitOptions.RemoveEmptyEntries);

                KeyValuePair<string, string> pair;
                if (column.Length > 1)
                {
                    pair = new KeyValuePair<string, string>(column[0].Trim(trimCharList), column[1].Trim(trimCharList));
                }
                else
                {
                    // A record without a value keeps its name with a null Value.
                    pair = new KeyValuePair<string, string>(column[0].Trim(trimCharList), null);
                }
                bdeFile.Add(pair);
            }
            return bdeFile;
        }

        /// <summary>
        /// Den inlästa BDE-aliasfilen. Läser in filen första gången den behövs.
        /// </summary>
        /// <returns>En inläst KeyValuePairs av typen (Nyckel, Värde). </returns>
        public static List<KeyValuePair<string, string>> BDEFile
        {
            get
            {
                if (bdeFileCache == null)
                {
                    bdeFileCache = GetBDEConfigFile();
                }
                return bdeFileCache;
            }
            set
            {
                bdeFileCache = value;
            }
        }

        /// <summary>
        /// Läser upp nyckelvärdet i BDE-filen för ett visst alias.
        /// </summary>
        /// <returns>Nyckelvärdet i aliasat</returns>
        public static string ReadKeyValue(string aliasName, string key)
        {
            bool foundAlias = false;
            // The list is flat, in file order, so a key only counts once the alias entry has been
            // passed. Both comparisons are ordinal and case-sensitive.
            for (int i = 0; i < BDEFile.Count; i++)
            {
                KeyValuePair<string, string> aliasValue = BDEFile[i];

                if (aliasValue.Key.Equals(aliasName))
                {
                    foundAlias = true;
                }
                if (foundAlias && aliasValue.Key.Equals(key))
                {
                    return aliasValue.Value;
                }
            }
            // Returns an empty string when the alias or key is not found. A key stored without a
            // value returns null instead.
            return string.Empty;
        }

        /// <summary>
        /// Hämta databasnamnet för ett visst alias.
        /// </summary>
        public static string ReadDatabaseName(string aliasName)
        {
            return ReadKeyValue(aliasName, "DATABASE NAME");
        }

        /// <summary>
        /// Hämta servernamnet för ett visst alias.
        /// </summary>
        public static string ReadServerName(string aliasName)
        {
            return ReadKeyValue(aliasName, "SERVER NAME");
        }
    }
}
