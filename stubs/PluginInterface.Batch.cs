// Stand-in for the Cydemex PS host's plug-in interface (PluginInterface.Batch): the base of a
// batch task's parameters and the type through which the host runs a batch task.
namespace PluginInterface.Batch
{
    /// <summary>
    /// Basen för ett batchjobbs parametrar; värden läser och sparar dem som XML.
    /// </summary>
    public abstract class TaskParametersBase
    {
    }

    /// <summary>
    /// Ett batchjobb som värden kör med sina parametrar.
    /// </summary>
    public interface IBatchTask
    {
        void Execute(TaskParametersBase parameters);
    }
}
