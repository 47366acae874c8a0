using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Belbeto.XPDL.Common;

namespace Belbeto.XPDL.Standard
{
	#region Participant
	/// <summary>
	/// Participant of a process definition (lane), and also the base of the people, units and
	/// roles of the organisation model. Resolution settings (RoleName, UnitName, ...) are
	/// extended attributes; the members marked XmlIgnore are runtime values.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Participant : XPDLBaseElement, IParticipant
	{
		private ParticipantType participantTypeField;
		private string ownerOrgId;
		private string ownerOrgName;
		private string code;
		private string groupCode;
		private string posUnitId;
		private object owner;
		private Participants participants;

		public Participant() { }

		public Participant(string id, string name)
		{
			base.Id = id;
			base.Name = name;
		}

		public ParticipantType ParticipantType
		{
			get { return participantTypeField; }
			set { participantTypeField = value; }
		}

		/// <summary>
		/// ParticipantType.Type as a number (the client sends it as "t"); setting it creates the
		/// ParticipantType when missing. 0 when no type is set.
		/// </summary>
		[XmlIgnore]
		public int Type
		{
			get { return participantTypeField == null ? 0 : (int)participantTypeField.Type; }
			set
			{
				if (participantTypeField == null) participantTypeField = new ParticipantType();
				participantTypeField.Type = (ParticipantTypeType)value;
			}
		}

		/// <summary>
		/// Where the base organisation of the new activity rows comes from, read from the Scope
		/// extended attribute by name; UserScope when absent or unknown.
		/// </summary>
		[XmlIgnore]
		public ParticipantScope Scope
		{
			get
			{
				ParticipantScope scope;
				if (!Enum.TryParse<ParticipantScope>(GetExtendedAttributeValue("Scope"), out scope) || !Enum.IsDefined(typeof(ParticipantScope), scope))
				{
					scope = ParticipantScope.UserScope;
				}
				return scope;
			}
		}

		[XmlIgnore]
		public virtual string OwnerOrgId
		{
			get { return ownerOrgId; }
			set { ownerOrgId = value; }
		}

		[XmlIgnore]
		public virtual string OwnerOrgName
		{
			get { return ownerOrgName; }
			set { ownerOrgName = value; }
		}

		[XmlIgnore]
		public string Code
		{
			get { return code; }
			set { code = value; }
		}

		/// <summary>
		/// Group the participant was found through; block activities split by it.
		/// </summary>
		[XmlIgnore]
		public string GroupCode
		{
			get { return groupCode; }
			set { groupCode = value; }
		}

		/// <summary>
		/// Unit of the post the participant holds; becomes the base organisation of unit-scope rows.
		/// </summary>
		[XmlIgnore]
		public string PosUnitId
		{
			get { return posUnitId; }
			set { posUnitId = value; }
		}

		/// <summary>
		/// The activity this definition participant was last looked up for.
		/// </summary>
		[XmlIgnore]
		public object Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// People resolved for this participant at run time; created empty on first use.
		/// </summary>
		[XmlIgnore]
		public Participants Participants
		{
			get
			{
				if (participants == null) participants = new Participants();
				return participants;
			}
		}
	}
	#endregion
	#region Participants
	/// <summary>
	/// Participants of a process definition, or a run-time list of resolved people. Only the
	/// definition list (built with its process) requires a unique, non-null Id: a run-time list
	/// may hold one person twice, once per group.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Participants : CollectionBase
	{
		[XmlIgnore]
		protected WorkflowProcess Owner;

		public Participants() { }

		public Participants(WorkflowProcess owner)
		{
			Owner = owner;
		}

		public int Add(Participant value)
		{
			if (Owner != null)
			{
				if (value.Id == null)
				{
					throw new ArgumentException("ParticipantID是必须的！");
				}
				foreach (Participant item in InnerList)
				{
					if (item.Id == value.Id) throw new ArgumentException("重复的ParticipantID！");
				}
			}
			return InnerList.Add(value);
		}

		/// <summary>
		/// A participant that is not a Participant is copied into one, so the list always
		/// enumerates as Participant.
		/// </summary>
		public int Add(IParticipant value)
		{
			Participant participant = value as Participant;
			if (participant == null)
			{
				participant = new Participant(value.Id, value.Name);
				participant.OwnerOrgId = value.OwnerOrgId;
				participant.OwnerOrgName = value.OwnerOrgName;
			}
			return Add(participant);
		}

		/// <summary>
		/// Adds users, units, roles or other participants; a null list adds nothing.
		/// </summary>
		public void AddRange(IEnumerable values)
		{
			if (values == null) return;
			foreach (IParticipant item in values)
			{
				Add(item);
			}
		}

		public Participant this[int index]
		{
			get { return (Participant)InnerList[index]; }
			set { InnerList[index] = value; }
		}

		/// <summary>
		/// Returns null when no participant has the id; GetParticipantById throws instead.
		/// </summary>
		public Participant this[string id]
		{
			get
			{
				foreach (Participant item in InnerList)
				{
					if (item.Id == id) return item;
				}
				return null;
			}
		}

		public Participant GetParticipantById(string id)
		{
			Participant participant = this[id];
			if (participant == null)
			{
				throw new ObjectNotFound("Participant Not Found! Id=" + id);
			}
			return participant;
		}
	}
	#endregion
	#region ParticipantType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ParticipantType
	{
		private ParticipantTypeType typeField;

		[XmlAttribute]
		public ParticipantTypeType Type
		{
			get { return typeField; }
			set { typeField = value; }
		}
	}
	#endregion
	#region ParticipantTypeType
	/// <summary>
	/// The XPDL 1.0 participant types, then the ones the participant resolver knows. Files may
	/// hold any of these names; the numbers are compared with the "t" the client sends.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ParticipantTypeType
	{
		RESOURCE_SET = 0,
		RESOURCE = 1,
		ROLE = 2,
		ORGANIZATIONAL_UNIT = 3,
		HUMAN = 4,
		SYSTEM = 5,
		/// <summary>
		/// 流程发起人、块的前一执行人或指定人员(ParticipantHuman)。
		/// </summary>
		VIRTUAL_PARTICIPANT = 6,
		/// <summary>
		/// 按单位级别或单位(UnitLevel、UnitId)找岗位(RoleName)。
		/// </summary>
		ORG_ROLE = 7,
		/// <summary>
		/// 业务表中记录的人员(TableResource、ComplexTable)。
		/// </summary>
		OTHER_PARTICIPANT = 8,
		TOOL = 9,
		/// <summary>
		/// 部门指定角色人员(UnitName、RoleName、ProjectRoleName)。
		/// </summary>
		DEPARTMENT_ASSIGN_POST = 10,
		/// <summary>
		/// 实例中指定的参与者(AssignedParticipant 插件或 RelativeActivity)。
		/// </summary>
		INSTANCE_PARTICOPIANT = 11,
	}
	#endregion
	#region ParticipantScope
	/// <summary>
	/// Which base organisation the rows of a new activity get.
	/// </summary>
	[Serializable]
	public enum ParticipantScope
	{
		/// <summary>
		/// The one of the running activity row.
		/// </summary>
		UserScope,
		/// <summary>
		/// The one chosen for the activity name, else the participant's post unit.
		/// </summary>
		UnitScope,
		/// <summary>
		/// The one chosen for the activity name, else the running activity row's.
		/// </summary>
		ProjectScope,
	}
	#endregion
	#region ParticipantChoice
	/// <summary>
	/// Next activities with the participants chosen for each.
	/// </summary>
	[Serializable]
	public class ParticipantChoice : Dictionary<Activity, Participants>
	{
		public ParticipantChoice() : base() { }

		public ParticipantChoice(int capacity) : base(capacity) { }

		protected ParticipantChoice(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// The choice as XML, kept on the completed activity row:
		/// &lt;ParticipantChoice&gt;&lt;Activity ID Name&gt;&lt;Participant ID Name OrgID/&gt;...
		/// </summary>
		public XmlDocument GetXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("ParticipantChoice");
			doc.AppendChild(root);
			foreach (KeyValuePair<Activity, Participants> pair in this)
			{
				XmlElement activity = doc.CreateElement("Activity");
				activity.SetAttribute("ID", pair.Key.Id);
				activity.SetAttribute("Name", pair.Key.Name);
				if (pair.Value != null)
				{
					foreach (Participant p in pair.Value)
					{
						XmlElement participant = doc.CreateElement("Participant");
						participant.SetAttribute("ID", p.Id);
						participant.SetAttribute("Name", p.Name);
						participant.SetAttribute("OrgID", p.OwnerOrgId);
						activity.AppendChild(participant);
					}
				}
				root.AppendChild(activity);
			}
			return doc;
		}
	}
	#endregion
}
