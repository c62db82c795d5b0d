namespace Plugin.EvteTor
{
    /// <summary>
    /// Plain data holder. The report generator groups only by Category and never reads Level.
    /// </summary>
    public class ReportAction
    {
        #region Fields (3) 

        ActionLevel level;
        ActionCategory category;
        string message;
        string solutionMessage;

        #endregion Fields 

        #region Properties (4) 

        /// <summary>
        /// Set to Warn or Error by the Add methods of RTFReportGenerator.
        /// </summary>
        public ActionLevel Level 
        {
            get { return this.level; }
            set { this.level = value; }
        }

        public ActionCategory Category
        {
            get { return this.category; }
            set { this.category = value; }
        }


        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }



        /// <summary>
        /// Rendered as HTML after the bold "Åtgärd: " label in the report.
        /// </summary>
        public string SolutionMessage
        {
            get { return solutionMessage; }
            set { this.solutionMessage = value; }
        }

        #endregion Properties 
    }
}
