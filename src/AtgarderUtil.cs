/*
 * Turns the data of a loaded EvteTor into suggested actions. Each check that finds a problem adds
 * an EnumAtgarder value to the returned set, and adds an error or warning with a remedy text to
 * the report generator. Findings are grouped as program, system and database findings. The checks
 * read the client machine, the database object, the collation tables in SqlInfos and two keys of
 * the alias's BDE entry. A database check whose data is missing or does not parse is skipped
 * instead of reported.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Går igenom den insamlade informationen och föreslår åtgärder.
    /// </summary>
    public static class AtgarderUtil
    {
        /// <summary>
        /// Lägger de åtgärder som behövs i EvteTor.RTFGenerator och returnerar vilka de är.
        /// </summary>
        public static Set<EnumAtgarder> GetAtgarderInfo(EvteTor evteTor)
        {
            Set<EnumAtgarder> atgarder = new Set<EnumAtgarder>();
            RTFReportGenerator generator = evteTor.RTFGenerator;
            // ClientMachine is set only by EvteTor.Load, so Load must run first; otherwise the
            // first client check throws NullReferenceException.
            ClientMachine client = evteTor.ClientMachine;
            SqlDatabase database = evteTor.Database;
            generator.ClearActions();

            #region Program

            if (!client.CydemexPSProgramFiles.Exists(delegate(ExecutableFile file) { return string.Equals(file.Filename, "CydemexPS.exe", StringComparison.OrdinalIgnoreCase); }))
            {
                atgarder.Add(EnumAtgarder.CydemexPSFilSaknas);
                generator.AddProgramError("Filen CydemexPS.exe fanns inte på avsedd plats.", "Installera om Cydemex PS så att CydemexPS.exe ligger i programmets katalog.");
            }

            #endregion

            #region System

            if (client.DriversODBC.Count == 0)
            {
                atgarder.Add(EnumAtgarder.ODBCFilSaknas);
                generator.AddSystemError("ODBC-filen kunde inte hittas.", "Installera ODBC-drivrutinen för SQL Server (MDAC).");
            }
            // Only the exact name v1.1.4322 passes; any other installed framework still triggers
            // the action.
            if (!client.Frameworks.Exists(delegate(NETFramework framework) { return framework.Name == "v1.1.4322"; }))
            {
                atgarder.Add(EnumAtgarder.Framework114322Saknas);
                generator.AddSystemError(".NET Framework 1.1.4322 är inte installerat.", "Installera .NET Framework 1.1.");
            }
            if (client.Printers.Count == 0)
            {
                atgarder.Add(EnumAtgarder.IngenPrinter);
                generator.AddSystemWarning("Ingen skrivare är installerad.", "Installera en skrivare och välj den som standardskrivare.");
            }

            #endregion

            #region Databas

            // The value must be exactly "Off"; "OFF" raises no warning.
            if (database.DbParams != null && database.DbParams.Contains(new KeyValuePair<string, string>("trunc. log on chkpt.", "Off")))
            {
                atgarder.Add(EnumAtgarder.TruncateLogOnChkpt);
                generator.AddDatabaseWarning("Databasinställningen \"trunc. log on chkpt.\" är avslagen.", "Slå på \"trunc. log on chkpt.\" eller säkerhetskopiera transaktionsloggen regelbundet.");
            }
            // Slots 2 and 3 hold the results of the database and tempdb collation queries in
            // EvteTor.LoadSqlInfos. A slot is null when the alias has no server or an earlier
            // query threw, and either case skips the check.
            DataTable dbCollation = evteTor.SqlInfos[2];
            DataTable tempdbCollation = evteTor.SqlInfos[3];
            // The first cells are compared with object.Equals, so collation names must match in
            // spelling and case.
            if (dbCollation != null && tempdbCollation != null && dbCollation.Rows.Count > 0 && tempdbCollation.Rows.Count > 0
                && !dbCollation.Rows[0][0].Equals(tempdbCollation.Rows[0][0]))
            {
                atgarder.Add(EnumAtgarder.FelaktigDatabasCollation);
                generator.AddDatabaseError("Databasens collation skiljer sig från tempdb:s.", "Ändra databasens collation till serverns.");
            }
            // A missing or non-integer key makes TryParse fail and skips that check; TDS PACKET
            // SIZE 2048 warns, 4096 does not.
            int value;
            if (int.TryParse(BDEConfigReader.ReadKeyValue(evteTor.Alias.Name, "TDS PACKET SIZE"), out value) && value < 4096)
            {
                atgarder.Add(EnumAtgarder.TDSPacketSizeVarning);
                generator.AddDatabaseWarning("Aliasets TDS PACKET SIZE är " + value + ".", "Sätt TDS PACKET SIZE till minst 4096 i BDE-aliaset.");
            }
            if (int.TryParse(BDEConfigReader.ReadKeyValue(evteTor.Alias.Name, "TIMEOUT"), out value) && value < 500)
            {
                atgarder.Add(EnumAtgarder.TimeoutVarning);
                generator.AddDatabaseWarning("Aliasets TIMEOUT är " + value + ".", "Sätt TIMEOUT till minst 500 i BDE-aliaset.");
            }
            decimal used;
            // Trailing percent signs are stripped, then the number is parsed with the current
            // culture.
            if (database.Used != null && decimal.TryParse(database.Used.TrimEnd('%'), out used))
            {
                // The thresholds overlap: 97% adds both the warning and the error, 85% only the
                // warning.
                if (used >= 80)
                {
                    atgarder.Add(EnumAtgarder.ProcentVarning);
                    generator.AddDatabaseWarning("Databasen använder " + database.Used + " av sin storlek.", "Öka databasens storlek.");
                }
                if (used >= 95)
                {
                    atgarder.Add(EnumAtgarder.ProcentSparr);
                    generator.AddDatabaseError("Databasen är nästan full (" + database.Used + ").", "Öka databasens storlek omgående.");
                }
            }

            #endregion

            return atgarder;
        }
    }
}
