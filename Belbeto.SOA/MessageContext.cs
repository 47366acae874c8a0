/*
 * Value type that carries one sending User, a Users collection of recipients and string content.
 */
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using Belbeto.Portal;
using Belbeto.Organization.Standard;

namespace Belbeto.SOA
{
	/// <summary>流程消息上下文环境</summary>
	public struct MessageContext
	{
		public User SendUser;

		public Users ReceiveUsers;

		public string Content;
	}
}
