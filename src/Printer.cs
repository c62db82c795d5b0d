using System;
using System.Management;

namespace Plugin.EvteTor
{
    [System.ComponentModel.DisplayName("Skrivare")]
    public class Printer : IComparable<Printer>
    {
        #region Fields (2) 

        private string name;
        /// <summary>
        /// Held as text, not as a bool, and shown as given.
        /// </summary>
        private String isdefault;

        #endregion Fields 

        #region Properties (2) 

        /// <summary>namn på skrivaren</summary>
        [System.ComponentModel.Category("Skrivare")]
        [System.ComponentModel.DisplayName("Namn")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>Jakan om skrivaren är standardskrivare</summary>
        [System.ComponentModel.Category("Skrivare")]
        [System.ComponentModel.DisplayName("Standardskrivare")]
        public string IsDefault
        {
            get { return isdefault; }
            set { isdefault = value; }
        }
        #endregion Properties 


        #region Methods (1) 

        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Printer other)
        {
            // Sorts by printer name only, culture-sensitive. A null Name on this instance throws
            // NullReferenceException.
            return Name.CompareTo(other.Name);
        }

        #endregion Methods 
    }
}
