/*
 * Distinguishes a bound column (Normal, 0) from an action column (Action, 1), each also labelled
 * by a Description attribute.
 */
using System;
using System.ComponentModel;

namespace Belbeto.Portal.UI.Controls
{
    public enum FieldType
    {
        /// <summary>
        /// 绑定列
        /// </summary> 
        [Description("绑定列")] 
        Normal = 0,
        /// <summary>
        /// 功能列
        /// </summary>
        [Description("功能列")]
        Action = 1
    }
}
