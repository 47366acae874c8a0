/*
 * Extension methods that read an Activity's extended attributes and turn them into flags, a plugin
 * check and an activity type. The boolean helpers share one rule: bool.TryParse accepts only
 * "true" or "false" in any letter case, so a missing, empty or other value yields false.
 */
using System;
using System.Xml.Serialization;
using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;

namespace Belbeto.SOA.Workflow
{
    /// <summary>
    /// XPDL 点OO 实现
    /// </summary>
    public static class XPDLImplement
    {
        public static bool CanExeActivityPlugin(this Activity activity, XPDLAction action)
        {
            // The ExePlugin text is a comma-separated list of action names; entries are not
            // trimmed, so in "A, B" the second entry is " B" with a leading space.
            string delegatTypess = activity.GetExtendedAttributeText("ExePlugin");
            if (!string.IsNullOrEmpty(delegatTypess))
            {
                string[] deletages = delegatTypess.Split(',');
                foreach (string delegat in deletages)
                {
                    // Each entry is compared to the action's enum name ignoring case, and the
                    // first match returns true; an empty attribute gives false.
                    if (string.Compare(delegat, action.ToString(), true) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 是否允许移动设备访问
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public static bool CanWorkOnMobile(this Activity activity)
        {
            bool canMobile = false;
            string strBol = activity.GetExtendedAttributeValue("WorkOnMobile");
            bool.TryParse(strBol, out canMobile);

            return canMobile;
        }

        /// <summary>
        /// 是否允许任务批处理
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public static bool CanBatchWork(this Activity activity)
        {
            bool canBatch = false;
            string strBol = activity.GetExtendedAttributeValue("AllowBatch");
            bool.TryParse(strBol, out canBatch);

            return canBatch;
        }
        /// <summary>
        /// 进入时，是否消除Join
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public static bool OnEnterAbortJoinActivities(this Activity activity)
        {
            bool canAbort = false;
            string strBol = activity.GetExtendedAttributeValue("OnEnterAbortJoin");
            bool.TryParse(strBol, out canAbort);

            return canAbort;
        }

        /// <summary>
        /// 是否允许添加参与者
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public static bool AutoAddParticipants(this Activity activity)
        {
            bool addParticipants = false;

            bool.TryParse(activity.GetExtendedAttributeValue("AutoAddParticipants"),
                out addParticipants);

            return addParticipants;
        }

        /// <summary>
        /// 获取活动的类型
        /// Normal or Automic
        /// </summary>
        public static string GetActivityType(this Activity activity)
        {
            // A non-empty ActivityType attribute wins over the activity's implementation kind.
            string actType = activity.GetExtendedAttributeValue("ActivityType");

            if (string.IsNullOrEmpty(actType))
            {
                // The exact runtime type is compared, so a subclass of BlockActivity or
                // Implementation matches neither branch and the empty attribute value is returned
                // as is.
                Type type = activity.Item.GetType();
                if (type == typeof(BlockActivity))
                {
                    actType = ActivityType.Block.ToString();
                }
                else if (type == typeof(Implementation))
                {
                    actType = ActivityType.Manual.ToString();
                }
            }
            return actType;
        }
    }
}
