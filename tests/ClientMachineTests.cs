using System.IO;
using Xunit;

namespace Plugin.EvteTor.Tests
{
    public class ClientMachineTests
    {
        [Fact]
        public void FillsTheListsFromWmiTheRegistryAndTheProgramFolder()
        {
            TestMachine machine = new TestMachine();
            machine.UseClient();
            machine.UseAlias("mittalias");

            ClientMachine client = new ClientMachine(new EvteTor("mittalias"));

            Drive drive = Assert.Single(client.Drives);
            // Used comes before Free in this array. It is Size 1000 minus FreeSpace 400.
            Assert.Equal(new[] { "C:", "Lokal disk", "System", "4A3B", "NTFS", "1000", "600", "400" },
                new[] { drive.DriveName, drive.Type, drive.Name, drive.Serial, drive.Filesystem, drive.TotalSize, drive.Used, drive.Free });
            VideoController video = Assert.Single(client.Video);
            Assert.Equal(new[] { "VGA", "Intel", "1280 x 1024", "65536", "OK" },
                new[] { video.VideoName, video.VideoCPU, video.VideoMode, video.VideoMemory, video.VideoStatus });
            // Printers come in WMI row order, with Default as "J" or "N".
            Assert.Equal(new[] { "Skrivare 2:N", "Skrivare 1:J" }, client.Printers.ConvertAll(p => p.Name + ":" + p.IsDefault));
            EnvironmentVariable variable = Assert.Single(client.EnvironmentVariables);
            Assert.Equal(new[] { "TEMP", "C:\\Temp", "<SYSTEM>", "<SYSTEM>\\TEMP", "J" },
                new[] { variable.Name, variable.Value, variable.Username, variable.Description, variable.SystemVariable });
            // Sorted so the result does not depend on the order the registry lists subkeys in.
            // v1.1.4322 has no Version value, so its version is empty.
            client.Frameworks.Sort();
            Assert.Equal(new[] { "v1.1.4322:", "v2.0.50727:2.0.50727.4927" }, client.Frameworks.ConvertAll(f => f.Name + ":" + f.Version));
            // The "Saknad" driver has no subkey of its own, so it gives no file.
            ExecutableFile driver = Assert.Single(client.DriversODBC);
            Assert.Equal("sqlsrv32.dll", driver.Filename);
            ExecutableFile program = Assert.Single(client.CydemexPSProgramFiles);
            // Readme.txt is skipped for its extension; the size is the three bytes of "exe".
            Assert.Equal(new[] { "CydemexPS.exe", Path.Combine(machine.Folder, "CydemexPS"), "3" }, new[] { program.Filename, program.Folder, program.Size });
            // No Systemhanteraren folder gives an empty list, not null.
            Assert.Empty(client.SystemManagerProgramFiles);
        }

        [Fact]
        public void AMachineWithNothingInstalledGivesEmptyLists()
        {
            TestMachine machine = new TestMachine();
            machine.UseEmptyClient();
            machine.UseAlias("mittalias");

            ClientMachine client = new ClientMachine(new EvteTor("mittalias"));

            Assert.Empty(client.Printers);
            Assert.Empty(client.Drives);
            Assert.Empty(client.DriversODBC);
            Assert.Empty(client.Frameworks);
            Assert.Empty(client.CydemexPSProgramFiles);
        }
    }
}
