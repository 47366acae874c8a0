/*
 * Carries the values WebDavHelper.ParseResource reads from a /exedav path; WebDavHelper describes
 * the segment layout.
 */
using System;
using Belbeto.Portal.ACL;

namespace Belbeto.WebDavStorage
{
    public class StoreLogic
    {
        public Guid LinkId;
        public Guid ResourceId;
        public AccessLevel Access;
        public string LogicUrl;
        public string LogicFolder;
        public bool IsTemp;
        public string UserLoginId;
    }
}
