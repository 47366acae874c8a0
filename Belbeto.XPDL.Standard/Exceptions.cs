using System;

namespace Belbeto.XPDL.Standard
{
	/// <summary>
	/// No element has the id asked for.
	/// </summary>
	[Serializable]
	public class ObjectNotFound : Exception
	{
		public ObjectNotFound(string message) : base(message) { }
	}

	/// <summary>
	/// 没有找到参与人。
	/// </summary>
	[Serializable]
	public class ParticipantNotFoundException : Exception
	{
		public ParticipantNotFoundException(string message) : base(message) { }
	}

	/// <summary>
	/// 查找参与人时出错。
	/// </summary>
	[Serializable]
	public class ParticipantFoundError : Exception
	{
		public ParticipantFoundError(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// 扩展属性的格式错误。
	/// </summary>
	[Serializable]
	public class XPDLExtendedFormatException : Exception
	{
		public XPDLExtendedFormatException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// 不能回退(撤回)。
	/// </summary>
	[Serializable]
	public class WorkflowRollbackException : Exception
	{
		public WorkflowRollbackException(string message, Exception innerException) : base(message, innerException) { }
	}
}
