namespace Plugin.EvteTor
{
    public partial class SqlCheckIndex
    {
        /// <summary>
        /// Väljer indexkontrollen efter SQL Server-versionen: 7.0 och 2000, eller 2005 och senare.
        /// </summary>
        private void SetupHandler()
        {
            // Any version not listed leaves handler null, so the table check below is not run.
            switch (SqlServerVersion)
            {
                case Version.SQL70:
                case Version.SQL80:
                    handler = new SqlCheckIndexHandler2000(dbCoreConn);
                    break;
                case Version.SQL90:
                case Version.SQL100:
                case Version.SQL110:
                    handler = new SqlCheckIndexHandler2005(dbCoreConn);
                    break;
                default:
                    handler = null;
                    break;
            }
        }

        /// <summary>
        /// Kontrollen för en tabell, eller null när databasformatet är okänt.
        /// </summary>
        private SqlCheckIndexHandlerDelegate GetCheckIndexDelegate()
        {
            // A null handler gives a null delegate; the database then gets no index information.
            if (handler == null)
            {
                return null;
            }
            return new SqlCheckIndexHandlerDelegate(checkIndex);
        }
    }
}
