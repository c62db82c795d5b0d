using System;
using System.ComponentModel;
using System.Management;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Information om Miljövariablerna
    /// </summary>
    public class EnvironmentVariable : IComparable<EnvironmentVariable>
    { 
        #region Fields (12) 

        private string name;
        private string value;
        private string username;
        private string description;
        /// <summary>
        /// Held as text, not as a bool, and shown as given.
        /// </summary>
        private string systemvariable;

        #endregion Fields 

        #region Properties (5) 

        /// <summary>
        /// Name alone is the sort key. The same variable defined for different users therefore
        /// compares equal.
        /// </summary>
        [System.ComponentModel.DisplayName("Namn")]
        [System.ComponentModel.Category("Miljövariabler")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [System.ComponentModel.DisplayName("Värde")]
        [System.ComponentModel.Category("Miljövariabler")]
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }


        ///<summary>
        ///Namn på användare
        /// </summary>
        [System.ComponentModel.Category("Miljövariabler")]
        [System.ComponentModel.DisplayName("Användarnamn")]
        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }


        [System.ComponentModel.Category("Miljövariabler")]
        [System.ComponentModel.DisplayName("Beskrivning")]
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        [System.ComponentModel.Category("Miljövariabler")]
        [System.ComponentModel.DisplayName("System variabel")]
        public string SystemVariable
        {
            get { return systemvariable; }
            set { this.systemvariable = value; }
        } 
        #endregion Properties 

        #region Methods (1) 

        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(EnvironmentVariable other)
        {
            // Culture-sensitive comparison on Name. A null Name on this instance throws
            // NullReferenceException, and so does a null other.
            return Name.CompareTo(other.Name);
        }

        #endregion Methods 
    }
}
