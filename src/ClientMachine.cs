using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Information om klientdatorn: enheter, grafikkort, skrivare, miljövariabler, drivrutiner och programfiler.
    /// </summary>
    [DisplayName("Klient")]
    public class ClientMachine
    {
        #region Registernycklar och mappar

        /// <summary>
        /// RootDir under this key is the folder whose product subfolders ReadProgramFiles lists;
        /// the ODBC constants name the driver list and the parent of each driver's own subkey.
        /// </summary>
        private const string CydemexKey = @"SOFTWARE\Cydemex";
        private const string CydemexRootValue = "RootDir";
        private const string OdbcInstKey = @"SOFTWARE\ODBC\ODBCINST.INI";
        private const string OdbcDriversKey = @"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers";
        private const string FrameworkKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        #endregion

        #region Fields

        private Customer customer;
        private List<VideoController> video = new List<VideoController>();
        private List<EnvironmentVariable> environmentVariables = new List<EnvironmentVariable>();
        private List<Drive> drives = new List<Drive>();
        private List<Printer> printers = new List<Printer>();
        private List<NETFramework> frameworks = new List<NETFramework>();
        private List<ExecutableFile> driversODBC = new List<ExecutableFile>();
        private List<ExecutableFile> cydemexPSProgramFiles;
        private List<ExecutableFile> cydemexEntreProgramFiles;
        private List<ExecutableFile> cydemexPSServicesProgramFiles;
        private List<ExecutableFile> cydemexRekrytProgramFiles;
        private List<ExecutableFile> cydemexRekrytKonfigurationProgramFiles;
        private List<ExecutableFile> cydemexRekrytWebServicesProgramFiles;
        private List<ExecutableFile> cydemexRekrytWebServicesKonfigurationProgramFiles;
        private List<ExecutableFile> systemManagerProgramFiles;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Läser in klientdatorns information.
        /// </summary>
        public ClientMachine(EvteTor evteTor)
        {
            // Each Load method appends to a list created with the field, so those lists are never
            // null and stay empty when nothing is found.
            this.customer = new Customer(evteTor);
            LoadDrives();
            LoadVideo();
            LoadPrinters();
            LoadEnvironmentVariables();
            LoadFrameworks();
            LoadDriversODBC();

            string rootDir;
            using (RegistryKey cydemexKey = Registry.LocalMachine.OpenSubKey(CydemexKey))
            {
                // A missing key, or a RootDir value that is not a string, gives null here, and
                // every program-file list below is then empty rather than null.
                rootDir = cydemexKey == null ? null : cydemexKey.GetValue(CydemexRootValue) as string;
            }
            this.cydemexPSProgramFiles = ReadProgramFiles(rootDir, "CydemexPS");
            this.cydemexEntreProgramFiles = ReadProgramFiles(rootDir, "Entre");
            this.cydemexPSServicesProgramFiles = ReadProgramFiles(rootDir, "CydemexPS Services");
            this.cydemexRekrytProgramFiles = ReadProgramFiles(rootDir, "Rekryt");
            this.cydemexRekrytKonfigurationProgramFiles = ReadProgramFiles(rootDir, "Rekryt Konfiguration");
            this.cydemexRekrytWebServicesProgramFiles = ReadProgramFiles(rootDir, "Rekryt WebServices");
            this.cydemexRekrytWebServicesKonfigurationProgramFiles = ReadProgramFiles(rootDir, "Rekryt WebServices Konfiguration");
            this.systemManagerProgramFiles = ReadProgramFiles(rootDir, "Systemhanteraren");
        }

        #endregion Constructors

        #region Properties

        [Category("Klient"), DisplayName("Datornamn")]
        public string ComputerName
        {
            // Read from the process on every call, not stored when the object is built.
            get { return Environment.MachineName; }
        }

        public Customer Customer
        {
            get { return this.customer; }
        }

        public List<VideoController> Video
        {
            get { return this.video; }
        }

        public List<EnvironmentVariable> EnvironmentVariables
        {
            get { return this.environmentVariables; }
        }

        public List<Drive> Drives
        {
            get { return this.drives; }
        }

        public List<Printer> Printers
        {
            get { return this.printers; }
        }

        public List<NETFramework> Frameworks
        {
            get { return this.frameworks; }
        }

        public List<ExecutableFile> DriversODBC
        {
            get { return this.driversODBC; }
        }

        public List<ExecutableFile> CydemexPSProgramFiles
        {
            get { return this.cydemexPSProgramFiles; }
        }

        public List<ExecutableFile> CydemexEntreProgramFiles
        {
            get { return this.cydemexEntreProgramFiles; }
        }

        public List<ExecutableFile> CydemexPSServicesProgramFiles
        {
            get { return this.cydemexPSServicesProgramFiles; }
        }

        public List<ExecutableFile> CydemexRekrytProgramFiles
        {
            get { return this.cydemexRekrytProgramFiles; }
        }

        public List<ExecutableFile> CydemexRekrytKonfigurationProgramFiles
        {
            get { return this.cydemexRekrytKonfigurationProgramFiles; }
        }

        public List<ExecutableFile> CydemexRekrytWebServicesProgramFiles
        {
            get { return this.cydemexRekrytWebServicesProgramFiles; }
        }

        public List<ExecutableFile> CydemexRekrytWebServicesKonfigurationProgramFiles
        {
            get { return this.cydemexRekrytWebServicesKonfigurationProgramFiles; }
        }

        public List<ExecutableFile> SystemManagerProgramFiles
        {
            get { return this.systemManagerProgramFiles; }
        }

        #endregion Properties

        #region Methods

        private static ManagementObjectCollection QueryWmi(string wmiClass)
        {
            // Only called with fixed WMI class names, never with outside input.
            return new ManagementObjectSearcher("SELECT * FROM " + wmiClass).Get();
        }

        private void LoadDrives()
        {
            foreach (ManagementObject disk in QueryWmi("Win32_LogicalDisk"))
            {
                Drive drive = new Drive();
                // Convert.ToString of a missing (null) WMI property gives an empty string, not
                // null.
                drive.DriveName = Convert.ToString(disk["DeviceID"]);
                drive.Type = Convert.ToString(disk["Description"]);
                drive.Name = Convert.ToString(disk["VolumeName"]);
                drive.Serial = Convert.ToString(disk["VolumeSerialNumber"]);
                drive.Filesystem = Convert.ToString(disk["FileSystem"]);
                drive.TotalSize = Convert.ToString(disk["Size"]);
                drive.Free = Convert.ToString(disk["FreeSpace"]);
                // A null Size or FreeSpace converts to 0. For example, Size 1000 and FreeSpace 400
                // give Used "600".
                drive.Used = Convert.ToString(Convert.ToUInt64(disk["Size"]) - Convert.ToUInt64(disk["FreeSpace"]));
                this.drives.Add(drive);
            }
        }

        private void LoadVideo()
        {
            foreach (ManagementObject controller in QueryWmi("Win32_VideoController"))
            {
                VideoController videoController = new VideoController();
                videoController.VideoName = Convert.ToString(controller["Name"]);
                videoController.VideoCPU = Convert.ToString(controller["VideoProcessor"]);
                videoController.VideoMode = Convert.ToString(controller["VideoModeDescription"]);
                // The number is kept as text, unformatted.
                videoController.VideoMemory = Convert.ToString(controller["AdapterRAM"]);
                videoController.VideoStatus = Convert.ToString(controller["Status"]);
                this.video.Add(videoController);
            }
        }

        private void LoadPrinters()
        {
            foreach (ManagementObject wmiPrinter in QueryWmi("Win32_Printer"))
            {
                Printer printer = new Printer();
                printer.Name = Convert.ToString(wmiPrinter["Name"]);
                // Stored as "J" or "N"; a missing Default property converts to false and reads
                // "N".
                printer.IsDefault = Convert.ToBoolean(wmiPrinter["Default"]) ? "J" : "N";
                this.printers.Add(printer);
            }
        }

        private void LoadEnvironmentVariables()
        {
            foreach (ManagementObject environment in QueryWmi("Win32_Environment"))
            {
                EnvironmentVariable variable = new EnvironmentVariable();
                variable.Name = Convert.ToString(environment["Name"]);
                variable.Value = Convert.ToString(environment["VariableValue"]);
                variable.Username = Convert.ToString(environment["UserName"]);
                variable.Description = Convert.ToString(environment["Description"]);
                // A missing SystemVariable property reads "N", as for printers.
                variable.SystemVariable = Convert.ToBoolean(environment["SystemVariable"]) ? "J" : "N";
                this.environmentVariables.Add(variable);
            }
        }

        /// <summary>
        /// En post per installerad version under .NET Frameworks installationsnyckel.
        /// </summary>
        private void LoadFrameworks()
        {
            using (RegistryKey ndp = Registry.LocalMachine.OpenSubKey(FrameworkKey))
            {
                if (ndp == null)
                {
                    return;
                }
                foreach (string versionKey in ndp.GetSubKeyNames())
                {
                    // Only subkeys whose names start with a lowercase "v" count as versions; any
                    // other subkey is skipped.
                    if (versionKey.StartsWith("v"))
                    {
                        NETFramework framework = new NETFramework();
                        framework.Name = versionKey;
                        using (RegistryKey version = ndp.OpenSubKey(versionKey))
                        {
                            // A version key with no Version value gives an empty string, so the
                            // name is still listed.
                            framework.Version = Convert.ToString(version.GetValue("Version"));
                        }
                        this.frameworks.Add(framework);
                    }
                }
            }
        }

        /// <summary>
        /// Drivrutinsfilen för varje ODBC-drivrutin som registret listar och som finns på disken.
        /// </summary>
        private void LoadDriversODBC()
        {
            using (RegistryKey drivers = Registry.LocalMachine.OpenSubKey(OdbcDriversKey))
            {
                if (drivers == null)
                {
                    return;
                }
                // The value names under ODBC Drivers are the driver names; each driver's file path
                // is the Driver value in its own subkey under ODBCINST.INI.
                foreach (string driverName in drivers.GetValueNames())
                {
                    string driverFile;
                    using (RegistryKey driver = Registry.LocalMachine.OpenSubKey(OdbcInstKey + @"\" + driverName))
                    {
                        driverFile = driver == null ? null : Convert.ToString(driver.GetValue("Driver"));
                    }
                    // File.Exists gives false for a null path, so a driver with no subkey, no
                    // Driver value or no file on disk is left out.
                    if (File.Exists(driverFile))
                    {
                        this.driversODBC.Add(ReadExecutableFile(driverFile));
                    }
                }
            }
        }

        /// <summary>
        /// Programmets .exe- och .dll-filer i dess mapp under Cydemex rotkatalog.
        /// </summary>
        private static List<ExecutableFile> ReadProgramFiles(string rootDir, string product)
        {
            List<ExecutableFile> files = new List<ExecutableFile>();
            // A missing root or product folder gives an empty list, never null.
            if (rootDir == null || !Directory.Exists(Path.Combine(rootDir, product)))
            {
                return files;
            }
            // Only files directly in the product folder are read; subfolders are not searched.
            foreach (string file in Directory.GetFiles(Path.Combine(rootDir, product)))
            {
                // Lowercased first, so ".EXE" and ".Dll" match too.
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension == ".exe" || extension == ".dll")
                {
                    files.Add(ReadExecutableFile(file));
                }
            }
            return files;
        }

        private static ExecutableFile ReadExecutableFile(string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            // A file with no version resource gives null FileVersion and ProductVersion.
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
            ExecutableFile executableFile = new ExecutableFile();
            executableFile.Filename = fileInfo.Name;
            executableFile.FileVersion = versionInfo.FileVersion;
            executableFile.ProductVersion = versionInfo.ProductVersion;
            // Local time, formatted with the current culture.
            executableFile.Date = fileInfo.LastWriteTime.ToString();
            executableFile.Folder = fileInfo.DirectoryName;
            // Length in bytes, so a three-byte file gives "3".
            executableFile.Size = Convert.ToString(fileInfo.Length);
            return executableFile;
        }

        #endregion Methods
    }
}
