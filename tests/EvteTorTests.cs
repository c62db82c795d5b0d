using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using Xunit;

namespace Plugin.EvteTor.Tests
{
    public class EvteTorTests
    {
        [Fact]
        public void LoadGathersTheDatabaseInformationWithThe2005AndLaterHandler()
        {
            TestMachine machine = new TestMachine();
            machine.UseClient();
            machine.UseServer(TestMachine.Server("Microsoft SQL Server 2008 - 10.0.5500.0"));
            EvteTor evteTor = new EvteTor("mittalias");
            List<string> steps = new List<string>();
            // One event per loading step: client, database and advanced database information.
            evteTor.ProgressUpdate += delegate(object sender, ProgressUpdateEventArgs args) { steps.Add(args.Text); };

            evteTor.Load();

            Assert.Equal(3, steps.Count);
            SqlDatabase database = evteTor.Database;
            Assert.Equal("Microsoft SQL Server 2008 - 10.0.5500.0", database.Version);
            // The expected text is built by the same decimal-to-string conversion as the values,
            // so the current culture does not matter. The figures are sysfiles' MaxSize 2048, Used
            // 1024 and Percent_used 50.
            Assert.Equal(2048m + " Mb", database.DefinedSize);
            Assert.Equal(1024m + " Mb", database.UsedSize);
            Assert.Equal(50m + "%", database.Used);
            Assert.Equal(new[] { "full", "log" }, database.Backups.ConvertAll(b => b.Name));
            // The decimal backup_size 1024 comes back as a double.
            Assert.Equal(1024d, database.Backups[0].Size);
            Assert.True(database.Restores[0].Replace);
            Assert.Contains(new KeyValuePair<string, string>("trunc. log on chkpt.", "On"), database.DbParams);
            Assert.Contains(new KeyValuePair<string, string>("network packet size (B)", "4096"), database.ServerParams);
            // LICENS is below the fragmentation limit, PERSONAL above it, NYTABELL has no fragmented index.
            Assert.Equal(new[] { false, true, false }, database.IndexInformation.ConvertAll(i => i.NeedsRebuild));
            Assert.Equal("PK_PERSONAL", database.IndexInformation[1].IndexName);
            Assert.True(database.NeedsReIndex);
            // SqlInfos holds, in order, the sp_help, sp_helpsort, db_collation and
            // tempdb_collation results of the Server data set.
            Assert.Equal("LICENS", evteTor.SqlInfos[0].Rows[0]["Name"]);
            Assert.Equal("Finnish-Swedish", evteTor.SqlInfos[1].Rows[0][0]);
            Assert.Equal("Finnish_Swedish_CI_AS", evteTor.SqlInfos[2].Rows[0][0]);
            Assert.Equal("Finnish_Swedish_CI_AS", evteTor.SqlInfos[3].Rows[0][0]);
            Assert.Equal("mittalias", evteTor.Alias.SelectedConnection.Name);
        }

        [Fact]
        public void TheSql2000HandlerRebuildsOnFragmentationOrLowScanDensity()
        {
            TestMachine machine = new TestMachine();
            // This version text, double space included, must map to the 2000 handler.
            DataSet server = TestMachine.Server("Microsoft SQL Server  2000 - 8.00.2039");
            // PK_OK has 2% fragmentation and 98% scan density; PK_GLES has 3% and 80%. The three
            // tables in sp_tables give three entries.
            TestMachine.Table(server, "fraglist", "LogicalFrag,ScanDensity,IndexName", 2m, 98m, "PK_OK", 3m, 80m, "PK_GLES");
            machine.UseServer(server);
            EvteTor evteTor = new EvteTor("mittalias");

            evteTor.Database.LoadInformation();

            Assert.Equal(3, evteTor.Database.IndexInformation.Count);
            Assert.True(evteTor.Database.IndexInformation[0].NeedsRebuild);
            Assert.Equal("PK_GLES", evteTor.Database.IndexInformation[0].IndexName);
            Assert.Equal(3m, evteTor.Database.IndexInformation[0].FragmentationLevel);

            // With PK_GLES at 95% scan density and 3% fragmentation, nothing needs rebuilding, so
            // 80% is low enough to rebuild and 95% is not.
            server.Tables["fraglist"].Rows[1]["ScanDensity"] = 95m;
            // The changed data set has to be written again, and a new EvteTor made, for the change
            // to be read.
            machine.UseServer(server);
            evteTor = new EvteTor("mittalias");
            evteTor.Database.LoadInformation();
            Assert.False(evteTor.Database.NeedsReIndex);
        }

