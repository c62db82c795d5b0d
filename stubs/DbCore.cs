// Stand-in for the Cydemex PS host's database layer (Cydemex.CydemexPS.Server.DbCore), and so for
// Microsoft SQL Server, which can't run here. A server is a DataSet XML file with an inline schema,
// named by the alias's SERVER NAME. A statement is answered with the rows of the file's table whose
// name is the longest one that the statement contains (case-insensitive); a statement that names
// none of its tables fails. ExecSQL changes nothing, and parameters are not applied.
using System;
using System.Data;

namespace Cydemex.CydemexPS.Server.DbCore
{
    public delegate void ReadRowDelegate(IDataReader reader);

    public enum ColumnTypes
    {
        String,
        Int,
    }

    public class DbParam
    {
        public DbParam(string name, ColumnTypes type, object value)
        {
        }
    }

    public class DbDatabase
    {
        private string databaseName;

        public DbDatabase(string databaseName)
        {
            this.databaseName = databaseName;
        }

        public string DatabaseName
        {
            get { return this.databaseName; }
        }
    }

    public class ModifyStatementsWithoutLogging : IDisposable
    {
        public ModifyStatementsWithoutLogging(bool withoutLogging)
        {
        }

        public void Dispose()
        {
        }
    }

    public class DbCoreConnection : IDisposable
    {
        private DataSet server = new DataSet();
        private DbDatabase dbDatabase;
        private int commandTimeout = 30;

        public DbCoreConnection(string serverName, string databaseName)
        {
            this.server.ReadXml(serverName);
            this.dbDatabase = new DbDatabase(databaseName);
        }

        public DbDatabase DbDatabase
        {
            get { return this.dbDatabase; }
        }

        /// <summary>Sekunder innan en sats avbryts; 0 betyder ingen gräns. Filen svarar direkt.</summary>
        public int CommandTimeout
        {
            get { return this.commandTimeout; }
            set { this.commandTimeout = value; }
        }

        public void ExecuteReader(string sql, ReadRowDelegate readRow, bool inTransaction, params DbParam[] parameters)
        {
            using (DataTableReader reader = FindTable(sql).CreateDataReader())
            {
                while (reader.Read())
                {
                    readRow(reader);
                }
            }
        }

        public object ExecuteScalar(string sql, bool inTransaction, params DbParam[] parameters)
        {
            DataTable table = FindTable(sql);
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        public void Fill(string sql, DataTable dataTable, bool inTransaction, params DbParam[] parameters)
        {
            dataTable.Load(FindTable(sql).CreateDataReader());
        }

        public void ExecSQL(string sql, bool inTransaction)
        {
        }

        public void Dispose()
        {
            this.server.Dispose();
        }

        private DataTable FindTable(string sql)
        {
            DataTable found = null;
            foreach (DataTable table in this.server.Tables)
            {
                if (sql.IndexOf(table.TableName, StringComparison.OrdinalIgnoreCase) >= 0
                    && (found == null || table.TableName.Length > found.TableName.Length))
                {
                    found = table;
                }
            }
            if (found == null)
            {
                throw new DataException("Invalid object name in statement: " + sql);
            }
            return found;
        }
    }
}
