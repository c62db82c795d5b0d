/*
 * Runs the EvteTor collection as a batch job: loads all information for the named alias, logging
 * each progress text at Info level, then writes the HTML report to the given file.
 */
using System.Reflection;
using log4net;
using PluginInterface.Batch;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Batchjobbet som Cydemex PS-servern kör: samlar systeminformationen för aliaset och skriver rapporten.
    /// </summary>
    public class EvteTorBatchTask : IBatchTask
    {
        internal static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Execute(TaskParametersBase parameters)
        {
            // Any other TaskParametersBase subtype makes this cast throw InvalidCastException.
            BatchParameters batchParameters = (BatchParameters)parameters;
            EvteTor evteTor = new EvteTor(batchParameters.AliasNamn);
            evteTor.ProgressUpdate += delegate(object sender, ProgressUpdateEventArgs args) { log.Info(args.Text); };
            evteTor.Load();
            new HTMLReportGenerator(evteTor).GenerateReport(batchParameters.Filename);
        }
    }
}
