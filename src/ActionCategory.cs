namespace Plugin.EvteTor
{
    /// <summary>
    /// Enkel grupp för vilken typ av atgärd detta är.
    /// </summary>
    public enum ActionCategory
    {
        /// <summary>
        /// Databasen OCH databasservern
        /// </summary>
        Databas,

        /// <summary>
        /// Operativsystemet.
        /// </summary>
        System,

        /// <summary>
        /// Cydemex SE
        /// </summary>
        Program,
    }
}
