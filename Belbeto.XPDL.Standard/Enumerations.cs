using System;
using System.Xml.Serialization;

namespace Belbeto.XPDL.Standard
{
	#region ActivityStatus
	/// <summary>
	/// Activity state, on the definition object and in PROCESSACTIVITYINSTANCE.ACTIVITYSTATUS. The
	/// numbers are stored in the database and written into the task-list SQL (to-do = 1, done =
	/// 5,7,16, recycle = 3,5,20), so they must not change. Names that the engine treats as one
	/// state share a number: a to-do row is Open_running (process start), Arriving (engine),
	/// Running (rollback) or Active (the running activity; End aborts the rows still open).
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ActivityStatus
	{
		None = 0,
		Open_running = 1,
		Running = 1,
		Arriving = 1,
		Active = 1,
		Open_not_running = 2,
		/// <summary>
		/// Taken back by a rollback.
		/// </summary>
		Suspended = 3,
		/// <summary>
		/// Block or subflow row waiting for its inner rows.
		/// </summary>
		Processing = 4,
		Forward = 5,
		/// <summary>
		/// Closed without being done, when an XOR join or SetActivityEnd ends the branch.
		/// </summary>
		End_not_terminated = 6,
		Completed = 7,
		/// <summary>
		/// Closed by the system because another participant of the same step completed it.
		/// </summary>
		ProcessSystemComplete = 8,
		Delivered = 16,
		/// <summary>
		/// Still open when the process ended.
		/// </summary>
		Aborted = 20,
	}
	#endregion
	#region ProcessTypeStatus
	/// <summary>
	/// Process state. None is the definition default and is never stored; the others are
	/// WORKFLOWPROCESSINSTANCE.PROCESSSTATUS values used in SQL (lists take IN (1,2), exclude 0
	/// and 3), so the numbers must not change.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ProcessTypeStatus
	{
		None = -1,
		/// <summary>
		/// Saved as a draft, not yet running.
		/// </summary>
		Created = 0,
		Running = 1,
		Active = 2,
		Deleted = 3,
		Completed = 7,
	}
	#endregion
	#region ProcessTypeAccessLevel
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ProcessTypeAccessLevel
	{
		PUBLIC,
		PRIVATE,
	}
	#endregion
	#region ProcessTypeProcessType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ProcessTypeProcessType
	{
		None,
	}
	#endregion
	#region ProcessTypeAdHocOrdering
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ProcessTypeAdHocOrdering
	{
		Parallel,
	}
	#endregion
	#region RedefinableHeaderPublicationStatus
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum RedefinableHeaderPublicationStatus
	{
		UNDER_REVISION,
		RELEASED,
		UNDER_TEST,
	}
	#endregion
	#region ResourceCostsCostUnitOfTime
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ResourceCostsCostUnitOfTime
	{
		second,
		minute,
		hour,
	}
	#endregion
	#region TriggerResultLinkCatchThrow
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum TriggerResultLinkCatchThrow
	{
		CATCH,
		THROW,
	}
	#endregion
	#region TriggerResultMessageCatchThrow
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum TriggerResultMessageCatchThrow
	{
		CATCH,
		THROW,
	}
	#endregion
	#region TriggerResultSignalCatchThrow
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum TriggerResultSignalCatchThrow
	{
		CATCH,
		THROW,
	}
	#endregion
	#region WebServiceOperationPartnerRoleType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum WebServiceOperationPartnerRoleType
	{
		MyRole,
		PartnerRole,
	}
	#endregion
	#region ItemChoiceType
	/// <summary>
	/// Element name chosen for TriggerTimer.Item.
	/// </summary>
	[Serializable]
	[XmlType(IncludeInSchema = false, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ItemChoiceType
	{
		TimeCycle,
		TimeDate,
	}
	#endregion
	#region ResponseType
	/// <summary>
	/// When a step with several participants may end, from the activity's ResponseType extended
	/// attribute: None waits until no sibling row is still arriving, Automatic ends it at once.
	/// </summary>
	[Serializable]
	public enum ResponseType
	{
		None,
		Automatic,
	}
	#endregion
	#region UserChoiceMode
	/// <summary>
	/// How the sender picks the next steps; the numbers come from the client ("cm").
	/// </summary>
	[Serializable]
	public enum UserChoiceMode
	{
		/// <summary>
		/// One route is chosen for the sender.
		/// </summary>
		Person = 0,
		/// <summary>
		/// The sender chooses the route.
		/// </summary>
		Manual = 1,
		/// <summary>
		/// The sender may choose several routes.
		/// </summary>
		Multiple = 2,
	}
	#endregion
	#region ExecuteResponseMode
	/// <summary>
	/// Value of the activity's ExecuteResponseMode extended attribute; Manual when absent.
	/// </summary>
	[Serializable]
	public enum ExecuteResponseMode
	{
		Manual,
		Automatic,
	}
	#endregion
}
