using System;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Enum för dom atgärder som finns i informationen.
    /// </summary>
    public enum EnumAtgarder
    {
        /// <summary>
        /// CydemexPS.exe" filen fanns inte på avsedd plats. Den ska ligga i Rotkatalogen i Cydemex SE.
        /// </summary>
        CydemexPSFilSaknas,

        /// <summary>
        /// Backup jobbet är sparr.
        /// </summary>
        BackupSparr,

        /// <summary>
        /// Databas filen kunde inte finnas.
        /// </summary>
        HittarInteDBFil,

        /// <summary>
        /// ODBC Filen kunde inte hittas.
        /// </summary>
        ODBCFilSaknas,
        /// <summary>
        /// Okänt nätverksbiblioteck.
        /// </summary>
        OkantNetLib,

        /// <summary>
        /// Members have no explicit values. ProcentSparr is 5 because it is the sixth member, and
        /// inserting a member above any entry shifts that entry's integer.
        /// </summary>
        ProcentSparr,

        /// <summary>
        /// Statistik jobbet är sparrad.
        /// </summary>
        StatistikSparr,

        AutoGrowVarning,

        /// <summary>
        /// Sparrnivå bör höjas för backup jobbet.
        /// </summary>
        BackupVarning,

        /// <summary>
        /// "Crystal Enterprise Designer eller Developer" filen kunde inte hittas.
        /// </summary>
        CrystalFilSaknas,


        /// <summary>
        /// Flera databaskopplingsprogram är installerat i servern
        /// </summary>
        FleraDBLib, 

        /// <summary>
        /// För närvarande är Minst ett nätverksbibliotek inte stöttat.
        /// </summary>
        FleraNetLib,

        IngenPrinter,


        /// <summary>
        /// Namngiva PIPE-filen kunde inte hittas.
        /// </summary>
        NamedPipes, 

        ProcentVarning,

        /// <summary>
        /// Sparrnivå bör höjas för statistik jobbet.
        /// </summary>
        StatistikVarning,

        TDSPacketSizeVarning,

        TimeoutVarning,

        TruncateLogOnChkpt,


        /// <summary>
        /// MS framework för ODBC och MDAC är inte rätt 
        /// </summary>
        Framework114322Saknas,

        FelaktigDatabasCollation, 

        /// <summary>
        /// This is the last member. Appending new members after it keeps the integer of every
        /// existing member unchanged.
        /// </summary>
        FelaktigServerCollation, 
    
    }
}
