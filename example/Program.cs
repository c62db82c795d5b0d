/*
 * Runs the batch task outside the server: deserializes BatchParameters from the XML file named by
 * the first argument, executes EvteTorBatchTask with them and prints the report path. Any
 * exception, a missing argument included, becomes a message on standard error and exit code 1.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using log4net.Config;
using Plugin.EvteTor;
using PluginInterface.Batch;

namespace Example
{
    /// <summary>
    /// Värdens del: läser batchjobbets parametrar ur en XML-fil och kör jobbet som Cydemex PS-servern gör.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Sends log4net output to the console, so the task's progress lines appear there.
            BasicConfigurator.Configure();
            try
            {
                BatchParameters parameters;
                using (StreamReader reader = new StreamReader(args[0]))
                {
                    parameters = (BatchParameters)new XmlSerializer(typeof(BatchParameters)).Deserialize(reader);
                }
                IBatchTask task = new EvteTorBatchTask();
                task.Execute(parameters);
                Console.WriteLine("Rapporten skrevs till " + parameters.Filename);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Fel: " + ex.Message);
                return 1;
            }
        }
    }
}