        [Fact]
        public void AnUnknownVersionGivesNoIndexInformation()
        {
            TestMachine machine = new TestMachine();
            machine.UseServer(TestMachine.Server("Microsoft SQL Server 6.5"));
            EvteTor evteTor = new EvteTor("mittalias");

            evteTor.Database.LoadInformation();

            // An unknown version gives null index information, not an empty list, while backups
            // still load.
            Assert.Null(evteTor.Database.IndexInformation);
            Assert.False(evteTor.Database.NeedsReIndex);
            Assert.Equal(2, evteTor.Database.Backups.Count);
        }

        [Fact]
        public void CustomerReadsTheCompanyAndLicenceFromTheProductDatabase()
        {
            TestMachine machine = new TestMachine();
            DataSet server = TestMachine.Server("Microsoft SQL Server 2008 - 10.0.5500.0");
            TestMachine.Table(server, "KUNDINFORMATION", "FORETAGSNAMN,ADRESS,BESOKSADRESS,POSTNR,ORT,TELEFON,TELEFAX,EMAILNUMMER,MODEMNUMMER",
                "Exempel AB", "Box 1", "Storgatan 1", "111 22", "Stockholm", "08-1", "08-2", "info@exempel.se", "08-3");
            // LICENS allows 5 persons and PERSONAL has 3 rows, so LeftToUse is 5 − 3 = 2;
            // FLERFORETAG true reads "J".
            TestMachine.Table(server, "LICENS", "AVTALSNR,FLERFORETAG,ANTALPERSONER", "A-42", true, 5);
            TestMachine.Table(server, "PERSONAL", "PERSONNR", "1", "2", "3");
            TestMachine.Table(server, "DBVERSION", "VERSION", "7.2.3.0", "7.10.0.0", "7.9.1.0");
            machine.UseServer(server);

            Customer customer = new Customer(new EvteTor("mittalias"));

            Assert.Equal("Exempel AB", customer.Information);
            Assert.Equal("Storgatan 1", customer.VisitingAdress);
            // Postal code and town are joined by two spaces.
            Assert.Equal("111 22  Stockholm", customer.PostAdress);
            Assert.Equal("info@exempel.se", customer.Email);
            Assert.Equal("A-42", customer.LicenseNumber);
            Assert.Equal("J", customer.Multiuser);
            Assert.Equal("5", customer.NumberInLicens);
            Assert.Equal("3", customer.NumberInDb);
            Assert.Equal("2", customer.LeftToUse);
            Assert.Equal("7.10.0.0", customer.DbVersion);
        }

        [Fact]
        public void AnAliasNotInTheBdeFileHasNoSelectionAndLoadsNoDatabaseInformation()
        {
            TestMachine machine = new TestMachine();
            machine.UseEmptyClient();
            machine.UseServer(TestMachine.Server("Microsoft SQL Server 2008 - 10.0.5500.0"));
            // This alias is not in the BDE file that UseServer writes.
            EvteTor evteTor = new EvteTor("annatalias");

            evteTor.Load();

            Assert.False(evteTor.Alias.HasSelection);
            Assert.Null(evteTor.Database.Version);
            // Without a selected alias, Backups is empty rather than null and SqlInfos stays
            // unfilled.
            Assert.Empty(evteTor.Database.Backups);
            Assert.Null(evteTor.SqlInfos[0]);
        }

        [Fact]
        public void BdeConfigReaderFindsItsFileThroughTheRegistry()
        {
            TestMachine machine = new TestMachine();
            string path = machine.UseAlias("mittalias", "SERVER NAME", "SQL01", "DATABASE NAME", "cydemex");
            TestMachine.SetRegistry(@"SOFTWARE\Borland\Database Engine", "CONFIGFILE01", path);

            Assert.Equal(path, BDEConfigReader.GetBDEConfigFilePath());
            // Clearing the kept file makes the next reads find it again through the CONFIGFILE01
            // registry value.
            BDEConfigReader.BDEFile = null;
            Assert.Equal("cydemex", BDEConfigReader.ReadDatabaseName("mittalias"));
            Assert.Equal("SQL01", BDEConfigReader.ReadServerName("mittalias"));
        }
    }
}
