/*
 * Looks up activity names by id and reads or writes an activity's instance name stored under the
 * InstanceName key.
 */
using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;

namespace Belbeto.SOA
{
    /// <summary>
    /// XPDL Helper
    /// </summary>
    public class XPDLHelper
    {
        /// <summary>
        /// Shared key, so the setter and the getter refer to the same attribute name.
        /// </summary>
        private const string INST_NAME = "InstanceName";

        public static void SetActivityInstanceName(Activity activity, string instanceName)
        {
            activity.SetProperty(INST_NAME, instanceName);
        }

        public static string GetActivityInstanceName(Activity activity)
        {
            return activity.GetExtendedAttributeValue(INST_NAME);
        }

        /// <summary>
        /// 获取指定活动的名称
        /// </summary>
        /// <param name="actId"></param>
        /// <returns></returns>
        public static string GetActivtyName(string actId, WorkflowProcess process)
        {
            return GetActName(actId, process.Activities, process.ActivitySets);
        }

        /// <summary>
        /// Depth-first search: ids match ignoring case, an empty name falls back to the id, and a
        /// BlockActivity's activity set is searched before moving on to the next sibling. Example:
        /// for "a1", an activity with Id "A1" and no Name returns "A1". An empty string means no
        /// match anywhere.
        /// </summary>
        private static string GetActName(string actId, Activities acts, ActivitySets actSets)
        {
            string name = string.Empty;
            foreach (Activity item in acts)
            {
                if (string.Compare(item.Id, actId, true) == 0)
                {
                    name = item.Name;

                    if (string.IsNullOrEmpty(item.Name))
                    {
                        name = item.Id;
                    }

                    break;
                }

                if (item.Item is BlockActivity)
                {
                    BlockActivity blockActivity = item.Item as BlockActivity;
                    ActivitySet actSet = actSets[blockActivity.BlockId];
                    // A miss inside the block returns empty, so the loop keeps going with the next
                    // activity.
                    name = GetActName(actId, actSet.Activities, actSets);
                    if (!string.IsNullOrEmpty(name))
                    {
                        //已经找到
                        break;
                    }
                }
            }

            return name;
        }
    }
}
