using System;
using System.Collections.Generic;
using System.Data;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Information om användarlicensen gällande anyändare och dylikt.
    /// </summary>
    [System.ComponentModel.DisplayName("Kund")]
    public class Customer : IComparable<Customer>
    {
        #region Fields (4) 

        /// <summary>
        /// Set only by the Information getter. Adress, VisitingAdress, PostAdress, Phone, Fax,
        /// Email and Modem read this row, so they return an empty string until Information has been
        /// read. They also return empty after a read that found no rows.
        /// </summary>
        private DataRow thisCompany;
        /// <summary>
        /// Stays null when the parameterless constructor is used. Then Information, the licence
        /// properties and DbVersion throw NullReferenceException, while the address properties
        /// still return empty strings.
        /// </summary>
        private EvteTor evteTor = null;
        /// <summary>
        /// Filled by the NumberInLicens getter and read by LeftToUse. It is 0 until that getter has
        /// run.
        /// </summary>
        private int numberInLicens;
        /// <summary>
        /// Filled by the NumberInDb getter and read by LeftToUse. It is 0 until that getter has
        /// run.
        /// </summary>
        private int numberInDb;

        #endregion Fields 

        #region Constructors (2) 
        public Customer()
        {
        }

        /// <param name="evteTor"></param>
        public Customer(EvteTor evteTor)
        {
            this.evteTor = evteTor;
        }

        #endregion Constructors 

        #region Public Properties (12) 

        /// <summary>
        /// Företagsnamn i kundinformation.
        /// </summary>
        [System.ComponentModel.DisplayName("Information")]
        [System.ComponentModel.Category("Kundinformation")]
        public String Information
        {
            get
            {
                DataTable foretag = new DataTable();
                // The company data is fetched again on every read, and thisCompany is replaced
                // each time.
                evteTor.Kundinformation(ref foretag);
                if (foretag != null && foretag.Rows != null && foretag.Rows.Count > 0)
                {
                    // Only the first row is used, even if the lookup returns several.
                    thisCompany = foretag.Rows[0];
                    return Convert.ToString(thisCompany["FORETAGSNAMN"]);
                }
                else
                {
                    thisCompany = null;
                    return "";
                }
            }
        }

        /// <summary>
        /// Företagets adress.
        /// </summary>
        [System.ComponentModel.Category("Kundinformation")]
        [System.ComponentModel.DisplayName("Adress")]
        public String Adress
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["ADRESS"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.DisplayName("Besöksadress")]
        [System.ComponentModel.Category("Kundinformation")]
        public String VisitingAdress
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["BESOKSADRESS"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.DisplayName("Postadress")]
        [System.ComponentModel.Category("Kundinformation")]
        public String PostAdress
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["POSTNR"]) + "  " + Convert.ToString(thisCompany["ORT"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.DisplayName("Telefon")]
        [System.ComponentModel.Category("Kundinformation")]
        public String Phone
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["TELEFON"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.Category("Kundinformation")]
        [System.ComponentModel.DisplayName("Fax")]
        public String Fax
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["TELEFAX"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.DisplayName("E-post")]
        [System.ComponentModel.Category("Kundinformation")]
        public String Email
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["EMAILNUMMER"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.Category("Kundinformation")]
        [System.ComponentModel.DisplayName("Modem")]
        public String Modem
        {
            get
            {
                if (thisCompany != null)
                    return Convert.ToString(thisCompany["MODEMNUMMER"]);
                return string.Empty;
            }
        }

        [System.ComponentModel.DisplayName("Avtalsnummer")]
        [System.ComponentModel.Category("Licens")]
        public String LicenseNumber
        {
            get { return evteTor.LicensNr; }
        }

        [System.ComponentModel.DisplayName("Fleranvändare")]
        [System.ComponentModel.Category("Licens")]
        public String Multiuser
        {
            // Shown as "J" or "N" rather than as a bool.
            get { if (!evteTor.FlerForetag) return "N"; return "J"; }
        }

        /// <summary>
        /// Antalet i users
        /// </summary>
        [System.ComponentModel.Category("Licens")]
        [System.ComponentModel.DisplayName("Antal i licens")]
        public String NumberInLicens
        {
            get 
            {
                numberInLicens = evteTor.AntalPersoner;
                return Convert.ToString(numberInLicens);
            }
        }

        [System.ComponentModel.DisplayName("Antal i databas")]
        [System.ComponentModel.Category("Licens")]
        public string NumberInDb
        {
            get 
            {
                numberInDb = evteTor.AntalPersonerIDb;
                return Convert.ToString(numberInDb); 
            }
        }

        [System.ComponentModel.Category("Licens")]
        [System.ComponentModel.DisplayName("Kvar att utnyttja")]
        public string LeftToUse
        {
            get
            {
                // Uses the values cached by the last reads of NumberInLicens and NumberInDb, so
                // those must be read first. With 25 in the licence and 18 in the database this
                // gives "7". With 10 and 12 it gives "-2".
                return Convert.ToString(this.numberInLicens - this.numberInDb);
            }
        }

        [System.ComponentModel.DisplayName("Databasversion")]
        [System.ComponentModel.Category("Licens")]
        public String DbVersion
        {
            get 
            {
                List<Version> dbVersions = evteTor.ReadCydemexDBVersion();
                if (dbVersions != null && dbVersions.Count > 0)
                {
                    // Only the first version in the list is shown.
                    return dbVersions[0].ToString();
                }
                return string.Empty;
            }
        }
        #endregion Public Properties 

        #region Methods (1) 

        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Customer other)
        {
            // Culture-sensitive string comparison of the licence numbers. A null other throws
            // NullReferenceException.
            return LicenseNumber.CompareTo(other.LicenseNumber);
        }

        #endregion Methods 
    }
}
