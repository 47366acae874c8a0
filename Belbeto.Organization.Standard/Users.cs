/*
 * A list of User objects, with constructors for an empty or pre-filled collection and a conversion
 * to the workflow participant interface IParticipant.
 */
using System.Collections.Generic;
using System.Collections;
using Belbeto.XPDL.Common;

namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// 表示人员的集合
    /// </summary>
    public class Users : List<User>
    {
        /// <summary>
        /// 默认的构造方法
        /// </summary>
        public Users()
        {
        }

        /// <summary>
        /// 通过指定的集合来初始化 Users 类的新实例。
        /// </summary>
        public Users(IEnumerable<User> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// 转换为参与者集合对象
        /// </summary>
        public List<IParticipant> ToParticipants()
        {
            List<IParticipant> participants = new List<IParticipant>();
            // The typed foreach casts each User to IParticipant. The result is a new list, so
            // adding to or removing from it leaves this collection unchanged.
            foreach (IParticipant item in this)
            {
                participants.Add(item);
            }
            return participants;
        }
    }
}
