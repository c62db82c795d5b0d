namespace Plugin.EvteTor
{
    /// <summary>
    /// Felshanteringsklass som innehåller information om tabellen.
    /// </summary>
    public class SqlIndexInfo
    {
        #region Fields 

        /// <summary>
        /// Fields are filled by the index checks and start as null, false and 0.
        /// </summary>
        private string tableName;
        private string indexName;
        /// <summary>
        /// False also when the check for this table failed and the error was only logged.
        /// </summary>
        private bool needsRebuild;
        /// <summary>
        /// Percent value of the last index examined, or of the first index that exceeded the
        /// limits.
        /// </summary>
        private decimal fragmentationLevel;

        #endregion Fields 

        #region Properties 
        [System.ComponentModel.DisplayName("Tabellnamn")]
        public string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }


        [System.ComponentModel.DisplayName("Indexnamn")]
        public string IndexName
        {
            get { return indexName; }
            set { this.indexName = value; }
        }

        [System.ComponentModel.DisplayName("Behöver byggas om")]
        public bool NeedsRebuild
        {
            get { return needsRebuild; }
            set { this.needsRebuild = value; }
        }

        [System.ComponentModel.DisplayName("Fragmenteringsnivå")]
        public decimal FragmentationLevel
        {
            get { return fragmentationLevel; }
            set { this.fragmentationLevel = value; }
        }


        #endregion Properties 
    }
}
