/*
 * Storage contract: load a project DataSet per user, and save a ContractProject.
 */
using System;
using System.Data;

namespace Belbeto.GanttLib
{
    public interface IDBAccess
    {
        DataSet GetData(string userId, Guid projecId);

        bool SaveData(ContractProject project);
    }
}
