using System;
using System.Management;
using log4net;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Driveclass som innehåller information om enhten
    /// </summary>
    [System.ComponentModel.DisplayName("Enhet")]
    public class Drive : IComparable<Drive>
    {

        #region Fields (8) 
        /// <summary>
        /// Every value, sizes included, is held as display text. Nothing here parses or calculates
        /// with them.
        /// </summary>
        private string driveName;
        private string type;
        private string name;
        private string serial;
        private string fileSystem;
        /// <summary>
        /// Text, so sorting by this property would compare characters, not numbers.
        /// </summary>
        private string totalsize;
        private string used;
        private string free;

        #endregion Fields 


        #region Properties (8) 
        /// <summary>
        /// Hämta enhetens namn
        /// </summary>
        [System.ComponentModel.Category("Enheter")]
        [System.ComponentModel.DisplayName("Enhet")]
        public string DriveName
        {
            get { return this.driveName; }
            set { this.driveName = value; }
        }


        /// <summary>
        /// Hämtar drivens resp. namn.
        /// </summary>
        [System.ComponentModel.DisplayName("Typ")]
        [System.ComponentModel.Category("Enheter")]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        [System.ComponentModel.Category("Enheter")]
        [System.ComponentModel.DisplayName("Namn")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [System.ComponentModel.Category("Enheter")]
        [System.ComponentModel.DisplayName("Serienummer")]
        public string Serial
        {
            get { return serial; }
            set { serial = value; }
        }

        /// <summary>
        /// Filesystemet som finns på enheten.
        /// </summary>
        [System.ComponentModel.DisplayName("Filesystem")]
        [System.ComponentModel.Category("Enheter")]
        public string Filesystem
        {
            get { return fileSystem; }
            set { fileSystem = value; }
        }

        [System.ComponentModel.Category("Enheter")]
        [System.ComponentModel.DisplayName("Total storlek")]
        public string TotalSize
        {
            get { return totalsize; }
            set { totalsize = value; }
        }

        /// <summary>
        /// Hämtar hur mycket av enheten som upptas av data.
        /// </summary>
        [System.ComponentModel.DisplayName("Använt utrymme")]
        [System.ComponentModel.Category("Enheter")]
        public string Used
        {
            get { return used; }
            set { used = value; }
        }

        [System.ComponentModel.Category("Enheter")]
        [System.ComponentModel.DisplayName("Ledigt utrymme")]
        public string Free 
        {
            get { return this.free; }
            set { free = value; }
        }
        #endregion Properties 
        /// <summary>
        /// Orders drives by DriveName only, using culture-sensitive string comparison. Two entries
        /// with the same drive name compare equal. A null DriveName on this instance, or a null
        /// other, throws NullReferenceException.
        /// </summary>
        public int CompareTo(Drive other)
        {
            return DriveName.CompareTo(other.DriveName);
        }
    }
}
