/*
 * Gathers what is known about one BDE alias: its connection, the database object, the client
 * machine and four tables of server metadata, plus license and customer figures read on demand.
 * The constructor builds only the alias, the database object and the report generator.
 * ClientMachine stays null and SqlInfos holds nulls until Load runs its three steps, raising
 * ProgressUpdate before each. The license and person-count properties open a new connection and
 * query again on every access, so nothing they return is cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Cydemex.CydemexPS.Server.DbCore;
using log4net;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Huvudobjektet för ett alias: samlar information om klienten, kunden och databasen.
    /// </summary>
    public class EvteTor
    {
        #region Fields

        internal static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Alias alias;
        private SqlDatabase database;
        private ClientMachine clientMachine;
        private RTFReportGenerator rtfGenerator;
        private DataTable[] sqlInfos = new DataTable[4];

        #endregion Fields

        /// <summary>
        /// Skickas före varje steg i inläsningen.
        /// </summary>
        public event ProgressUpdateEventHandler ProgressUpdate;

        #region Constructors

        /// <param name="aliasName">BDE-aliaset som informationen hämtas för.</param>
        public EvteTor(string aliasName)
        {
            this.alias = new Alias(aliasName);
            this.database = new SqlDatabase(this);
            this.rtfGenerator = new RTFReportGenerator(this);
        }

        #endregion Constructors

        #region Properties

        public Alias Alias
        {
            get { return this.alias; }
        }

        public SqlDatabase Database
        {
            get { return this.database; }
        }

        public ClientMachine ClientMachine
        {
            get { return this.clientMachine; }
        }

        public RTFReportGenerator RTFGenerator
        {
            get { return this.rtfGenerator; }
        }

        /// <summary>
        /// sp_help, sp_helpsort, databasens collation och tempdb:s collation.
        /// </summary>
        public DataTable[] SqlInfos
        {
            get { return this.sqlInfos; }
        }

        /// <summary>
        /// Avtalsnumret i licensen.
        /// </summary>
        public string LicensNr
        {
            // ReadLicensValue gives null when LICENS has no rows; Convert turns that into an empty
            // string here, false in FlerForetag and 0 in AntalPersoner.
            get { return Convert.ToString(ReadLicensValue("AVTALSNR")); }
        }

        /// <summary>
        /// Licensen tillåter flera företag.
        /// </summary>
        public bool FlerForetag
        {
            get { return Convert.ToBoolean(ReadLicensValue("FLERFORETAG")); }
        }

        /// <summary>
        /// Antal personer i licensen.
        /// </summary>
        public int AntalPersoner
        {
            get { return Convert.ToInt32(ReadLicensValue("ANTALPERSONER")); }
        }

        /// <summary>
        /// Antal personer i databasen.
        /// </summary>
        public int AntalPersonerIDb
        {
            get
            {
                int count = 0;
                using (DbCoreConnection dbCon = this.alias.GetDbCoreConnection())
                {
                    // The callback runs once per row and only counts, so every access reads all
                    // PERSONAL rows to get their number.
                    dbCon.ExecuteReader("SELECT PERSONNR FROM PERSONAL", delegate(IDataReader reader) { count++; }, false);
                }
                return count;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Läser in all information en gång: klienten, databasen och den avancerade databasinformationen.
        /// </summary>
        public void Load()
        {
            OnProgressUpdate("Läser in klientinformation...");
            this.clientMachine = new ClientMachine(this);
            OnProgressUpdate("Läser in databasinformation...");
            this.database.LoadInformation();
            OnProgressUpdate("Läser in avancerad databasinformation...");
            LoadSqlInfos();
        }

        /// <summary>
        /// Hämtar företagets kundinformation.
        /// </summary>
        public void Kundinformation(ref DataTable foretag)
        {
            using (DbCoreConnection dbCon = this.alias.GetDbCoreConnection())
            {
                dbCon.Fill("SELECT FORETAGSNAMN, ADRESS, BESOKSADRESS, POSTNR, ORT, TELEFON, TELEFAX, EMAILNUMMER, MODEMNUMMER FROM KUNDINFORMATION", foretag, false);
            }
        }

        /// <summary>
        /// Databasens versioner, den nyaste först.
        /// </summary>
        public List<Version> ReadCydemexDBVersion()
        {
            List<Version> versions = new List<Version>();
            using (DbCoreConnection dbCon = this.alias.GetDbCoreConnection())
            {
                // Each VERSION value must parse as System.Version, such as "2.1" or "2.1.3"; a
                // malformed one makes the constructor throw and the whole call fail.
                dbCon.ExecuteReader("SELECT VERSION FROM DBVERSION", delegate(IDataReader reader) { versions.Add(new Version(Convert.ToString(reader["VERSION"]))); }, false);
            }
            // Sort compares numeric components, so after Reverse 2.10 comes before 2.9, the
            // opposite of a string sort.
            versions.Sort();
            versions.Reverse();
            return versions;
        }

        private object ReadLicensValue(string column)
        {
            DataTable licens = new DataTable();
            using (DbCoreConnection dbCon = this.alias.GetDbCoreConnection())
            {
                // The name is both part of the SQL text and the key read from the result row, so
                // it must be a plain column name, as all three callers pass.
                dbCon.Fill("SELECT " + column + " FROM LICENS", licens, false);
            }
            return licens.Rows.Count > 0 ? licens.Rows[0][column] : null;
        }

        private void LoadSqlInfos()
        {
            // Slot i of SqlInfos receives the result of queries[i], so this order must match what
            // AtgarderUtil reads from slots 2 and 3.
            string[] queries = {
                "sp_help",
                "sp_helpsort",
                "SELECT DATABASEPROPERTYEX(db_name(), 'Collation') AS db_collation",
                "SELECT DATABASEPROPERTYEX('tempdb', 'Collation') AS tempdb_collation" };
            // Without a server name there is nothing to connect to, so all four slots keep their
            // value, null on a first call.
            if (!this.alias.HasSelection)
            {
                return;
            }
            try
            {
                using (DbCoreConnection dbCon = this.alias.GetDbCoreConnection())
                {
                    for (int i = 0; i < queries.Length; i++)
                    {
                        // A fresh table per slot means a repeated call replaces earlier results
                        // instead of adding rows to them.
                        this.sqlInfos[i] = new DataTable();
                        dbCon.Fill(queries[i], this.sqlInfos[i], false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged, so Load still finishes. Slots before the failing
                // query are filled, the failing one may be empty, and later ones keep their
                // previous value.
                log.Warn("Fel vid laddning av avancerad databasinformation.", ex);
            }
        }

        private void OnProgressUpdate(string text)
        {
            // With no subscriber the event is null and nothing is raised.
            if (ProgressUpdate != null)
            {
                ProgressUpdate(this, new ProgressUpdateEventArgs(text));
            }
        }

        #endregion Methods
    }
}
