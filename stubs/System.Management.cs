// Stand-in for WMI (System.Management): Mono's System.Management throws NotImplementedException and
// WMI is a Windows service. "SELECT * FROM <class>" is answered with the rows of table <class> of the
// DataSet XML file that the environment variable WMI_FILE names; a class with no table has no instances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace System.Management
{
    public class ManagementObject
    {
        private DataRow row;

        public ManagementObject(DataRow row)
        {
            this.row = row;
        }

        public object this[string propertyName]
        {
            get { return this.row[propertyName] == DBNull.Value ? null : this.row[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> objects;

        public ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return this.objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            string wmiClass = this.queryString.Substring(this.queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) + 6).Trim();
            DataSet machine = new DataSet();
            machine.ReadXml(Environment.GetEnvironmentVariable("WMI_FILE"));
            List<ManagementObject> objects = new List<ManagementObject>();
            if (machine.Tables.Contains(wmiClass))
            {
                foreach (DataRow row in machine.Tables[wmiClass].Rows)
                {
                    objects.Add(new ManagementObject(row));
                }
            }
            return new ManagementObjectCollection(objects);
        }
    }
}
