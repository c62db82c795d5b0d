using System;
using System.Management;

namespace Plugin.EvteTor
{
    [System.ComponentModel.DisplayName("Körbar fil")]
    public class ExecutableFile : IComparable<ExecutableFile>
    {
        #region Fields (6) 

        private string filename;
        private string fileversion;
        private string productversion;
        /// <summary>
        /// Kept as display text, so it sorts by characters rather than by time.
        /// </summary>
        private string date;
        /// <summary>
        /// Not part of CompareTo. Files with the same name in different folders compare equal.
        /// </summary>
        private string folder;
        private string size;

        #endregion Fields 

        #region Properties (6) 

        /// <summary>Filenamn</summary>
        [System.ComponentModel.DisplayName("Filnamn")]
        [System.ComponentModel.Category("Körbar fil")]
        public string Filename
        {
            get { return this.filename; }
            set { this.filename = value; }
        }

        /// <summary>Filversion</summary>
        [System.ComponentModel.DisplayName("Filversion")]
        [System.ComponentModel.Category("Körbar fil")]
        public string FileVersion
        {
            get { return fileversion; }
            set { fileversion = value; }
        }

        /// <summary>Version filen är kompilerad mot</summary>
        [System.ComponentModel.DisplayName("Produktversion")]
        [System.ComponentModel.Category("Körbar fil")]
        public string ProductVersion
        {
            get { return productversion; }
            set { productversion = value; }
        }

        [System.ComponentModel.Category("Körbar fil")]
        [System.ComponentModel.DisplayName("Datum")]
        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        [System.ComponentModel.Category("Körbar fil")]
        [System.ComponentModel.DisplayName("Mapp")]
        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        [System.ComponentModel.Category("Körbar fil")]
        [System.ComponentModel.DisplayName("Storlek")]
        public string Size
        {
            get { return size; }
            set { size = value; }
        }
        #endregion Properties 

        #region Methods (1) 

        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(ExecutableFile other)
        {
            // Sorts by file name only, culture-sensitive. A null Filename on this instance throws
            // NullReferenceException.
            return Filename.CompareTo(other.Filename);
        }

        #endregion Methods 
    }
}
