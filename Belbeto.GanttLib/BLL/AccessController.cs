/*
 * Holds a project identifier and a user identifier as string properties that callers can read and
 * set freely, independent of the Guid constructor arguments.
 */
using System;

namespace Belbeto.GanttLib.BLL
{
    public class AccessController
    {
        private string projectId;
        public string ProjectId
        {
            get { return projectId; }
            set { projectId = value; }
        }

        private string userId;
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        public AccessController(Guid projectId, Guid userId)
        {

        }
    }
}
