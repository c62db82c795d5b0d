using System.ComponentModel;
using Cydemex.CydemexPS.Server.DbCore;

namespace Plugin.EvteTor
{
    /// <summary>
    /// BDE-aliaset och den anslutning som det anger.
    /// </summary>
    public class Alias
    {
        #region Fields

        private string name;
        private string serverName;
        private string databaseName;

        #endregion Fields

        /// <param name="name">Aliasets namn i BDE-konfigurationen.</param>
        public Alias(string name)
        {
            this.name = name;
            this.serverName = BDEConfigReader.ReadServerName(name);
            this.databaseName = BDEConfigReader.ReadDatabaseName(name);
        }

        #region Properties

        [Category("Anslutning"), DisplayName("Alias")]
        public string Name
        {
            get { return this.name; }
        }

        [Category("Anslutning"), DisplayName("Server")]
        public string ServerName
        {
            get { return this.serverName; }
        }

        [Category("Anslutning"), DisplayName("Databas")]
        public string DatabaseName
        {
            get { return this.databaseName; }
        }

        /// <summary>
        /// Aliaset hittades i BDE-konfigurationen med en server.
        /// </summary>
        public bool HasSelection
        {
            get { return !string.IsNullOrEmpty(this.serverName); }
        }

        /// <summary>
        /// Den valda anslutningen, som visas i rapporten.
        /// </summary>
        public Alias SelectedConnection
        {
            get { return this; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Öppnar en anslutning till aliasets server och databas.
        /// </summary>
        public DbCoreConnection GetDbCoreConnection()
        {
            return new DbCoreConnection(this.serverName, this.databaseName);
        }

        /// <param name="timeout">Sekunder innan en sats avbryts; 0 betyder ingen gräns.</param>
        public DbCoreConnection GetDbCoreConnection(int timeout)
        {
            DbCoreConnection dbCon = GetDbCoreConnection();
            dbCon.CommandTimeout = timeout;
            return dbCon;
        }

        #endregion Methods
    }
}
