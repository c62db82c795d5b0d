using System;
using System.ComponentModel;

namespace Plugin.EvteTor
{
    /// <summary>
	/// Backup från MS Sql servern.
	/// </summary>
	public class SqlBackupItem : IComparable<SqlBackupItem>
	{

		#region Public Properties

		/// <summary>
		/// Namn på backupen.
		/// </summary>
		[DisplayName("Namn")]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		private string _Name;

		/// <summary>
		/// Starttiden för backupen.
		/// </summary>
		[DisplayName("Starttid")]
		public DateTime BackupStarttime
		{
			get { return _BackupStarttime; }
			set { _BackupStarttime = value; }
		}
		/// <summary>
		/// Defaults to DateTime.MinValue until set, so an item that was never filled in sorts
		/// before every real backup.
		/// </summary>
		private DateTime _BackupStarttime;

		/// <summary>
		/// Sluttiden för backupen.
		/// </summary>
		[DisplayName("Sluttid")]
		public DateTime BackupEndtime
		{
			get { return _BackupEndtime; }
			set { _BackupEndtime = value; }
		}
		private DateTime _BackupEndtime;

		/// <summary>
		/// Vilken typ av backup
		/// </summary>
		[DisplayName("Typ")]
		public string Type
		{
			get { return _Type; }
			set { _Type = value; }
		}
		private string _Type;

		/// <summary>
		/// Storlek på denna backup.
		/// </summary>
		[DisplayName("Storlek")]
		public double Size
		{
			get { return _Size; }
			set { _Size = value; }
		}
		private double _Size = 0;

		/// <summary>
		/// Backupen var från denna databas.
		/// </summary>
		[DisplayName("Databasnamn")]
		public string DatabaseName
		{
			get { return _DatabaseName; }
			set { _DatabaseName = value; }
		}
		private string _DatabaseName;

		/// <summary>
		/// Server som backupen kommer ifrån.
		/// </summary>
		[DisplayName("Servernamn")]
		public string ServerName
		{
			get { return _ServerName; }
			set { _ServerName = value; }
		}
		private string _ServerName;

		/// <summary>
		/// Servern som backupen kommer ifrån.
		/// </summary>
		[DisplayName("Datornamn")]
		public string MachineName
		{
			get { return _MachineName; }
			set { _MachineName = value; }
		}
		private string _MachineName;

        #endregion

        #region Comparable Implementation
        /// <summary>
        /// Compare function for items, used to sort backups.
        /// </summary>
        /// <param name="other">Other item to compare to.</param>
        /// <returns>Compare result.</returns>
        public int CompareTo(SqlBackupItem other)
        {
            // Compares start times only, in ascending order. Two backups started at the same
            // moment compare equal whatever their name or size. A null other throws
            // NullReferenceException.
            return BackupStarttime.CompareTo(other.BackupStarttime);
        }
        #endregion
    }
}
