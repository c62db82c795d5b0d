using System;

namespace Plugin.EvteTor
{
    public class SqlRestoreItem : IComparable<SqlRestoreItem>
    {
        #region Fields

        private string destinationDatabaseName;
        /// <summary>
        /// The only sort key. The comparison uses ticks and ignores DateTimeKind.
        /// </summary>
        private DateTime restoreDate;
        private string username;
        private string type;
        /// <summary>
        /// Shown as "Ersätt". Not used in sorting.
        /// </summary>
        private bool replace;

        #endregion Fields

        #region Properties

        [System.ComponentModel.DisplayName("Destinationsnamn")]
        public string DestinationDatabaseName
        {
            get { return this.destinationDatabaseName; }
            set { this.destinationDatabaseName = value; }
        }

        [System.ComponentModel.DisplayName("Återställningstidpunkt")]
        public DateTime RestoreDate
        {
            get { return restoreDate; }
            set { restoreDate = value; }
        }


        [System.ComponentModel.DisplayName("Användarnamn")]
        public string Username
        {
            get { return username; }
            set { username = value; }
        }


        [System.ComponentModel.DisplayName("Typ")]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }


        [System.ComponentModel.DisplayName("Ersätt")]
        public bool Replace
        {
            get { return replace; }
            set { replace = value; }
        }

        #endregion Properties

        #region Methods

        public int CompareTo(SqlRestoreItem other)
        {
            // Orders items from oldest to newest restore time. Equal times compare as 0, and a
            // null other throws NullReferenceException.
            return RestoreDate.CompareTo(other.RestoreDate);
        }

        #endregion Methods
    }
}
