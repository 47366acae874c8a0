using System;
using Belbeto.XPDL.Common;

namespace Belbeto.XPDL.Standard
{
	/// <summary>
	/// Asks the host to fill participant.Participants for the activity.
	/// </summary>
	public delegate void LookForParticipantHandler(Activity activity, Participant participant);

	/// <summary>
	/// The participants that received the activity.
	/// </summary>
	public delegate void ParticipantReceiveHandler(Activity activity, Participants participants);

	/// <summary>
	/// One activity row was created for one participant.
	/// </summary>
	public delegate void ActivityInstanceStartHandler(object sender, WfEventArgs e);

	/// <summary>
	/// The activity row of the running activity was executed.
	/// </summary>
	public delegate void ActivityExecuteHanlder(Activity activity, WorkflowData.ProcessActivityInstanceRow activityRow);

	public delegate void ActivityEventHandler(Activity activity, EventArgs e);

	/// <summary>
	/// Whether the activity may end: null lets the engine decide.
	/// </summary>
	public delegate bool? ActivityCanEndHandler(Activity activity, WorkflowData.ProcessActivityInstanceRow activityRow);

	/// <summary>
	/// Whether the activity may execute with the given data fields.
	/// </summary>
	public delegate bool ActivityCanExecuteHanlder(Activity activity, XPDLBaseElement.DataFields e);

	/// <summary>
	/// The host decides a user-confirmed transition condition.
	/// </summary>
	public delegate void ConditionEvalHandler(WorkflowProcess process, Transition transition, out bool result);

	#region WfEventArgs
	/// <summary>
	/// Activity instance start: the activity, the participant and the new row (null for the row
	/// of a block activity itself).
	/// </summary>
	public class WfEventArgs : EventArgs
	{
		private Activity activity;
		private Participant participant;
		private WorkflowData.ProcessActivityInstanceRow activityDataRow;

		public Activity Activity
		{
			get { return activity; }
			set { activity = value; }
		}

		public Participant Participant
		{
			get { return participant; }
			set { participant = value; }
		}

		public WorkflowData.ProcessActivityInstanceRow ActivityDataRow
		{
			get { return activityDataRow; }
			set { activityDataRow = value; }
		}
	}
	#endregion
	#region ResultMultiple
	/// <summary>
	/// Result of WorkflowProcess.Run.
	/// </summary>
	[Serializable]
	public class ResultMultiple
	{
	}
	#endregion
}
