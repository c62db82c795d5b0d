namespace Plugin.EvteTor
{
    /// <summary>
    /// Enkel grupp för vilken typ av atgärd detta är.
    /// </summary>
    public enum ActionLevel
    {
        /// <summary>
        /// There are two possible "Information" levels
        /// 1) just Presenting information without need for any action: icon=info  
        /// 2) Information which need a "todo" action and are accompanied by a <see cref="EnumAtgarder">EvteToratgard</see> icon for that.
        ///    for that ex. "Crystal Reports file.." is accompanied by the "Crystal Missing"-icon instead.
        /// </summary>
        Info,

        /// <summary>
        /// There are two possible "Warning" levels
        /// 1) Just a warning which can not be solved acoordning to "Cydemex standard", RAID discs ex.
        ///    And icon will be shown to indicate what icon to watch for in the uppper middle section of the report
        /// </summary>
        Warn,

        /// <summary>
        /// No member has an explicit value, so each integer is its position: Error is 2. Inserting
        /// a member above it shifts the values of both Error and Debug.
        /// </summary>
        Error,

        /// <summary>
        /// The report was executed in Debug mode.
        /// </summary>
        Debug,

    }
}
