using System;
using System.Management;

namespace Plugin.EvteTor
{
	[System.ComponentModel.DisplayName("NET Ramverk")]
	public class NETFramework : IComparable<NETFramework>
	{
		#region Fields (2) 

		private string name;
		/// <summary>
		/// Not used in CompareTo, so two entries with the same name but different versions compare
		/// equal.
		/// </summary>
		private String version;

		#endregion Fields 

		#region Properties (2) 

		/// <summary>namn på Ramverket</summary>
		[System.ComponentModel.DisplayName("Namn")]
		[System.ComponentModel.Category("NET")]
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary> Version på ramverket</summary>
		[System.ComponentModel.Category("NET")]
		[System.ComponentModel.DisplayName("Version")]
		public string Version
		{
			get { return version; }
			set { version = value; }
		}
		#endregion Properties 


        #region Methods (1) 

        /// <param name="other"></param>
        /// <returns></returns>
		public int CompareTo(NETFramework other)
		{
			// A null Name on this instance throws NullReferenceException.
			return Name.CompareTo(other.Name);
		}

        #endregion Methods 
    }
}
