using System;
using System.Data;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Plugin.EvteTor;
using Xunit;

// The tests share the registry, the BDE file that BDEConfigReader keeps and the environment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.EvteTor.Tests
{
    /// <summary>
    /// A test's machine: its files in a folder of its own, and the registry (Mono's, in a temp folder).
    /// </summary>
    public class TestMachine
    {
        /// <summary>
        /// Each test machine gets a fresh folder, so files written by another test are never seen.
        /// </summary>
        public readonly string Folder = NewFolder();

        static TestMachine()
        {
            // Set once per run, before this class touches the registry, so all tests share one
            // registry folder. UseEmptyClient therefore has to delete keys that other tests set.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
        }

        private static string NewFolder()
        {
            // GetRandomFileName only makes a name; the folder is created on the next line.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A table whose column types are those of the first row's values.</summary>
        public static DataTable Table(DataSet dataSet, string name, string columns, params object[] values)
        {
            DataTable table = dataSet.Tables.Add(name);
            string[] names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
            {
                // The first row must hold a non-null value for every column. values must be a
                // whole number of rows, or Array.Copy throws: 3 columns and 6 values make 2 rows.
                table.Columns.Add(names[i], values[i].GetType());
            }
            for (int row = 0; row < values.Length; row += names.Length)
            {
                object[] rowValues = new object[names.Length];
                Array.Copy(values, row, rowValues, 0, names.Length);
                table.Rows.Add(rowValues);
            }
            return table;
        }

        /// <summary>A SQL Server with the tables of every statement the plug-in sends, and nothing to act on.</summary>
        public static DataSet Server(string version)
        {
            DataSet server = new DataSet("Server");
            // Every value here needs no action: 50% used, both collations equal and "trunc. log on
            // chkpt." On.
            Table(server, "version", "version", version);
            Table(server, "backupset", "name,user_name,backup_start_date,backup_finish_date,type,backup_size,database_name,server_name,machine_name",
                "full", "sa", new DateTime(2026, 12, 1, 22, 0, 0), new DateTime(2026, 12, 1, 22, 5, 0), "D", 1024m, "cydemex", "SQL01", "SQL01",
                "log", "sa", new DateTime(2026, 12, 2, 12, 0, 0), new DateTime(2026, 12, 2, 12, 1, 0), "L", 64m, "cydemex", "SQL01", "SQL01");
            Table(server, "restorehistory", "restore_date,destination_database_name,user_name,restore_type,replace",
                new DateTime(2026, 11, 30, 8, 0, 0), "cydemex", "sa", "D", true);
            Table(server, "sp_dboption", "Parameter,Varde", "trunc. log on chkpt.", "On", "read only", "Off");
            Table(server, "sp_configure", "name,run_value", "user connections", 0, "network packet size (B)", 4096);
            Table(server, "sysfiles", "MaxSize,Used,Free,Percent_used,KanVaxa", 2048m, 1024m, 1024m, 50m, 1);
            Table(server, "sp_tables", "TABLE_NAME", "LICENS", "PERSONAL", "NYTABELL");
            Table(server, "db_id", "DATABASEID", 7);
            // PERSONAL at 35% is above the fragmentation limit and LICENS at 2% is below; NYTABELL
            // has no row.
            Table(server, "sys.dm_db_index_physical_stats", "name,indexname,frag", "LICENS", "PK_LICENS", 2m, "PERSONAL", "PK_PERSONAL", 35m);
            Table(server, "sp_help", "Name,Owner", "LICENS", "alwar");
            Table(server, "sp_helpsort", "Server default collation", "Finnish-Swedish");
            Table(server, "db_collation", "db_collation", "Finnish_Swedish_CI_AS");
            Table(server, "tempdb_collation", "tempdb_collation", "Finnish_Swedish_CI_AS");
            return server;
        }

        public string Write(string fileName, DataSet dataSet)
        {
            string path = Path.Combine(this.Folder, fileName);
            // The schema is written too, so decimals, dates and booleans keep their types when
            // read back.
            dataSet.WriteXml(path, XmlWriteMode.WriteSchema);
            return path;
        }

        /// <summary>Writes a BDE file with one alias and has BDEConfigReader read it.</summary>
        public string UseAlias(string alias, params string[] keysAndValues)
        {
            StringBuilder content = new StringBuilder(alias + "\0\u0003");
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                content.Append(keysAndValues[i] + "\0\u0004" + keysAndValues[i + 1] + "\0\u0003");
            }
            string path = Path.Combine(this.Folder, "idapi32.cfg");
            File.WriteAllText(path, content.ToString(), Encoding.GetEncoding(1252));
            // BDEFile is static and shared, one reason test parallelization is disabled.
            BDEConfigReader.BDEFile = BDEConfigReader.GetBDEConfigFile(path);
            return path;
        }

        /// <summary>The alias mittalias on the given server, with BDE settings that need no action.</summary>
        public void UseServer(DataSet server)
        {
            // SERVER NAME holds the path of the written data set. Packet size 4096 and timeout
            // 3600 give no warning, unlike 512 and 100.
            UseAlias("mittalias", "SERVER NAME", Write("server.xml", server), "DATABASE NAME", "cydemex", "TDS PACKET SIZE", "4096", "TIMEOUT", "3600");
        }

        /// <summary>A client with one of each WMI class, an ODBC driver, .NET Framework 1.1 and CydemexPS.exe.</summary>
        public void UseClient()
        {
            DataSet wmi = new DataSet("Wmi");
            // Size and FreeSpace are numeric so LoadDrives can subtract them; 1000 − 400 gives
            // Used 600.
            Table(wmi, "Win32_LogicalDisk", "DeviceID,Description,VolumeName,VolumeSerialNumber,FileSystem,Size,FreeSpace", "C:", "Lokal disk", "System", "4A3B", "NTFS", 1000UL, 400UL);
            Table(wmi, "Win32_VideoController", "Name,VideoProcessor,VideoModeDescription,AdapterRAM,Status", "VGA", "Intel", "1280 x 1024", 65536u, "OK");
            Table(wmi, "Win32_Printer", "Name,Default", "Skrivare 2", false, "Skrivare 1", true);
            Table(wmi, "Win32_Environment", "Name,VariableValue,UserName,Description,SystemVariable", "TEMP", "C:\\Temp", "<SYSTEM>", "<SYSTEM>\\TEMP", true);
            // WMI_FILE is a process-wide variable, so the last client set up is the one every
            // later WMI query reads.
            Environment.SetEnvironmentVariable("WMI_FILE", Write("wmi.xml", wmi));

            Directory.CreateDirectory(Path.Combine(this.Folder, "CydemexPS"));
            File.WriteAllText(Path.Combine(this.Folder, "CydemexPS", "CydemexPS.exe"), "exe");
            // Present only to be skipped for its extension.
            File.WriteAllText(Path.Combine(this.Folder, "CydemexPS", "Readme.txt"), "text");
            File.WriteAllText(Path.Combine(this.Folder, "sqlsrv32.dll"), "driver");
            SetRegistry(@"SOFTWARE\Cydemex", "RootDir", this.Folder);
            SetRegistry(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers", "SQL Server", "Installed");
            // Listed as installed but has no subkey, so it yields no driver file.
            SetRegistry(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers", "Saknad", "Installed");
            SetRegistry(@"SOFTWARE\ODBC\ODBCINST.INI\SQL Server", "Driver", Path.Combine(this.Folder, "sqlsrv32.dll"));
            // No Version value is written, so this framework's version reads as empty.
            SetRegistry(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v1.1.4322", "Install", 1);
            SetRegistry(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727", "Version", "2.0.50727.4927");
        }

        /// <summary>A client with no WMI instances, no ODBC driver, no .NET Framework and no program folder.</summary>
        public void UseEmptyClient()
        {
            Environment.SetEnvironmentVariable("WMI_FILE", Write("wmi.xml", new DataSet("Wmi")));
            // With throwOnMissingSubKey false, deleting a key that is absent is no error, which a
            // fresh registry needs.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Cydemex", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ODBC", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\NET Framework Setup", false);
        }

        public static void SetRegistry(string key, string name, object value)
        {
            // Creates the key and any missing parents, or opens it if it exists.
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                registryKey.SetValue(name, value);
            }
        }
    }
}
