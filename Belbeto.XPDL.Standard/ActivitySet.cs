using System;
using System.Collections;
using System.Xml.Serialization;

namespace Belbeto.XPDL.Standard
{
	#region ActivitySet
	/// <summary>
	/// Activities and transitions of a block activity. XPDL 1.0 gives an activity set no
	/// extended attributes, so its start and end come from the owning process's
	/// JaWE_GRAPH_START_OF_BLOCK / JaWE_GRAPH_END_OF_BLOCK attributes whose first item names the
	/// set, e.g. "ACTIVITY_SET_ID=Block1,JaWE_GRAPH_PARTICIPANT_ID=P1,CONNECTING_ACTIVITY_ID=A1".
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ActivitySet
	{
		private Activities activitiesField;
		private Transitions transitionsField;
		private string idField;
		private WorkflowProcess owner;
		private string activitySetInstanceId;

		public ActivitySet()
		{
			this.activitiesField = new Activities(this);
		}

		public Activities Activities
		{
			get { return activitiesField; }
			set { activitiesField = value; }
		}

		public Transitions Transitions
		{
			get { return transitionsField; }
			set { transitionsField = value; }
		}

		[XmlAttribute(DataType = "NMTOKEN")]
		public string Id
		{
			get { return idField; }
			set { idField = value; }
		}

		[XmlIgnore]
		public WorkflowProcess Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// Instance id of the block activity row that runs this set.
		/// </summary>
		[XmlIgnore]
		public string ActivitySetInstanceId
		{
			get { return activitySetInstanceId; }
			set { activitySetInstanceId = value; }
		}

		/// <summary>
		/// Gives every activity of the set this set and its process as owners.
		/// </summary>
		public void SetActivityOwner()
		{
			foreach (Activity activity in this.Activities)
			{
				activity.Owner = this.Owner;
				activity.ActivitySetOwner = this;
			}
		}

		/// <summary>
		/// The activity named by CONNECTING_ACTIVITY_ID in this set's start-of-block attribute,
		/// or null.
		/// </summary>
		public Activity GetStartActivity()
		{
			string activityId = GetConnectingActivityId("JaWE_GRAPH_START_OF_BLOCK", null);
			return activityId == null ? null : this.Activities[activityId];
		}

		/// <summary>
		/// Whether an end-of-block attribute of this set connects to the activity (ids compared
		/// without regard to case).
		/// </summary>
		public bool IsEndActivity(string activityId)
		{
			return GetConnectingActivityId("JaWE_GRAPH_END_OF_BLOCK", activityId) != null;
		}

		/// <summary>
		/// Looks through the owner's attributes with the given name whose first item's value is
		/// this set's id, and returns the first CONNECTING_ACTIVITY_ID (equal to activityId when
		/// one is given).
		/// </summary>
		private string GetConnectingActivityId(string attributeName, string activityId)
		{
			foreach (ExtendedAttribute item in this.Owner.ExtendedAttributes)
			{
				if (item.Name != attributeName || item.Value == null) continue;
				string[] pairs = item.Value.Split(',');
				string[] first = pairs[0].Split('=');
				if (first.Length < 2 || first[1].Trim() != this.Id) continue;
				foreach (string pair in pairs)
				{
					string[] keyValue = pair.Split('=');
					if (keyValue.Length < 2 || keyValue[0].Trim() != "CONNECTING_ACTIVITY_ID") continue;
					string connecting = keyValue[1].Trim();
					if (activityId == null || string.Compare(connecting, activityId, true) == 0)
					{
						return connecting;
					}
				}
			}
			return null;
		}
	}
	#endregion
	#region ActivitySets
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ActivitySets : CollectionBase
	{
		[XmlIgnore]
		protected WorkflowProcess Owner;

		public ActivitySets() { }

		public ActivitySets(WorkflowProcess owner)
		{
			Owner = owner;
		}

		/// <summary>
		/// Id must be non-null and unique; a list built for a process makes it the set's owner.
		/// </summary>
		public int Add(ActivitySet value)
		{
			if (value.Id == null)
			{
				throw new ArgumentException("ActivitySetID是必须的！");
			}
			foreach (ActivitySet item in InnerList)
			{
				if (item.Id == value.Id) throw new ArgumentException("重复的ActivitySetID！");
			}
			if (Owner != null)
			{
				value.Owner = Owner;
			}
			return InnerList.Add(value);
		}

		public ActivitySet this[int index]
		{
			get { return (ActivitySet)InnerList[index]; }
			set { InnerList[index] = value; }
		}

		/// <summary>
		/// Returns null when no set has the id; GetActivitySetById throws instead.
		/// </summary>
		public ActivitySet this[string id]
		{
			get
			{
				foreach (ActivitySet item in InnerList)
				{
					if (item.Id == id) return item;
				}
				return null;
			}
		}

		public ActivitySet GetActivitySetById(string id)
		{
			ActivitySet activitySet = this[id];
			if (activitySet == null)
			{
				throw new ObjectNotFound("ActivitySet Not Found! Id=" + id);
			}
			return activitySet;
		}
	}
	#endregion
}
