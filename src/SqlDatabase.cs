/*
 * Collects SQL Server facts about the alias's current database for a report: server version,
 * backup and restore history from msdb, database and server options, size figures and index
 * rebuild needs. Nothing is read until LoadInformation runs. LoadInformation runs one loader per
 * topic, and each loader opens its own connection from EvteTor.Alias. Query loaders hand a row
 * callback to ExecuteReader, and that callback fills the matching private field or list. The
 * public properties then expose those fields, and stay null or empty for any loader that did not
 * run or that failed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cydemex.CydemexPS.Server.DbCore;
using System.Data;
using log4net;
using System.Reflection;
using System.ComponentModel;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Information om databasen och databas-servern.
    /// </summary>
    public class SqlDatabase
    {
        #region Variables
        /// <summary>
        /// Logger named after the declaring type, so messages from every loader show up under
        /// SqlDatabase.
        /// </summary>
        internal static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private EvteTor _EvteTor;
        private string _Version;
        private string _DefinedSize;
        private string _UsedSize;
        private string _FreeSize;
        private string _Used;
        private List<SqlIndexInfo> _IndexInformation;
        private bool _NeedsReIndex = false;
        private List<KeyValuePair<string, string>> _DbParams;
        private List<KeyValuePair<string, string>> _ServerParams;
        /// <summary>
        /// Created fresh on each LoadInformation call and filled row by row by LoadBackupKeyValue.
        /// </summary>
        private List<SqlBackupItem> _backups;
        private List<SqlRestoreItem> _restores;

        #endregion

        #region Constructors
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="evteTor">Huvudobjektet för aktuell alias.</param>
        public SqlDatabase(EvteTor evteTor)
        {
            // Only stores the owner; the object holds no data until LoadInformation is called.
            _EvteTor = evteTor;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Huvudobjektet för aktuell alias.
        /// </summary>
        [Browsable(false)]
        public EvteTor EvteTor
        {
            get { return _EvteTor; }
        } 
        #endregion

        #region Private Methods


        /// <summary>
        /// Läser informationen från SQL-SERVERN om databasen.
        /// </summary>
        private void LoadBackupInformation()
        {
            StringBuilder strSQL = new StringBuilder();

            // The result columns are named so that LoadBackupKeyValue can find them with
            // GetOrdinal; renaming one here means changing the callback too.
            strSQL.AppendFormat("SELECT [name]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[user_name]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[backup_start_date]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[backup_finish_date]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[type]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[backup_size]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[database_name]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[server_name]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[machine_name]{0}", Environment.NewLine);
            strSQL.AppendFormat("  FROM [msdb].[dbo].[backupset]{0}", Environment.NewLine);
            // The database name goes in as the @dbName parameter instead of being pasted into the
            // SQL text. Rows come newest finish first, and that order is kept in _backups.
            strSQL.AppendFormat("  WHERE database_name = @dbName{0}", Environment.NewLine);
            strSQL.AppendFormat("order by backup_finish_date desc{0}", Environment.NewLine);

            // LoadBackupKeyValue adds one SqlBackupItem to _backups per call, so _backups must
            // already exist before this query runs.
            ReadRowDelegate rd = new ReadRowDelegate(LoadBackupKeyValue);

            using (DbCoreConnection dbCon = this.EvteTor.Alias.GetDbCoreConnection())
            {
                // The connection is disposed when the using block ends. The filter value is the
                // database name reported by this same connection.
                dbCon.ExecuteReader(strSQL.ToString(), rd, false, new DbParam("@dbName", ColumnTypes.String, dbCon.DbDatabase.DatabaseName));
            }

        }

        

        /// <summary>
        /// Läser informationen från SQL-SERVERN om databasen.
        /// </summary>
        private void LoadRestoreInformation()
        {
            StringBuilder strSQL = new StringBuilder(337 );

            // The column names must match the ones LoadRestoreKeyValue reads, including
            // restore_type and replace.
            strSQL.AppendFormat("SELECT [restore_date]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[destination_database_name]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[user_name]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[restore_type]{0}", Environment.NewLine);
            strSQL.AppendFormat("      ,[replace]{0}", Environment.NewLine);
            strSQL.AppendFormat("  FROM [msdb].[dbo].[restorehistory]");
            strSQL.AppendFormat("  WHERE destination_database_name = @dbName{0}", Environment.NewLine);
            strSQL.AppendFormat("order by restore_date desc{0}", Environment.NewLine);

            ReadRowDelegate rd = new ReadRowDelegate(LoadRestoreKeyValue);

            using (DbCoreConnection dbCon = this.EvteTor.Alias.GetDbCoreConnection())
            {
                // Fills _restores through LoadRestoreKeyValue, newest restore_date first.
                dbCon.ExecuteReader(strSQL.ToString(), rd, false, new DbParam("@dbName", ColumnTypes.String, dbCon.DbDatabase.DatabaseName));
            }

        }

        /// <summary>
        /// Läser ut dom info som ska genereras.
        /// </summary>
        public void LoadInformation()
        {
            // Both history lists are replaced before the selection check. After any call, Backups
            // and Restores are therefore non-null, though possibly empty, even when nothing else
            // is loaded.
            _backups = new List<SqlBackupItem>();
            _restores = new List<SqlRestoreItem>();
            // Without a selection on the alias, none of the loaders run, and the version, size,
            // parameter and index properties keep their earlier values.
            if (this.EvteTor.Alias.HasSelection)
            {
                // varje steg för sig, så att ett fel inte hoppar över resten
                foreach (Action load in new Action[] { GetServerVersion, LoadBackupInformation, LoadRestoreInformation,
                    GetDbParams, GetServerParams, GetDatabaseSize, GetCheckIndexInformation })
                {
                    try
                    {
                        // Each loader runs in its own try block, so a failing query is logged and
                        // the later loaders still run. A loader that fails partway leaves whatever
                        // it had already added, such as some backup rows.
                        load();
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Fel vid laddning av databasinformation.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Read server version from database 
        /// </summary>
        private void GetServerVersion()
        {
            using (DbCoreConnection dbCon = this.EvteTor.Alias.GetDbCoreConnection())
            {
                // @@version returns the server's full version text as one value; Convert.ToString
                // turns a null result into an empty string.
                object obj = dbCon.ExecuteScalar("select @@version", false);
                _Version = Convert.ToString(obj);
            } 
        }

        /// <summary>
        /// Hämta informationen som visas i indexinformation.
        /// </summary>
        private void GetCheckIndexInformation()
        {
            // The index query itself lives in SqlCheckIndex; this method only stores its list and
            // derives one flag from it.
            SqlCheckIndex sqlCheckIndex = new SqlCheckIndex(this.EvteTor);
            _IndexInformation = sqlCheckIndex.GetIndexInformation();

            // Reset first so a flag left over from an earlier run cannot survive. The loop stops
            // at the first item with NeedsRebuild, so one such index is enough to make
            // NeedsReIndex true.
            _NeedsReIndex = false;
            foreach (SqlIndexInfo item in _IndexInformation)
            {
                if (item.NeedsRebuild)
                {
                    _NeedsReIndex = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Get database defined size.
        /// </summary>
        private void GetDatabaseSize()
        {
            // This method has its own catch as well, so a failure here is logged with a
            // size-specific message and never reaches the catch in LoadInformation.
            try
            {
                StringBuilder strSQL;
                // Räknar ut databasens storlek
                strSQL = new StringBuilder(1027);
                strSQL.AppendFormat("DECLARE @db_size decimal (15,2), @db_used decimal(15,2), @KanVaxa Int{0}", Environment.NewLine);
                strSQL.AppendFormat("         SELECT @KanVaxa=0{0}", Environment.NewLine);
                strSQL.AppendFormat("         /* Har vi filer som får växa? */{0}", Environment.NewLine);
                // KanVaxa starts at 0 and becomes 1 when a file without the 0x40 status bit and
                // with nonzero growth either has unlimited maxsize (-1) or, across the limited
                // ones, has some room left (maxsize - size summed above 0).
                strSQL.AppendFormat("         IF (select COUNT(*) from sysfiles where status & 0x40 <> 0x40 and growth<>0)>0{0}", Environment.NewLine);
                strSQL.AppendFormat("         BEGIN{0}", Environment.NewLine);
                strSQL.AppendFormat("           /* Är det någon som får växa obegränsat */{0}", Environment.NewLine);
                strSQL.AppendFormat("           IF (SELECT COUNT(*) from sysfiles where status & 0x40 <> 0x40 and growth<>0 and maxsize=-1)>0{0}", Environment.NewLine);
                strSQL.AppendFormat("             SELECT @KanVaxa=1{0}", Environment.NewLine);
                strSQL.AppendFormat("           ELSE{0}", Environment.NewLine);
                strSQL.AppendFormat("             /* Finns det plats kvar att växa i? */{0}", Environment.NewLine);
                strSQL.AppendFormat("             IF (SELECT sum(maxsize-size) from sysfiles where status & 0x40 <> 0x40 and growth<>0 and maxsize<>-1)>0{0}", Environment.NewLine);
                strSQL.AppendFormat("               SELECT @KanVaxa=1{0}", Environment.NewLine);
                strSQL.AppendFormat("         END{0}", Environment.NewLine);
                // Sizes are counted in 8 KB pages and turned into megabytes. Example: 12800 pages
                // * 8 / 1024.0 gives 100.00.
                strSQL.AppendFormat("         SELECT @db_size=SUM(size)*8/1024.0 FROM sysfiles WHERE status & 0x40 <> 0x40{0}", Environment.NewLine);
                strSQL.AppendFormat("         SELECT @db_used=SUM(reserved)*8/1024.0 FROM sysindexes where indid in (0,1,255){0}", Environment.NewLine);
                // Returns one row. Free is size minus used, and Percent_used is used/size*100
                // rounded to two decimals. Example: 40 of 100 MB gives Free 60.00 and Percent_used
                // 40.00. KanVaxa is returned too, but LoadDatabaseSize does not read it.
                strSQL.AppendFormat("         SELECT @db_size as MaxSize, @db_used as Used, @db_size-@db_used as Free, convert(decimal(15,2),@db_used/@db_size*100.0) as Percent_used, @KanVaxa as KanVaxa{0}", Environment.NewLine);
                strSQL.AppendFormat("       ");
                ReadRowDelegate rd = new ReadRowDelegate(LoadDatabaseSize);
                using (DbCoreConnection dbCon = this.EvteTor.Alias.GetDbCoreConnection())
                {
                    dbCon.ExecuteReader(strSQL.ToString(), rd, false);
                }
            }
            catch (Exception exc)
            {
                log.Warn("Fel vid laddning av databasstorleks information.", exc);
            }
        }

        /// <summary>
        /// Return database params 
        /// </summary>
        private void GetDbParams()
        {
            // The list is recreated on each run, so options from an earlier load are discarded
            // before the new rows are added.
            _DbParams = new List<KeyValuePair<string, string>>();
            StringBuilder strSQL = new StringBuilder(401);
            strSQL.AppendFormat("declare @S varchar(255){0}", Environment.NewLine);
            strSQL.AppendFormat("select @S=db_name(){0}", Environment.NewLine);
            // Both temp tables use the database's collation so the join on option names compares
            // them the same way on both sides.
            strSQL.AppendFormat("create table #T1 (Opt varchar(35) COLLATE database_default){0}", Environment.NewLine);
            strSQL.AppendFormat("create table #T2 (Opt varchar(35) COLLATE database_default){0}", Environment.NewLine);
            // #T1 gets every option name that sp_dboption lists, and #T2 gets only the options set
            // on the current database (db_name()).
            strSQL.AppendFormat("insert into #T1 exec sp_dboption{0}", Environment.NewLine);
            strSQL.AppendFormat("insert into #T2 exec sp_dboption @S{0}", Environment.NewLine);
            strSQL.AppendFormat("{0}", Environment.NewLine);
            // The left join gives one row per option, marked On when the option is set and Off
            // otherwise. Sorting Varde descending puts the On rows first, because 'On' sorts after
            // 'Off'.
            strSQL.AppendFormat("select #T1.Opt as Parameter, case when #T2.Opt is not null then 'On' else 'Off' end As Varde{0}", Environment.NewLine);
            strSQL.AppendFormat("from #T1 left outer join #T2 on  #T1.Opt=#T2.Opt{0}", Environment.NewLine);
            strSQL.AppendFormat("order by Varde DESC, Parameter{0}", Environment.NewLine);
            strSQL.AppendFormat("{0}", Environment.NewLine);
            strSQL.AppendFormat("drop table #T2{0}", Environment.NewLine);
            strSQL.AppendFormat("drop table #T1{0}", Environment.NewLine);

            using (DbCoreConnection dbCon = this.EvteTor.Alias.GetDbCoreConnection())
            { 
                using(ModifyStatementsWithoutLogging modStmt = new ModifyStatementsWithoutLogging(true))
                {
                    // LoadDbKeyValue takes column 0 as the option name and column 1 as On/Off.
                    dbCon.ExecuteReader(strSQL.ToString(), LoadDbKeyValue, false);
                }
            }
        }

        /// <summary>
        /// Return server params 
        /// </summary>
        private void GetServerParams()
        {
            // As with the database options, any earlier list is dropped, and the new one is filled
            // one sp_configure row at a time.
            _ServerParams = new List<KeyValuePair<string, string>>();
            using (DbCoreConnection dbCon = this.EvteTor.Alias.GetDbCoreConnection())
            {
                // sp_configure is run as plain command text. LoadServerKeyValue keeps only the
                // name and run_value columns of each row.
                dbCon.ExecuteReader("sp_configure", LoadServerKeyValue, false);
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Servern och dess versionsnummer
        /// </summary>
        [Category("Serverinformation"), DisplayName("Version")]
        public string Version
        {
            // Stays null until GetServerVersion has run.
            get { return _Version; }
        }

        /// <summary>
        /// Databasens definierade maximala storlek.
        /// </summary>
        [Category("Databasinformation"), DisplayName("Definierad storlek")]
        public string DefinedSize
        {
            // Holds the formatted text from LoadDatabaseSize, such as "100.00 Mb", and not a
            // number. The setter lets callers overwrite it.
            get { return _DefinedSize; }
            set { _DefinedSize = value; }
        }

        /// <summary>
        /// Databasens allokerade storlek
        /// </summary>
        [Category("Databasinformation"), DisplayName("Använt utrymme")]
        public string UsedSize
        {
            get { return _UsedSize; }
            set { _UsedSize = value; }
        }

        /// <summary>
        /// I teorin Databasens och dess växtmöjligheters sammanlagda ledigt utrymme.
        /// Används inte i våra statistikfunktioner
        /// </summary>
        [Category("Databasinformation"), DisplayName("Ledigt utrymme")]
        public string FreeSize
        {
            get { return _FreeSize; }
            set { _FreeSize = value; }
        }

        /// <summary>
        /// Procent används av den allokerade storleken
        /// </summary>
        [Category("Databasinformation"), DisplayName("Använt")]
        public string Used
        {
            // Holds a percentage string such as "40.00%", taken from Percent_used.
            get { return _Used; }
            set { _Used = value; }
        }

        /// <summary>
        /// Informationen från sp_check_index_info.
        /// </summary>
        [Category("Databasinformation"), DisplayName("Indexinformation"), Browsable(false)]
        public List<SqlIndexInfo> IndexInformation
        {
            // Null until GetCheckIndexInformation has run; NeedsReIndex is derived from this list
            // during that load.
            get { return _IndexInformation; }
            set { _IndexInformation = value; }
        }


        /// <summary>
        /// Vissa byggen behöver produkten återindexeras innan den fungerar helt och hållet.
        /// </summary>
        [Category("Databasinformation"), DisplayName("Behöver omindexeras")]
        public bool NeedsReIndex
        {
            get { return _NeedsReIndex; }
            set { _NeedsReIndex = value; }
        }

        /// <summary>
        /// Visa ut parametrarna för databasen.
        /// </summary>
        [Category("Databasparametrar"), DisplayName("Databasparametrar"), Browsable(false)]
        public List<KeyValuePair<string, string>> DbParams
        {
            get { return _DbParams; }
            set { _DbParams = value; }
        }

        /// <summary>
        /// Visa ut serverparametrarna
        /// </summary>
        [DisplayName("Serverparametrar"), Browsable(false)]
        [Category("Serverparametrar")]
        public List<KeyValuePair<string, string>> ServerParams
        {
            get { return _ServerParams; }
            set { _ServerParams = value; }
        }

        /// <summary>
        /// Gets a list of backups for this database.
        /// </summary>
        [DisplayName("Säkerhetskopior"), Category("Säkerhetskopior"), Browsable(false)]
        public List<SqlBackupItem> Backups
        {
            get
            {
                // Returns the live internal list, so a caller that changes it changes what this
                // object reports. It is null before the first LoadInformation call.
                return _backups;
            }
        }

        /// <summary>
        /// Gets a list of restores for this database.
        /// </summary>
        [Category("Återläsningar"), DisplayName("Återläsningar"), Browsable(false)]
        public List<SqlRestoreItem> Restores
        {
            get
            {
                return _restores;
            }
        }
        #endregion

        #region IDataReader Delegates
        /// <summary>
        /// Läser en rad och lägger den till backup listan
        /// </summary>
        private void LoadBackupKeyValue(IDataReader reader)
        {
            SqlBackupItem i = new SqlBackupItem();
            // Only name is checked for NULL, and a NULL becomes an empty string. A NULL in any
            // other column read with GetString or GetDateTime throws, which ends this loader for
            // the rest of its rows.
            i.Name = reader.IsDBNull(reader.GetOrdinal("name")) == true ? string.Empty : reader.GetString(reader.GetOrdinal("name"));
            i.BackupStarttime = reader.GetDateTime(reader.GetOrdinal("backup_start_date"));
            i.BackupEndtime = reader.GetDateTime(reader.GetOrdinal("backup_finish_date"));
            i.Type = reader.GetString(reader.GetOrdinal("type"));
            i.Size = Convert.ToDouble(reader["backup_size"]);
            i.DatabaseName = reader.GetString(reader.GetOrdinal("database_name"));
            i.ServerName = reader.GetString(reader.GetOrdinal("server_name"));
            i.MachineName = reader.GetString(reader.GetOrdinal("machine_name"));
            _backups.Add(i);
        }

        /// <summary>
        /// Läser en rad och lägger den till återläsnings listan
        /// </summary>
        private void LoadRestoreKeyValue(IDataReader reader)
        {
            SqlRestoreItem i = new SqlRestoreItem();
            // Only destination_database_name falls back to an empty string on NULL. The other
            // columns are read directly, and replace must convert to a boolean.
            i.DestinationDatabaseName = reader.IsDBNull(reader.GetOrdinal("destination_database_name")) == true ? string.Empty : reader.GetString(reader.GetOrdinal("destination_database_name"));
            i.RestoreDate = reader.GetDateTime(reader.GetOrdinal("restore_date"));
            i.Username = reader.GetString(reader.GetOrdinal("user_name"));
            i.Type = reader.GetString(reader.GetOrdinal("restore_type"));
            i.Replace = reader.GetBoolean(reader.GetOrdinal("replace"));
            _restores.Add(i);
        }

        /// <summary>
        /// Läser in informationen.
        /// </summary>
        private void LoadDatabaseSize(IDataReader reader)
        {
            // Each value is turned into text with its unit added. If the row holds DBNull,
            // ToString gives an empty string, so the result is just " Mb".
            _DefinedSize = reader["MaxSize"].ToString() + " Mb";
            _UsedSize = reader["Used"].ToString() + " Mb";
            _FreeSize = reader["Free"].ToString() + " Mb";
            _Used = reader["Percent_used"].ToString() + "%";
        }

        /// <summary>
        /// Kopierar upp resultatet i strängvariablerna.
        /// </summary>
        private void LoadDbKeyValue(IDataReader reader)
        {
            // Reads by position and not by name, so it depends on the Parameter, Varde column
            // order of the SELECT in GetDbParams.
            _DbParams.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
        }

        /// <summary>
        /// Kopierar upp resultatet i strängvariablerna.
        /// </summary>
        private void LoadServerKeyValue(IDataReader reader)
        {
            // run_value goes through ToString because sp_configure returns it as a number, while
            // name is read as a string.
            _ServerParams.Add(new KeyValuePair<string, string>(reader.GetString(reader.GetOrdinal("name")), reader["run_value"].ToString()));
        }
        #endregion
    }
}
