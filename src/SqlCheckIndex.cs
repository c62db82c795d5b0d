using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using log4net;
using System.Reflection;
using Cydemex.CydemexPS.Server.DbCore;

namespace Plugin.EvteTor
{
    /// <summary>
    /// hämtar vilka index som behöver göras om.
    /// </summary>
    public partial class SqlCheckIndex
    {
        #region Fields 

        /// <summary>
        /// Static and shared, and also used by the nested handler classes to log their errors.
        /// </summary>
        internal static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        private DbCoreConnection dbCoreConn;
        private SqlCheckIndexHandler handler;
        private EvteTor evteTor;

        #endregion Fields 

        #region Properties 

        /// <summary>
        /// Hämta informationen i evtetor
        /// </summary>
        public EvteTor EvteTor
        {
            get
            {
                return evteTor;
            }
        }

        #endregion Properties 

        public SqlCheckIndex(EvteTor evteTor)
        {

            this.evteTor = evteTor;
        }

        /// <summary>
        /// Hämta indexinformationen som behöver fixas.
        /// </summary>
        /// <returns></returns>
        public List<SqlIndexInfo> GetIndexInformation()
        {
            try
            {
                log.Info("Hämtar Indexinformation...");
                // Connection number 0 of the alias. The handlers use the same connection for all
                // their queries.
                dbCoreConn = this.EvteTor.Alias.GetDbCoreConnection(0);



                List<string> tables = new List<string>();

                // Hämtar de tabeller som ska kollas.
                ReadRowDelegate readTable = delegate(IDataReader reader)
                {
                    // sp_tables returns one row per table. Only the TABLE_NAME column is used.
                    tables.Add(reader.GetString(reader.GetOrdinal("TABLE_NAME")));
                };

                dbCoreConn.ExecuteReader(tablesQuery(), readTable, false);

                SetupHandler();
                SqlCheckIndexHandlerDelegate checkHandler = GetCheckIndexDelegate();
                // A null delegate is reported as an unknown database format. The catch below turns
                // that into a null result.
                if (checkHandler == null)
                {
                    throw new Exception("Okänt databasformat");
                }

                // tilldela informationen som hämtats till en samling med SqlIndexInfo
                List<SqlIndexInfo> result = new List<SqlIndexInfo>();

                foreach (string t in tables)
                {
                    // One entry per table is returned, including tables that need no rebuild.
                    SqlIndexInfo indexInfo = checkHandler(t);
                    result.Add(indexInfo);
                    if (indexInfo.NeedsRebuild)
                    {
                        log.Debug("Tabellen [" + t + "] behöver indexeras.");
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                log.Error("Fel vid kontroll av index.", ex);
                // Any failure, including the unknown-format case, discards partial results and
                // returns null, so callers must check for null.
                return null;
            }
        }



        /// <summary>
        /// utvärderar fragmenterings nivån på tabellen.
        /// 
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private SqlIndexInfo checkIndex(string tableName)
        {
            SqlIndexInfo result = new SqlIndexInfo();
            result.TableName = tableName;
            handler.IsTableFragmented(result);

            return result;
        }


        /// <summary>
        /// Hämta databastables som finns med i databasen
        /// </summary>
        /// <returns></returns>
        private string tablesQuery()
        {
            // Only tables owned by alwar. The table type has to keep its single quotes because
            // sp_tables takes a quoted list of types.
            return "sp_tables @table_owner = 'alwar', @table_type = \"'TABLE'\"";
        }

        /// <summary>
        /// Verson typ string
        /// </summary>
        private enum Version
        {
            Unknown, SQL70, SQL80, SQL90, SQL100, SQL110
        }

        /// <summary>
        /// Retunerar sql server versionen.
        /// </summary>
        private Version SqlServerVersion
        {
            get
            {
                // Each read runs the query again. Nothing is cached.
                object versionObject = dbCoreConn.ExecuteScalar("select @@version", false);
                string version = Convert.ToString(versionObject);
                if (version != string.Empty)
                {
                    // Substring checks on the whole @@version text. The first match wins, so the
                    // order of these tests decides the result when several numbers occur. A 10.50
                    // server maps to SQL100 as well.
                    if (version.Contains("7.0"))
                        return Version.SQL70;
                    else if (version.Contains("8.0"))
                        return Version.SQL80;
                    else if (version.Contains("9.0"))
                        return Version.SQL90;
                    else if (version.Contains("10.0"))
                        return Version.SQL100;
                    else if (version.Contains("10.50"))
                        return Version.SQL100;
                    else if (version.Contains("11.0"))
                        return Version.SQL110;
                }
                // Empty or unmatched version text gives Unknown.
                return Version.Unknown;
            }
        }

        #region Nested Classes (7)

        /// <summary>
        /// Abstrakt klass SqlCheckIndexHandler
        /// </summary>
        private abstract class SqlCheckIndexHandler
        {
            #region Fields 

            /// <summary>
            /// -1 means not read yet. The id is read once per handler instance and then reused.
            /// </summary>
            private int databaseId;
            private DbCoreConnection dbCoreConn;

            #endregion Fields 

            /// Hämta indexinformationen för tabellen.
            public abstract bool IsTableFragmented(SqlIndexInfo indexInfo);


            /// <param name="dbCoreConn"></param> dbanslutningen.

            public SqlCheckIndexHandler(DbCoreConnection dbCoreConn)
            {
                // Base for the version-specific checks. Subclasses run their queries on this
                // connection and compare results against FragmentationLimit and ScanDensityLimit.
                this.databaseId = -1;
                this.dbCoreConn = dbCoreConn;
            }

            /// <summary>
            /// Hämtar dbanslutningen.
            /// </summary>
            protected DbCoreConnection DBCoreConnection
            {
                get
                {
                    return dbCoreConn;
                }
            }


            protected int DatabaseId
            {
                get
                {
                    if (databaseId == -1)
                    {
                        // Looks up the id of the database the connection points to. A null result
                        // throws, which ends the caller's check.
                        object databaseObject = DBCoreConnection.ExecuteScalar("Select db_id(@dbnamn) AS DATABASEID", false, new DbParam("@dbnamn", ColumnTypes.String, DBCoreConnection.DbDatabase.DatabaseName));
                        if (databaseObject != null)
                        {
                            databaseId = Convert.ToInt32(databaseObject);
                        }
                        else
                        {
                            throw new Exception("Kunde inte utvärdera databasid");
                        }
                    }
                    return databaseId;
                }
            }


            /// <summary>
            /// Indexets fragmenteringsgräns
            /// </summary>
            protected virtual decimal FragmentationLimit
            {
                get
                {
                    // Percent, compared with a strict greater-than: 10 is not flagged, 10.5 is.
                    return 10;
                }
            }



            protected virtual decimal ScanDensityLimit
            {
                get
                {
                    // Percent. Only the SQL Server 2000 check uses it, flagging density below 90,
                    // so 89 is flagged and 90 is not.
                    return 90;
                }
            }


            }



        private class SqlCheckIndexHandler2005 : SqlCheckIndexHandler
        {
            #region Fields 

            /// <summary>
            /// Statistics for the whole database, loaded once and reused for every table this
            /// instance checks.
            /// </summary>
            private DataTable dt;

            #endregion Fields 

            public SqlCheckIndexHandler2005(DbCoreConnection dbCoreConn)
                : base(dbCoreConn)
            {
            }

            /// <summary>
            /// Kollar sql2005 (och senare) index statisk och sparar aktuell informationen i indexinfo.
            /// </summary>
            /// <param name="indexInfo"></param>
            /// <returns></returns>
            public override bool IsTableFragmented(SqlIndexInfo indexInfo)
            {
                try
                {


                    DataTable result = GetIndexStatistics();
                    // FindRows needs the view sorted on the key column, here the table name. A
                    // table can match several rows, one per index and level.
                    result.DefaultView.Sort = "name";
                    DataRowView[] rows = result.DefaultView.FindRows(indexInfo.TableName);
                    if (rows.GetLength(0) == 0)
                    {
                        // No row means no index of this table showed any fragmentation.
                        indexInfo.NeedsRebuild = false;
                        return false;
                    }

                    // Stops at the first index above the limit. Otherwise IndexName and
                    // FragmentationLevel keep the values of the last row examined.
                    for (int x = 0; x < rows.GetLength(0); x++)
                    {
                        decimal logicalFrag = Convert.ToDecimal(rows[x]["frag"]);
                        indexInfo.IndexName = rows[x]["indexname"].ToString().Trim();
                        indexInfo.FragmentationLevel = logicalFrag;
                        if (logicalFrag > FragmentationLimit)
                        {
                            indexInfo.NeedsRebuild = true;
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error for one table is logged and reported as no rebuild, so the
                    // remaining tables are still checked.
                    log.Error("Fel vid kontroll av index för tabellen [" + indexInfo.TableName + "].", ex);
                    indexInfo.NeedsRebuild = false;
                    return false;
                }

                indexInfo.NeedsRebuild = false;
                return false;
            }


            private DataTable GetIndexStatistics()
            {
                if (dt == null)
                {

                    StringBuilder query = new StringBuilder();
                    query.AppendLine("select so.name, si.name AS indexname, work.frag from");
                    query.AppendLine("(");
                    query.AppendLine("SELECT object_id AS objectid, index_id AS indexid, avg_fragmentation_in_percent AS frag ");
                    // DETAILED mode returns a row for each index level. index_id > 0 leaves out
                    // heaps, and rows with zero fragmentation are dropped.
                    query.AppendLine("FROM sys.dm_db_index_physical_stats (@dbid, NULL, NULL, NULL , 'DETAILED') ");
                    query.AppendLine("WHERE avg_fragmentation_in_percent > 0 AND index_id > 0");
                    query.AppendLine(") work");
                    query.AppendLine("INNER JOIN sys.objects so  ON so.object_id = work.objectid ");
                    query.AppendLine("INNER JOIN sys.indexes si  ON so.object_id = si.object_id AND si.index_id = work.indexid ");
                    query.AppendLine("ORDER BY so.name");


                    dt = new DataTable();
                    DBCoreConnection.Fill(query.ToString(), dt, false,
                    new DbParam("@dbid", ColumnTypes.Int, DatabaseId));
                }
                return dt;
            }
        }


        /// <summary>
        /// Runs DBCC SHOWCONTIG for one table per call, through a temporary table. Unlike the 2005
        /// check it does not catch errors, so a failure here ends the whole GetIndexInformation run
        /// with null.
        /// </summary>
        private class SqlCheckIndexHandler2000 : SqlCheckIndexHandler
        {
            public SqlCheckIndexHandler2000(DbCoreConnection dbCoreConn)
                : base(dbCoreConn)
            {
            }

            public override bool IsTableFragmented(SqlIndexInfo indexInfo)
            {
                try
                {
                    StringBuilder query = new StringBuilder();
                    // The create, insert, select and drop rely on #fraglist surviving between
                    // calls, so they must all run in the same session.
                    query.AppendLine("CREATE TABLE #fraglist (");
                    query.AppendLine("OwnerName varchar(128) COLLATE database_default,");
                    query.AppendLine("ObjectName CHAR (255) COLLATE database_default,");
                    query.AppendLine("ObjectId INT,");
                    query.AppendLine("IndexName CHAR (255) COLLATE database_default,");
                    query.AppendLine("IndexId INT,");
                    query.AppendLine("Lvl INT,");
                    query.AppendLine("CountPages INT,");
                    query.AppendLine("CountRows INT,");
                    query.AppendLine("MinRecSize INT,");
                    query.AppendLine("MaxRecSize INT,");
                    query.AppendLine("AvgRecSize INT,");
                    query.AppendLine("ForRecCount INT,");
                    query.AppendLine("Extents INT,");
                    query.AppendLine("ExtentSwitches INT,");
                    query.AppendLine("AvgFreeBytes INT,");
                    query.AppendLine("AvgPageDensity INT,");
                    query.AppendLine("ScanDensity DECIMAL,");
                    query.AppendLine("BestCount INT,");
                    query.AppendLine("ActualCount INT,");
                    query.AppendLine("LogicalFrag DECIMAL,");
                    query.AppendLine("ExtentFrag DECIMAL");
                    query.AppendLine(")");
                    DBCoreConnection.ExecSQL(query.ToString(), false);

                    // The name is nested in two string literals, the EXEC text and the SHOWCONTIG
                    // argument, so each quote is written four times. O'Brien becomes O''''Brien,
                    // which is O''Brien in the EXEC text and O'Brien inside SHOWCONTIG. A null
                    // name becomes empty.
                    string tableName = (indexInfo.TableName ?? string.Empty).Replace("'", "''''");
                    query = new StringBuilder();
                    query.AppendLine("insert into #fraglist(");
                    query.AppendLine("	ObjectName, ObjectId, IndexName, IndexId, Lvl, CountPages, CountRows, MinRecSize, MaxRecSize, AvgRecSize, ForRecCount, Extents, ExtentSwitches, AvgFreeBytes, AvgPageDensity, ScanDensity, BestCount, ActualCount, LogicalFrag, ExtentFrag");
                    query.AppendLine(")");
                    // The owner is fixed to alwar, matching the tables listed by tablesQuery.
                    query.AppendLine(string.Format("EXEC ('DBCC SHOWCONTIG (''' + '{0}' + '.' + '{1}' + ''') WITH FAST, TABLERESULTS, ALL_INDEXES, NO_INFOMSGS')", "alwar", tableName));
                    DBCoreConnection.ExecSQL(query.ToString(), false);

                    DataTable dt = new DataTable();
                    DBCoreConnection.Fill("select LogicalFrag, ScanDensity, IndexName from #fraglist", dt, false);
                    foreach (DataRow row in dt.Rows)
                    {
                        decimal logicalFrag = Convert.ToDecimal(row["LogicalFrag"]);
                        decimal scanDensity = Convert.ToDecimal(row["ScanDensity"]);
                        string indexName = row["IndexName"].ToString().Trim();
                        indexInfo.FragmentationLevel = logicalFrag;
                        indexInfo.IndexName = indexName;
                        // Either test is enough. Fragmentation 5 with scan density 85 still flags
                        // a rebuild.
                        if (logicalFrag > FragmentationLimit || scanDensity < ScanDensityLimit)
                        {
                            indexInfo.NeedsRebuild = true;
                            return true;
                        }
                    }
                }
                finally
                {
                    try
                    {
                        // Failures on drop are ignored, so a missing table does not replace an
                        // exception already thrown above.
                        DBCoreConnection.ExecSQL("drop table #fraglist", false);
                    }
                    catch
                    {
                    }
                }
                indexInfo.NeedsRebuild = false;
                return false;
            }
        }


        /// <summary>
        /// Maps a table name to its filled SqlIndexInfo.
        /// </summary>
        private delegate SqlIndexInfo SqlCheckIndexHandlerDelegate(string tableName);

        #endregion Nested Classes 
    }
}
