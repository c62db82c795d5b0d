using System;
using System.IO;
using log4net.Appender;
using log4net.Config;
using PluginInterface.Batch;
using Xunit;

namespace Plugin.EvteTor.Tests
{
    public class BatchTaskTests
    {
        [Fact]
        public void TheHostRunsTheTaskWhichLoadsAndStopsAtTheLicenceCheck()
        {
            TestMachine machine = new TestMachine();
            machine.UseClient();
            machine.UseServer(TestMachine.Server("Microsoft SQL Server 2008 - 10.0.5500.0"));
            MemoryAppender log = new MemoryAppender();
            // Events are filtered by the task's logger name below, so other loggers writing to
            // this appender don't change the expected list.
            BasicConfigurator.Configure(log);
            BatchParameters parameters = new BatchParameters();
            parameters.AliasNamn = "mittalias";
            parameters.Filename = Path.Combine(machine.Folder, "EvteTor.html");
            IBatchTask task = new EvteTorBatchTask();

            // Loading runs to the end. The task then fails on the missing Aspose.Words licence,
            // before the report file is written.
            Exception error = Assert.ThrowsAny<Exception>(() => task.Execute(parameters));

            Assert.Equal("Kunde inte hitta licens information för Aspose.Words", error.Message);
            Assert.Equal(new[] { "Läser in klientinformation...", "Läser in databasinformation...", "Läser in avancerad databasinformation..." },
                Array.ConvertAll(Array.FindAll(log.GetEvents(), e => e.LoggerName == typeof(EvteTorBatchTask).FullName), e => e.RenderedMessage));
            Assert.False(File.Exists(parameters.Filename));
        }
    }
}
