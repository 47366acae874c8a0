/*
 * Maps a DataSet to a ContractProject and syncs project changes back into one.
 */
using System.Data;
using Belbeto.GanttLib.ContractType;

namespace Belbeto.GanttLib
{
    public interface IDataConverter
    {
        ContractProject ConvertToProject(DataSet ds);

        void SycnDataSet(DataSet ds, ContractProject project);
    }
}
