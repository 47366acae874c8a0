/*
 * Maps one XPDL 1.0 activity element for XmlSerializer and runs its part of a workflow against the
 * ProcessActivityInstance table of the owner's process instance. Many runtime settings are read
 * from extended attributes each time they are accessed, and an enum value is taken only when the
 * attribute text matches a member name exactly. Start writes Arriving or Processing rows for a
 * plain, subflow or block activity and raises events. Execute closes the running row and stores
 * the participant choice as XML, which a later CanStart on an AND join reads back. CanEnd and End
 * select rows by the ActivitySequenceId and ActivityInstanceId that Start assigns, so Start has to
 * run on the same object before them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using Belbeto.XPDL.Common;
using static Belbeto.XPDL.Common.WorkflowData;

namespace Belbeto.XPDL.Standard
{
	#region Activity
	[XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRootAttribute(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	[Serializable()]
	public class Activity : XPDL.Common.XPDLBaseElement,IComparable
	{
		private Description descriptionField;

		private Limit limitField;

		/// <summary>
		/// Holds the single BlockActivity, Event, Implementation or Route child; its runtime type
		/// chooses the branch in Start, Execute and CanEnd.
		/// </summary>
		private object itemField;

		private Transaction transactionField;

		private Performers performersField;

		private Performer performerField;

		private Priority priorityField;

		/// <summary>
		/// Receives every Deadline element of the activity, in document order.
		/// </summary>
		private Deadline[] itemsField;

		private SimulationInformation simulationInformationField;

		private Icon iconField;

		private Documentation documentationField;

		private TransitionRestrictions transitionRestrictionsField;

		private DataFields dataFieldsField;

		private InputSets inputSetsField;

		private OutputSets outputSetsField;

		private IORules iORulesField;

		private Loop loopField;

		private Assignments assignmentsField;

		private XPDLObject objectField;

		private NodeGraphicsInfos nodeGraphicsInfosField;

		/// <summary>
		/// Collects Extensions and any unrecognised child elements so they are not dropped on a
		/// round trip.
		/// </summary>
		private object[] items1Field;

		private bool isForCompensationField;

		private bool isForCompensationFieldSpecified;

		private bool startActivityField;

		private bool startActivityFieldSpecified;

		private ActivityStatus statusField;

		private ActivityStartMode startModeField;

		private bool startMode1FieldSpecified;

		private ActivityFinishMode finishModeField;

		private bool finishMode1FieldSpecified;

		private string startQuantityField;

		private string completionQuantityField;

		private bool isATransactionField;

		/// <summary>
		/// Process whose instance tables, participant choice and running activity every runtime
		/// method reads; Start replaces it with the activity set's owner for nested activities.
		/// </summary>
		private WorkflowProcess owner;

		private string showText = string.Empty;

		/// <summary>
		/// Caches the SysActName extended attribute once it has been read as non-empty.
		/// </summary>
		private string sysActivityName;

		/// <summary>
		/// Last parsed or assigned response type; the Response getter keeps it when the attribute
		/// text matches no member.
		/// </summary>
		private XPDL.Standard.ResponseType response;
		
		private UserChoiceMode choiceMode;

		

		//转移方向
		private TransitionOrientation transitionOrientation;

		//转移过程
		private TransitionProcessType processType;

		/// <summary>
		/// Filled from the RelativeActivity extended attribute on each read of the property.
		/// </summary>
		private string relativeActivity;

		/// <summary>
		/// Kept unless the ExecuteResponseMode extended attribute is present, which then wins on
		/// every read.
		/// </summary>
		private string executeResponseMode = "Manual";

		/// <summary>
		/// Last SplitBy value parsed from the extended attribute; it stays at the enum default when
		/// the attribute is absent.
		/// </summary>
		private Belbeto.XPDL.Common.BlockActivitySplitBy splitBy;

		/// <summary>
		/// Set when the activity belongs to an activity set; Start, SetStartActivity and the row
		/// builders branch on it being non-null.
		/// </summary>
		private ActivitySet activitySetOwner;

		/// <summary>
		/// Instance id of the row Start wrote for this activity; for a block it is the block row's
		/// id, which child rows store as their ActivitySetInstanceId.
		/// </summary>
		private string activityInstanceId;

		/// <summary>
		/// Sequence id shared by every row written for one arrival of this activity, so CanEnd and
		/// End can find all of them together.
		/// </summary>
		private string activitySequenceId;

		/// <summary>
		/// Built from two-digit segments, one per level of block nesting, for example "00" then
		/// "0001".
		/// </summary>
		private string levelCode;

		private string participantName;

		/// <summary>
		/// Resolved lazily by the Participant getter and cached afterwards.
		/// </summary>
		private Participant participant;

		/// <summary>
		/// Raised by Participants when neither the stored participant list nor the instance rows
		/// supply anyone; the handler gets the Participant whose list it should fill.
		/// </summary>
		public event LookForParticipantHandler LookForParticipants;
		/// <summary>
		/// Raised as the last step of Start, receiving the data fields Start used.
		/// </summary>
		public event EventHandler OnStart;
		public event ActivityExecuteHanlder OnExecute;
		/// <summary>
		/// Raised once per start, after all instance rows are written, with the full participant
		/// list.
		/// </summary>
		public event ParticipantReceiveHandler OnParticipantReceive;
		/// <summary>
		/// Raised once for each instance row created, carrying the participant and, in most paths,
		/// the new row.
		/// </summary>
		public event ActivityInstanceStartHandler OnActivityInstanceStart;
		/// <summary>
		/// Raised after End has closed the rows of the sequence.
		/// </summary>
		public event ActivityEventHandler OnEnd;
		/// <summary>
		/// A non-null answer from the handler decides CanEnd for non-block activities; null lets
		/// the built-in checks run.
		/// </summary>
		public event ActivityCanEndHandler OnCanEnd;
		public event ActivityCanExecuteHanlder OnCanExecute;

		/// <summary>
		/// Only sets the owner; status and the quantity fields keep their field defaults here,
		/// unlike the parameterless constructor.
		/// </summary>
		public Activity(WorkflowProcess owner)
		{
			this.owner = owner;
		}
		public Activity(string id)
		{
			base.Id = id;
		}
		public Activity(string id, string name)
		{
			base.Id = id;
			base.Name = name;
		}
		/// <summary>
		/// These values match the DefaultValue attributes below, so XmlSerializer leaves the
		/// matching XML attributes out when they are unchanged.
		/// </summary>
		public Activity()
		{
			this.statusField = ActivityStatus.None;
			this.startQuantityField = "1";
			this.completionQuantityField = "1";
			this.isATransactionField = false;
		}

		[XmlIgnore]
		public WorkflowProcess Owner
		{
			get{return this.owner;}
			set{this.owner = value;}
		}
		[XmlIgnore]
		public string SysActivityName
		{
			// A value found in the SysActName extended attribute is cached; when it is empty, Name
			// is returned without caching, so the attribute lookup repeats on later reads.
			get
			{
				 
				 
				if (string.IsNullOrEmpty(this.sysActivityName))
				{
					this.sysActivityName = GetExtendedAttributeValue("SysActName");
					if (!string.IsNullOrEmpty(this.sysActivityName)) return this.sysActivityName;
					else
						return Name;
				}
				else
					return this.sysActivityName;
			}
			set{this.sysActivityName = value;}
		}

		[XmlIgnore]
		public XPDL.Standard.ResponseType Response
		{
			get
			{
				// Rereads the attribute on every call; an exact, case-sensitive name match is
				// parsed and stored, while a missing or unknown value returns the previously
				// stored response.
				string str = GetExtendedAttributeValue("ResponseType");
				
				foreach (string item in Enum.GetNames(typeof(ResponseType)))
				{
					if (str == item)
					{
						this.response = ((ResponseType)Enum.Parse(typeof(ResponseType), str));
						break;
					}
				}

				return this.response;
			}
			set{this.response = value;}
		}
		[XmlIgnore]
		public int Sort
		{
			// TryParse leaves sort at 0 when the attribute is missing or not an integer, so such
			// activities sort as 0.
			get
			{
				int sort = 0;
				int.TryParse(GetExtendedAttributeValue("Sort"), out sort);
				return sort;
			}
		}
		/// <summary>
		/// Parses the KeyJoinAndExist text as pipe-separated "activity:list" pairs; for example
		/// "A:B,C|D:E" gives A mapped to "B,C" and D mapped to "E". Each pair must contain a colon
		/// and keys must be distinct, since Dictionary.Add rejects a repeated key. Returns null
		/// when the attribute is empty.
		/// </summary>
		protected Dictionary<string, object> GetKeyJoinAndActivity()
		{
			Dictionary<string, object> keyJoinTaskAndTask = null;
			string keyJoinAndExist = GetExtendedAttributeText("KeyJoinAndExist");
			if (string.IsNullOrEmpty(keyJoinAndExist))
			{
				return null;
			}
			string[] items = keyJoinAndExist.Split(new char[]
			{
				'|'
			});
			keyJoinTaskAndTask = new Dictionary<string, object>(items.Length);
			for (int i = 0; i < items.Length; i++)
			{
				string[] subItems = items[i].Split(new char[]
				{
					':'
				});
				keyJoinTaskAndTask.Add(subItems[0], subItems[1]);
			}
			return keyJoinTaskAndTask;
		}
		[XmlIgnore]
		public XPDL.Standard.UserChoiceMode ChoiceMode
		{
			get 
			{
				// Like Response, only an exact enum name in the ChoiceMode attribute replaces the
				// stored value; otherwise the last assigned or parsed mode is returned.
				if (ExtendedAttributes != null && ExtendedAttributes["ChoiceMode"] != null)
				{
					string choiceModeValue = ExtendedAttributes["ChoiceMode"].Value;
					foreach (string item in Enum.GetNames(typeof(UserChoiceMode)))
					{
						if (choiceModeValue == item)
						{
							choiceMode = ((UserChoiceMode)Enum.Parse(typeof(UserChoiceMode), choiceModeValue));
							break;
						}
					}
				}
				return choiceMode;
			}
			set { choiceMode = value; }
		}
		[XmlIgnore]
		public XPDL.Standard.TransitionOrientation Orientation
		{
			get { return transitionOrientation; }
			set { transitionOrientation = value; }
		}
		[XmlIgnore]
		public XPDL.Standard.TransitionProcessType ProcessType
		{
			get { return processType; }
			set { processType = value; }
		}

		[XmlIgnore]
		public string ShowText
		{
			get { return this.showText; }
			set { this.showText = value; }
		}

		[XmlIgnore]
		public string RelativeActivity
		{
			// The attribute overwrites the cached field whenever it exists; with no attribute, the
			// last cached value, or null, is returned.
			get 
			{
				if (ExtendedAttributes != null && ExtendedAttributes["RelativeActivity"] != null)
					relativeActivity = ExtendedAttributes["RelativeActivity"].Value;
				return this.relativeActivity;
			}
		}
		public bool ParticipantMore
		{
			// Defaults to true when the attribute is missing or empty; any text that bool.TryParse
			// rejects, such as "yes", yields false.
			get
			{
				bool isParticipantMore = true;
				string ExtendedAttributesMore = GetExtendedAttributeValue("ParticipantMore");
				if (!String.IsNullOrEmpty(ExtendedAttributesMore))
				{
					bool.TryParse(Convert.ToString(ExtendedAttributesMore), out isParticipantMore);
				}
				return isParticipantMore;
			}
		}
		[XmlIgnore]
		public string ExecuteResponseMode
		{
			get 
			{
				// A present attribute overrides both the "Manual" default and any value set
				// through the setter.
				if (ExtendedAttributes != null && ExtendedAttributes["ExecuteResponseMode"] != null)
					this.executeResponseMode = ExtendedAttributes["ExecuteResponseMode"].Value;
				
				return this.executeResponseMode;
			}
			set { this.executeResponseMode = value; }
		}
		[XmlIgnore]
		public Belbeto.XPDL.Common.BlockActivitySplitBy BlockSplitBy
		{
			get
			{
				// Same exact-name parsing as Response; SetBlockStartActivity reads this to decide
				// how participants are grouped into child sequences.
				if (ExtendedAttributes != null && ExtendedAttributes["SplitBy"] != null)
				{
					string splitByValue = ExtendedAttributes["SplitBy"].Value;
					foreach (string item in Enum.GetNames(typeof(Belbeto.XPDL.Common.BlockActivitySplitBy)))
					{
						if (splitByValue == item)
						{
							splitBy = ((Belbeto.XPDL.Common.BlockActivitySplitBy)Enum.Parse(typeof(Belbeto.XPDL.Common.BlockActivitySplitBy), splitByValue));
							break;
						}
					}
				}
				return this.splitBy;
			}
		}
		[XmlIgnore]
		public object AlertMode
		{
            // Returns the raw text of the AlertMode extended attribute, typed as object.
            get { return GetExtendedAttributeText("AlertMode"); }
		}


		[XmlIgnore]
		public ActivitySet ActivitySetOwner
		{
			get { return this.activitySetOwner; }
			set { this.activitySetOwner = value; }
		}
		[XmlIgnore]
		public string ActivityInstanceId
		{
			get { return this.activityInstanceId; }
			set { this.activityInstanceId = value; }
		}
		[XmlIgnore]
		public string ActivitySequenceId
		{
			get { return this.activitySequenceId; }
			set { this.activitySequenceId = value; }
		}
		[XmlIgnore]
		public string LevelCode
		{
			get { return this.levelCode; }
			set { this.levelCode = value; }
		}

		/// <remarks/>
		public Description Description
		{
			get{return this.descriptionField;}
			set{this.descriptionField = value;}
		}
		/// <remarks/>
		public Limit Limit
		{
			get{return this.limitField;}
			set{this.limitField = value;}
		}
		/// <remarks/>
		[XmlElement("BlockActivity", typeof(BlockActivity))]
		[XmlElement("Event", typeof(Event))]
		[XmlElement("Implementation", typeof(Implementation))]
		[XmlElement("Route", typeof(Route))]
		public object Item
		{
			get{return this.itemField;}
			set{this.itemField = value;}
		}

		/// <remarks/>
		public Transaction Transaction
		{
			get{return this.transactionField;}
			set{this.transactionField = value;}
		}

		/// <remarks/>
		public Performers Performers
		{
			get{return this.performersField;}
			set{this.performersField = value;}
		}

		/// <remarks/>
		public Performer Performer
		{
			get{return this.performerField;}
			set{this.performerField = value;}
		}

		/// <remarks/>
		public ActivityStartMode StartMode
		{
			get{return this.startModeField;}
			set{this.startModeField = value;}
		}

		/// <remarks/>
		public ActivityFinishMode FinishMode
		{
			get{return this.finishModeField;}
			set{this.finishModeField = value;}
		}

		/// <remarks/>
		public Priority Priority
		{
			get{return this.priorityField;}
			set{this.priorityField = value;}
		}

		/// <remarks/>
		[XmlElement("Deadline")]
		public Deadline[] Items
		{
			get{return this.itemsField;}
			set{this.itemsField = value;}
		}

		/// <remarks/>
		public SimulationInformation SimulationInformation
		{
			get{return this.simulationInformationField;}
			set{this.simulationInformationField = value;}
		}

		/// <remarks/>
		public Icon Icon
		{
			get{return this.iconField;}
			set{this.iconField = value;}
		}

		/// <remarks/>
		public Documentation Documentation
		{
			get{return this.documentationField;}
			set{this.documentationField = value;}
		}

		/// <remarks/>
		public TransitionRestrictions TransitionRestrictions
		{
			get{return this.transitionRestrictionsField;}
			set{this.transitionRestrictionsField = value;}
		}

		/// <remarks/>
		public DataFields DataFields
		{
			get{return this.dataFieldsField;}
			set{this.dataFieldsField = value;}
		}

		/// <remarks/>
		public InputSets InputSets
		{
			get{return this.inputSetsField;}
			set{this.inputSetsField = value;}
		}

		/// <remarks/>
		public OutputSets OutputSets
		{
			get{return this.outputSetsField;}
			set{this.outputSetsField = value;}
		}

		/// <remarks/>
		public IORules IORules
		{
			get{return this.iORulesField;}
			set{this.iORulesField = value;}
		}

		/// <remarks/>
		public Loop Loop
		{
			get{return this.loopField;}
			set{this.loopField = value;}
		}

		/// <remarks/>
		public Assignments Assignments
		{
			get{return this.assignmentsField;}
			set{this.assignmentsField = value;}
		}

		/// <remarks/>
		public XPDLObject Object
		{
			get{return this.objectField;}
			set{this.objectField = value;}
		}

		/// <remarks/>
		public NodeGraphicsInfos NodeGraphicsInfos
		{
			get{return this.nodeGraphicsInfosField;}
			set{this.nodeGraphicsInfosField = value;}
		}

		/// <remarks/>
		[XmlAnyElement]
		[XmlElement("Extensions", typeof(object))]
		public object[] Items1
		{
			get{return this.items1Field;}
			set{this.items1Field = value;}
		}

		/// <remarks/>
		[XmlAttribute]
		public bool IsForCompensation
		{
			get{return this.isForCompensationField;}
			set{this.isForCompensationField = value;}
		}

		/// <summary>
		/// XmlSerializer writes the IsForCompensation attribute only when this flag is true, and
		/// sets it when the attribute is read.
		/// </summary>
		[XmlIgnore()]
		public bool IsForCompensationSpecified
		{
			get{return this.isForCompensationFieldSpecified;}
			set{this.isForCompensationFieldSpecified = value;}
		}

		/// <remarks/>
		[XmlAttribute]
		public bool StartActivity
		{
			get{return this.startActivityField;}
			set{this.startActivityField = value;}
		}

		/// <summary>
		/// Pairs with StartActivity in the same way, so the attribute appears only when the flag is
		/// set.
		/// </summary>
		[XmlIgnore()]
		public bool StartActivitySpecified
		{
			get{return this.startActivityFieldSpecified;}
			set{this.startActivityFieldSpecified = value;}
		}

		/// <remarks/>
		[XmlAttribute]
		[DefaultValue(ActivityStatus.None)]
		public ActivityStatus Status
		{
			get{return this.statusField;}
			set{this.statusField = value;}
		}

		[XmlIgnore()]
		public bool StartMode1Specified
		{
			get{return this.startMode1FieldSpecified;}
			set{this.startMode1FieldSpecified = value;}
		}

		[XmlIgnore()]
		public bool FinishMode1Specified
		{
			get{return this.finishMode1FieldSpecified;}
			set{this.finishMode1FieldSpecified = value;}
		}

		/// <remarks/>
		[XmlAttribute(DataType = "integer")]
		[DefaultValue("1")]
		public string StartQuantity
		{
			get{return this.startQuantityField;}
			set{this.startQuantityField = value;}
		}

		/// <remarks/>
		[XmlAttribute(DataType = "integer")]
		[DefaultValue("1")]
		public string CompletionQuantity
		{
			get{return this.completionQuantityField;}
			set{this.completionQuantityField = value;}
		}

		/// <remarks/>
		[XmlAttribute]
		[DefaultValue(false)]
		public bool IsATransaction
		{
			get{return this.isATransactionField;}
			set{this.isATransactionField = value;}
		}
		[XmlIgnore]
		public Type StartModeType
		{
			get
			{
				// An activity with no StartMode counts as Manual; otherwise the type of the mode's
				// Item is returned. Execute compares these types with Automatic.
				Type modeType = typeof(Manual);
				if (StartMode == null)
				{
					return modeType;
				}
				else
				{
					return StartMode.Item.GetType();
				}
			}
		}
		[XmlIgnore]
		public Type FinishModeType
		{
			get
			{
				// Same rule as StartModeType, applied to FinishMode.
				Type modeType = typeof(Manual);
				if (FinishMode == null)
				{
					return modeType;
				}
				else
				{
					return FinishMode.Item.GetType();
				}
			}
		}
		public string ParticipantName
		{
			get { return this.participantName; }
			set { this.participantName = value;}
		}
		[XmlIgnore]
		public Participant Participant
		{
			get
			{
				// Resolved once from the Performer value, or, with no Performer, from the
				// JaWE_GRAPH_PARTICIPANT_ID extended attribute, through the owner process's
				// participant list. The Participant's Owner is set to this activity, and the
				// result is cached for later reads.
				if (this.participant == null)
				{
					if (this.Performer != null)
					{
						this.participant = Owner.Participants.GetParticipantById(this.Performer.Value);
					}
					else
					{
						this.participant = Owner.Participants.GetParticipantById(this.ExtendedAttributes["JaWE_GRAPH_PARTICIPANT_ID"].Value);
					}
					this.participant.Owner = this;
				}
				return this.participant;
			}
			set
			{
				this.participant = value;
			}
		}

		[XmlIgnore]
		public virtual Participants Participants
		{
			get
			{
				// The participant list is filled only while it is empty; whatever it holds
				// afterwards is returned unchanged on every later call.
				if (this.Participant.Participants.Count == 0)
				{
					// For an OtherWise transition, the participants are those who handled this
					// activity before: its first instance row gives a sequence id, and every row
					// of that sequence adds its participant.
					if (Orientation == TransitionOrientation.OtherWise)
					{
						DataRow[] details = null;
						if (LevelCode == null)
						{
							// Without a level code, rows from any nesting level match; inside a
							// block the level code restricts the search to that block's copy.
							details = Owner.WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityId='" + this.Id + "'");
						}
						else
						{
							details = Owner.WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityLevelCode='" + LevelCode + "' And ActivityId='" + this.Id + "'");
						}
						if (details.Length > 0)
						{
							Guid parentActivityId = new Guid(details[0]["ActivitySequenceId"].ToString());
							foreach (ProcessActivityInstanceRow dr in (ProcessActivityInstanceRow[])Owner.WorkflowProcessInstance.ProcessActivityInstance.Select("ActivitySequenceId='" + parentActivityId.ToString() + "'"))
							{
								Participant p = new Participant();
								// The placeholder SystemParticipant rows written for block
								// activities are never copied into the list.
								if (dr.PartId != "SystemParticipant")
								{
									p.Id = dr.PartId;
									p.Name = dr.PartName;
									p.OwnerOrgId = dr.PartOrganizationId;
									p.OwnerOrgName = dr.PartOrganizationName;

									this.Participant.Participants.Add(p);
								}
							}
						}
					}
					// Runs whether or not the OtherWise lookup found rows, so handlers fill in
					// only when nothing else produced participants.
					if (this.Participant.Participants.Count == 0)
					{
						if (LookForParticipants != null)
						{
							LookForParticipants(this, this.Participant);
						}
					}
				}
				return this.Participant.Participants;
			}
		}

		/// <summary>
		/// Writes one Arriving row per participant, all under a single new sequence id. With no
		/// StartMode or a Manual one, the participants come from the owner's ParticipantChoice
		/// entry whose key has this Id; otherwise they come from Participants.
		/// </summary>
		private void SetStartActivity()
		{
			Participants prs = null;
			if (StartMode == null || StartMode.Item.GetType() == typeof(Manual))
			{
				foreach (KeyValuePair<Activity, Participants> pair in Owner.ParticipantChoice as Dictionary<Activity, Participants>)
				{
					if (pair.Key.Id == this.Id)
					{
						prs = pair.Value;
						break;
					}
				}
			}
			else
			{
				prs = this.Participants;
			}

			// One sequence id for all rows, so CanEnd and End later treat the participants' rows
			// as one group.
			String activitySequenceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
			String activityInstanceId;
			DateTime receiveTime = DateTime.Now;

			foreach (Participant p in prs as Participants)
			{
				// Every participant gets a distinct instance id; after the loop the properties
				// hold the ids of the last participant's row.
				activityInstanceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
				ProcessActivityInstanceRow activityRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.NewProcessActivityInstanceRow();
				activityRow.ActivityId = this.Id;
				activityRow.ActivityName = this.Name;
				activityRow.ParticipantName = this.Participant.Name;
				activityRow.ProcessInstanceId = ((WorkflowProcessInstanceRow)Owner.WorkflowProcessInstance.WorkflowProcessInstance.Rows[0]).ProcessInstanceId;
				activityRow.ActivityInstanceId = System.Convert.ToString(activityInstanceId);
				activityRow.ActivitySequenceId = System.Convert.ToString(activitySequenceId);
				// Links the new rows to the activity that is running now, whose row
				// SetWorkflowBase also reads.
				activityRow.ParentInstanceId = Owner.RunningActivity.ActivityInstanceId;
				activityRow.ActivityStatus = Convert.ToInt32(ActivityStatus.Arriving);
				activityRow.PartId = p.Id;
				activityRow.PartName = p.Name;
				if (!string.IsNullOrEmpty(p.OwnerOrgId))
				{
					activityRow.PartOrganizationId = p.OwnerOrgId;
					activityRow.PartOrganizationName = p.OwnerOrgName;
				}
				SetWorkflowBase(activityRow, p);

				// The ActivityType extended attribute is copied when present; otherwise the row is
				// marked as an Implementation.
				string ActivityType = GetExtendedAttributeValue("ActivityType");
				if (!string.IsNullOrEmpty(ActivityType))
				{
					activityRow.ActivityType = ActivityType;
				}
				else
				{
					activityRow.ActivityType = XPDL.Common.ActivityType.Implementation.ToString();
				}
				// Only activities inside an activity set carry a level code and set ids on their
				// rows, which the level-code filters in CanStart and CanEnd depend on.
				if (this.ActivitySetOwner != null)
				{
					activityRow.ActivityLevelCode = this.LevelCode;
					activityRow.ActivitySetId = this.ActivitySetOwner.Id;
					activityRow.ActivitySetInstanceId = this.ActivitySetOwner.ActivitySetInstanceId;
				}

				activityRow.ReceiveDateTime = receiveTime;
				Owner.WorkflowProcessInstance.ProcessActivityInstance.AddProcessActivityInstanceRow(activityRow);

				this.ActivitySequenceId = activitySequenceId;
				this.ActivityInstanceId = activityInstanceId;

				if (OnActivityInstanceStart != null)
				{
					WfEventArgs e = new WfEventArgs();
                    e.ActivityDataRow = activityRow;

					e.Participant = p;
					OnActivityInstanceStart(this, e);
				}
			}

			if (OnParticipantReceive != null)
			{
				OnParticipantReceive(this, prs);
			}
		}
		/// <summary>
		/// Starts a block: writes one Processing row for the block under SystemParticipant, then
		/// one Arriving row of the set's start activity per participant. Each child row stores the
		/// block row's instance id as both parent and ActivitySetInstanceId, which is how CanEnd
		/// finds the children.
		/// </summary>
		private void SetBlockStartActivity(ActivitySet activitySet)
		{
			ProcessActivityInstanceRow activityRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.NewProcessActivityInstanceRow();

			String activityInstanceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
			String activitySequenceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();

			activityRow.ActivityId = this.Id;
			activityRow.ActivityName = this.Name;
			activityRow.ParticipantName = this.Participant.Name;
			activityRow.ProcessInstanceId = ((WorkflowProcessInstanceRow)Owner.WorkflowProcessInstance.WorkflowProcessInstance.Rows[0]).ProcessInstanceId;
			activityRow.ActivityInstanceId = activityInstanceId;
			activityRow.ActivitySequenceId = activitySequenceId;
			activityRow.ParentInstanceId = Owner.RunningActivity.ActivityInstanceId;
			activityRow.ActivityType = Belbeto.XPDL.Common.ActivityType.BlockActivity.ToString();
			// Set ids and level code come from the running activity, not from this block, so the
			// block row sits at its caller's nesting level.
			if (Owner.RunningActivity.ActivitySetOwner != null)
			{
				activityRow.ActivitySetId = Owner.RunningActivity.ActivitySetOwner.Id;
				activityRow.ActivitySetInstanceId = Owner.RunningActivity.ActivitySetOwner.ActivitySetInstanceId;
				activityRow.ActivityLevelCode = Owner.RunningActivity.LevelCode;
			}
			activityRow.ActivityStatus = Convert.ToInt32(ActivityStatus.Processing);
			activityRow.PartId = "SystemParticipant";
			activityRow.PartName = "SystemParticipant";
			activityRow.ReceiveDateTime = DateTime.Now;
			SetWorkflowBase(activityRow, null);
			Owner.WorkflowProcessInstance.ProcessActivityInstance.AddProcessActivityInstanceRow(activityRow);
			this.ActivityInstanceId = activityInstanceId;

			if (OnActivityInstanceStart != null)
			{
				WfEventArgs e = new WfEventArgs();
				e.Participant = new Participant() { Id = "SystemParticipant", Name = "SystemParticipant" };
				OnActivityInstanceStart(this, e);
			}

			// Participants are chosen exactly as in SetStartActivity.
			Participants prs = null;
			if (StartMode == null || StartMode.Item.GetType() == typeof(Manual))
			{
				foreach (KeyValuePair<Activity, Participants> pair in Owner.ParticipantChoice as Dictionary<Activity, Participants>)
				{
					if (pair.Key.Id == this.Id)
					{
						prs = pair.Value;
						break;
					}
				}
			}
			else
			{
				prs = this.Participants;
			}

			Activity actStart = activitySet.GetStartActivity();
			int index = 0;
			string levelCode = string.Empty;
			DateTime receiveTime = DateTime.Now;
			Dictionary<string, object[]> keyParticipantScope = new Dictionary<string, object[]>();
			// The level code is the block's own level code plus a two-digit index; for example,
			// LevelCode "01" and index 0 give "0100".
			foreach (Participant p in prs as Participants)
			{
				if (string.IsNullOrEmpty(LevelCode))
				{
					levelCode = string.Format("{0:00}", index);
				}
				else
					levelCode = LevelCode + string.Format("{0:00}", index);

				activityInstanceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
				activitySequenceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
				// With User splitting, each participant gets its own sequence and level code:
				// "00", "01", "02" for three participants.
				if (BlockSplitBy == Belbeto.XPDL.Common.BlockActivitySplitBy.User)
				{
					index++;
				}
				else if (BlockSplitBy == Belbeto.XPDL.Common.BlockActivitySplitBy.OwnerOrgId)
				{
					string orgKey = p.OwnerOrgId ?? string.Empty;
					if (keyParticipantScope.ContainsKey(orgKey))
					{
						object[] objs = keyParticipantScope[orgKey];
						activitySequenceId = System.Convert.ToString(objs[0]).ToUpper();
						levelCode = objs[1].ToString();
					}
					else
					{
						keyParticipantScope.Add(orgKey, new object[] { activitySequenceId, levelCode });
						index++;
					}

				}
				else if (BlockSplitBy == Belbeto.XPDL.Common.BlockActivitySplitBy.Group)
				{
					if (p.GroupCode == null) p.GroupCode = string.Empty;
					if (keyParticipantScope.ContainsKey(p.GroupCode))
					{
						object[] objs = keyParticipantScope[p.GroupCode];
						activitySequenceId = System.Convert.ToString(objs[0]).ToUpper();
						levelCode = objs[1].ToString();
					}
					else
					{
						keyParticipantScope.Add(p.GroupCode, new object[] { activitySequenceId, levelCode });
						index++;
					}
				}
				// For any other split value, the index never moves, so every participant gets the
				// same level code but a separate sequence id.
				ProcessActivityInstanceRow processActivityRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.NewProcessActivityInstanceRow();
				processActivityRow.ActivityId = actStart.Id;
				processActivityRow.ActivityLevelCode = levelCode;
				processActivityRow.ActivityName = actStart.Name;
				processActivityRow.ParticipantName = actStart.Participant.Name;
				processActivityRow.ActivityType = ActivityType.Implementation.ToString();
				processActivityRow.ActivitySetId = activitySet.Id;
				processActivityRow.ActivitySetInstanceId = this.ActivityInstanceId;
				processActivityRow.ProcessInstanceId = ((WorkflowProcessInstanceRow)Owner.WorkflowProcessInstance.WorkflowProcessInstance.Rows[0]).ProcessInstanceId;
				processActivityRow.ActivityInstanceId = activityInstanceId;
				processActivityRow.ActivitySequenceId = activitySequenceId;
				processActivityRow.ParentInstanceId = this.ActivityInstanceId;
				processActivityRow.ActivityStatus = Convert.ToInt32(ActivityStatus.Arriving);
				processActivityRow.PartId = p.Id;
				processActivityRow.PartName = p.Name;
				processActivityRow.PartOrganizationId = p.OwnerOrgId;
				processActivityRow.PartOrganizationName = p.OwnerOrgName;
				processActivityRow.ReceiveDateTime = receiveTime;
				SetWorkflowBase(processActivityRow, p);
				Owner.WorkflowProcessInstance.ProcessActivityInstance.AddProcessActivityInstanceRow(processActivityRow);

				if (OnActivityInstanceStart != null)
				{
					WfEventArgs e = new WfEventArgs();
					e.Participant = p;
					e.ActivityDataRow = processActivityRow;
					// Handlers receive a separate Activity describing the child row, not this
					// block, so they see the start activity's id and the child row's ids.
					OnActivityInstanceStart(new Activity() { Id = actStart.Id, Name = actStart.Name, ActivityInstanceId = activityInstanceId, ActivitySequenceId = activitySequenceId }, e);
				}
			}


			if (OnParticipantReceive != null)
			{
				OnParticipantReceive(this, prs);
			}
		}
		/// <summary>
		/// Writes a single Processing row for the owner's current participant and stores its ids on
		/// this activity; Start then hands the subflow to the owner.
		/// </summary>
		private void SetSubFlowStartActivity()
		{
			String activityInstanceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
			String activitySequenceId = System.Convert.ToString(System.Guid.NewGuid()).ToUpper();
			Participants prs = null;
			foreach (KeyValuePair<Activity, Participants> pair in Owner.ParticipantChoice as ParticipantChoice)
			{
				if (pair.Key.Id == this.Id)
				{
					prs = pair.Value;
					break;
				}
			}
			ProcessActivityInstanceRow activityRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.NewProcessActivityInstanceRow();
			activityRow.ActivityId = this.Id;
			activityRow.ActivityName = this.Name;
			activityRow.ParticipantName = this.Participant.Name;
			activityRow.ProcessInstanceId = ((WorkflowProcessInstanceRow)Owner.WorkflowProcessInstance.WorkflowProcessInstance.Rows[0]).ProcessInstanceId;
			activityRow.ActivityInstanceId = activityInstanceId;
			activityRow.ActivitySequenceId = activitySequenceId;
			activityRow.ActivityStatus = Convert.ToInt32(ActivityStatus.Processing);
			activityRow.PartId = Owner.CurrentParticipant.Id;
			activityRow.PartName = Owner.CurrentParticipant.Name;
			activityRow.PartOrganizationId = Owner.CurrentParticipant.OwnerOrgId;
			activityRow.PartOrganizationName = Owner.CurrentParticipant.OwnerOrgName;
			activityRow.ReceiveDateTime = System.DateTime.Now;
			Owner.WorkflowProcessInstance.ProcessActivityInstance.AddProcessActivityInstanceRow(activityRow);

			this.ActivityInstanceId = activityInstanceId;
			this.ActivitySequenceId = activitySequenceId;
		}
		/// <summary>
		/// Sets the row's BaseOrganizationId from the participant scope: UserScope copies it from
		/// the running activity's row, UnitScope prefers an entry in the owner's BaseOrganizations
		/// keyed by this activity's Name and falls back to the participant's PosUnitId, and
		/// ProjectScope falls back to the running row. Other scopes leave the field unset.
		/// </summary>
		private void SetWorkflowBase(ProcessActivityInstanceRow activityRow, Participant participant)
		{
			ProcessActivityInstanceRow runningRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(Owner.RunningActivity.ActivityInstanceId);
			switch (this.Participant.Scope)
			{
				case ParticipantScope.UserScope:
					// The DataRow null check keeps a null organisation from being copied.
					if (!runningRow.IsBaseOrganizationIdNull())
					{
						activityRow.BaseOrganizationId = runningRow.BaseOrganizationId;
					}
					break;
				case ParticipantScope.UnitScope:
					if (Owner.BaseOrganizations != null && Owner.BaseOrganizations.ContainsKey(this.Name))
					{
						activityRow.BaseOrganizationId = Owner.BaseOrganizations[this.Name];
					}
					else if (participant != null)
					{
						activityRow.BaseOrganizationId = participant.PosUnitId;
					}
					break;
				case ParticipantScope.ProjectScope:
					// As in the unit scope branch, BaseOrganizations may be null here.
					if (Owner.BaseOrganizations != null && Owner.BaseOrganizations.ContainsKey(this.Name))
					{
						activityRow.BaseOrganizationId = Owner.BaseOrganizations[this.Name];
					}
					else
					{
						activityRow.BaseOrganizationId = runningRow.BaseOrganizationId;
					}
					break;
				default:
					break;

			}
		}
		/// <summary>
		/// Decides whether a join lets this activity start. Only the first TransitionRestriction is
		/// consulted; an activity without one, or without a Join, always starts.
		/// </summary>
		public virtual bool CanStart(XPDLBaseElement.DataFields e)
		{
			if (this.TransitionRestrictions == null ||
				this.TransitionRestrictions.TransitionRestriction[0].Join == null)
				return true;
			JoinType joinType = this.TransitionRestrictions.TransitionRestriction[0].Join.Type;
			Activities joinActivities = Owner.GetJoinActivities(this);
			ProcessActivityInstanceDataTable activityInst = Owner.WorkflowProcessInstance.ProcessActivityInstance;
			string arrivingState;
			string progressState;
			string completedState;
			// Status values are turned into their integer text to build DataTable filter
			// expressions.
			arrivingState = ((int)ActivityStatus.Arriving).ToString();
			progressState = ((int)ActivityStatus.Processing).ToString();
			completedState = ((int)ActivityStatus.Completed).ToString();
			if (joinType == JoinType.XOR)
			{
				string activityType = GetExtendedAttributeValue("ActivityType");
				// Response activities pass an XOR join without further checks.
				if (activityType.Equals(ActivityType.Response.ToString()))
				{
					return true;
				}
				if (LevelCode == null)
				{
					// An XOR join blocks while a row of this activity, at the same level when
					// inside a block, is still Arriving, so a second arrival does not start while
					// one still waits.
					if (activityInst.Select("ActivityId='" + this.Id + "' and ActivityStatus=" + arrivingState).Length > 0)
						return false;
				}
				else
				{
					if (activityInst.Select("ActivityLevelCode='" + LevelCode + "' and ActivityId='" + this.Id + "' and ActivityStatus=" + arrivingState).Length > 0)
						return false;
				}
				return true;
			}
			if (joinType == JoinType.AND)
			{
                // An AND join requires every incoming activity to be finished: any Arriving or
                // Processing row of one of them blocks the start.
                Dictionary<string, object> keyJoinAndActivity = GetKeyJoinAndActivity();
				foreach (Activity activity in joinActivities)
				{
					DataRow[] actRows = null;
					DataRow[] joinRows = null;
					DateTime receiveTime;
					if (LevelCode == null)
					{
						if (activityInst.Select("ActivityId='" + activity.Id + "' and (ActivityStatus=" + arrivingState + " or ActivityStatus=" + progressState + ")").Length > 0)
							return false;
                        // When KeyJoinAndExist names a predecessor, for example "P:K1,K2", each
                        // listed activity that already has rows must have been received no later
                        // than some row of P; if P has no row received at or after the first row
                        // of K1, the join fails.
                        if (keyJoinAndActivity != null && keyJoinAndActivity.ContainsKey(activity.Id))
                        {
                            string[] actIds = keyJoinAndActivity[activity.Id].ToString().Split(new char[]{','});
                            bool isExist = false;
                            for (int index = 0; index < actIds.Length; index++)
                            {
                                string actId = actIds[index];
                                joinRows= activityInst.Select("ActivityId='" + actId + "'");
                                if (joinRows.Length > 0)
                                {
                                    if (joinRows.Length >= 1)
                                    {
                                        isExist = true;
                                        DateTime.TryParse(joinRows[0]["ReceiveDateTime"].ToString(), out receiveTime);
                                        if (activityInst.Select("ActivityId='" + activity.Id + "' And ReceiveDateTime>='" + receiveTime.ToString() + "'").Length == 0)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            // If none of the listed activities has any rows, the predecessor is
                            // skipped entirely, including the completed-row check below.
                            if (!isExist)
                            {
                                continue;
                            }
                        }
						actRows = activityInst.Select("ActivityId='" + activity.Id + "' and ActivityStatus=" + completedState);
					}
					else
					{
						if (activityInst.Select("ActivityLevelCode='" + LevelCode + "' and ActivityId='" + activity.Id + "' and (ActivityStatus=" + arrivingState + " or ActivityStatus=" + progressState + ")").Length > 0)
							return false;
                        if (keyJoinAndActivity != null && keyJoinAndActivity.ContainsKey(activity.Id))
                        {
                            string[] actIds = keyJoinAndActivity[activity.Id].ToString().Split(new char[]{','});
                            bool isExist = false;
                            for (int index = 0; index < actIds.Length; index++)
                            {
                                string actId = actIds[index];
                                joinRows = activityInst.Select("ActivityId='" + actId + "' And ActivityLevelCode='" + LevelCode+"'");
                                if (joinRows.Length > 0)
                                {
                                    if (joinRows.Length >= 1)
                                    {
                                        isExist = true;
                                        DateTime.TryParse(joinRows[0]["ReceiveDateTime"].ToString(), out receiveTime);
                                        if (activityInst.Select("ActivityId='" + activity.Id + "' And ActivityLevelCode='"+LevelCode+"' And ReceiveDateTime>='" + receiveTime.ToString() + "'").Length == 0)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                            if (!isExist)
                            {
                                continue;
                            }
                        }
						actRows = activityInst.Select("ActivityLevelCode='" + LevelCode + "' and ActivityId='" + activity.Id + "' and ActivityStatus=" + completedState);
					}

					// The completed row's ExtendedAttribute holds the participant-choice XML that
					// Execute stored. The join passes only when that XML names one of the join
					// activities or this activity; a row without XML is accepted.
					if (actRows != null && actRows.Length > 0)
					{
						string extendedAttribute = Convert.ToString(actRows[0]["ExtendedAttribute"]);
						if (extendedAttribute != string.Empty)
						{
							XmlDocument doc = new XmlDocument();
							doc.LoadXml(extendedAttribute);

							bool isExist = false;
							foreach (Activity actJoin in joinActivities as Activities)
							{
								if (doc.SelectNodes("//Activity[@ID='" + actJoin.Id + "']").Count > 0)
								{
									isExist = true;
									break;
								}
							}
							if (!isExist && doc.SelectNodes("//Activity[@ID='" + this.Id + "']").Count == 0)
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Dispatches on the type of Item: an Implementation writes ordinary or subflow rows, a
		/// BlockActivity starts its activity set, and other item types only raise OnStart.
		/// </summary>
		public virtual void Start(XPDLBaseElement.DataFields e)
		{
			// A null argument falls back to the owner's data fields, which OnStart and a subflow
			// then receive.
			if (e == null) e = this.owner.DataFields;
            Type currType = Item.GetType();
			if (this.ActivitySetOwner != null)
			{
				// Nested activities work on the process that owns their set; this must happen
				// before the row builders, which all go through Owner.
				Owner = this.ActivitySetOwner.Owner;
			}
            if (currType == typeof(Implementation))
            {
                Implementation item = (Implementation)Item;
                // Only the first entry of the implementation's Items is examined.
                if (item.Items[0].GetType() == typeof(No))
                {
                    SetStartActivity();
                }
                else if (item.Items[0].GetType() == typeof(SubFlow))
                {
                    // The subflow row is written before the subflow starts, and the subflow is
                    // told this activity's Id and the parent process.
                    SetSubFlowStartActivity();
                    SubFlow subFlow = (SubFlow)item.Items[0];
                    subFlow.StartActivityId = Id;
                    subFlow.ParentWorkflowProcess = Owner;
                    if (subFlow != null)
                    {
                        Owner.StartSubflow(subFlow, e);
                    }
                }
            }
            else if (currType == typeof(BlockActivity))
            {
                BlockActivity blockAct = (BlockActivity)Item;
                // The set is looked up by the block's BlockId and attached to this owner before
                // its start activity is read.
                ActivitySet set = Owner.ActivitySets.GetActivitySetById(blockAct.BlockId);
                set.SetActivityOwner();
                set.Owner = Owner;
                SetBlockStartActivity(set);
            }
			if (OnStart != null)
				this.OnStart(this, e);
		}

		/// <summary>
		/// Returns false when this activity, or any activity with an entry in the owner's
		/// ParticipantChoice, has ActivityType Response; a ParticipantChoice that is not a
		/// Dictionary counts as no choice and returns true.
		/// </summary>
		public bool CanExecute(XPDLBaseElement.DataFields e)
		{
			string activityType = GetExtendedAttributeValue("ActivityType");
			if (activityType.Equals(ActivityType.Response.ToString()))
			{
				return false;
			}
			Dictionary<Activity, Participants> activityInst = Owner.ParticipantChoice as Dictionary<Activity, Participants>;
			if (activityInst == null)
			{
				return true;
			}
			foreach (KeyValuePair<Activity, Participants> pair in activityInst)
			{
				activityType = Owner.FindActivity(pair.Key.Id).GetExtendedAttributeValue("ActivityType");
				if (activityType.Equals(ActivityType.Response.ToString()))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Closes the row of the owner's running activity and records who acted on it, then raises
		/// OnExecute with that row.
		/// </summary>
		public virtual void Execute(XPDLBaseElement.DataFields e)
		{
            if (e == null) e = this.owner.DataFields;
			Type currType = Item.GetType();
			IParticipant prcParticipant = Owner.CurrentParticipant;
			ProcessActivityInstanceRow processActivityRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(Owner.RunningActivity.ActivityInstanceId);
			// A block row stays Processing, because its children are still open; any other
			// activity is marked Completed with a finish time.
			if (currType == typeof(BlockActivity))
			{
				processActivityRow.ActivityStatus = Convert.ToInt32(ActivityStatus.Processing);
			}
			else
			{
				processActivityRow.ActivityStatus = Convert.ToInt32(ActivityStatus.Completed);
				processActivityRow.FinishDateTime = System.DateTime.Now;
			}
            if (Owner.ParticipantChoice != null)
            {
                // The choice XML is stored only when neither start nor finish mode is Automatic;
                // CanStart reads it back for AND joins.
                if (StartModeType != typeof(Automatic) && FinishModeType != typeof(Automatic))
                {
                    ParticipantChoice choice = (ParticipantChoice)Owner.ParticipantChoice;
                    processActivityRow.ExtendedAttribute = choice.GetXml().InnerXml;
                }
            }
            // Case-insensitive id comparison: when the acting user differs from the row's
            // participant and the row is not a system row, the user is recorded as deputy.
            if (!(string.Compare(prcParticipant.Id, processActivityRow.PartId, true) == 0) &&
				!(string.Compare(processActivityRow.PartId,"SystemParticipant",true)==0))
			{
				processActivityRow.DeputyId = prcParticipant.Id;
				processActivityRow.DeputyName = prcParticipant.Name;
			}
			if (OnExecute != null)
				OnExecute(this, processActivityRow);
		}
		/// <summary>
		/// A block can end only when no child row under its instance id is Arriving or Processing.
		/// Other activities ask OnCanEnd first, end at once for an Automatic response, and
		/// otherwise wait while any row of their sequence is still Arriving.
		/// </summary>
		public virtual bool CanEnd(XPDLBaseElement.DataFields e)
		{
			if (Item.GetType() == typeof(BlockActivity))
			{
				foreach (ProcessActivityInstanceRow dr in (ProcessActivityInstanceRow[])Owner.WorkflowProcessInstance.ProcessActivityInstance.Select("ActivitySetInstanceId='" + this.ActivityInstanceId.ToString() + "'"))
				{
					if (dr.ActivityStatus == Convert.ToInt32(ActivityStatus.Arriving) || dr.ActivityStatus == Convert.ToInt32(ActivityStatus.Processing))
					{
						return false;
					}
				}
				return true;
			}
			if (OnCanEnd != null)
			{
				ProcessActivityInstanceRow processActivityRow = Owner.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(Owner.RunningActivity.ActivityInstanceId);
				// A null answer from the handler falls through to the checks below instead of
				// deciding.
				bool? contains = OnCanEnd(this, processActivityRow);
				if (contains != null)
					return (bool)contains;
			}

			if (Response == XPDL.Standard.ResponseType.Automatic)
				return true;
			DataRow[] nextActivities = Owner.WorkflowProcessInstance.ProcessActivityInstance.Select("ActivitySequenceId='" + this.ActivitySequenceId.ToString() + "'");
			foreach (ProcessActivityInstanceRow dr in nextActivities as ProcessActivityInstanceRow[])
			{
				// Rows without a level code always count; rows with one count only when they match
				// this activity's level, so copies in other branches of a block are ignored.
				if (dr.IsActivityLevelCodeNull() || dr.ActivityLevelCode == LevelCode)
				{
					if (dr.ActivityStatus == Convert.ToInt32(ActivityStatus.Arriving))
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Closes every row of this activity's sequence: rows still Arriving become
		/// ProcessSystemComplete and Processing rows become Completed, both with a finish time;
		/// rows in any other status are left as they are.
		/// </summary>
		public virtual void End(XPDLBaseElement.DataFields e)
		{
            if (e == null) e = this.owner.DataFields;
			DataRow[] activityRows = Owner.WorkflowProcessInstance.ProcessActivityInstance.Select("ActivitySequenceId='" + this.ActivitySequenceId.ToString() + "'");
			foreach (ProcessActivityInstanceRow dr in activityRows as ProcessActivityInstanceRow[])
			{
				if (dr.ActivityStatus == Convert.ToInt32(ActivityStatus.Arriving))
				{
					dr.FinishDateTime = DateTime.Now;
					dr.ActivityStatus = Convert.ToInt32(ActivityStatus.ProcessSystemComplete);
				}
				else if (dr.ActivityStatus == Convert.ToInt32(ActivityStatus.Processing))
				{
					dr.FinishDateTime = DateTime.Now;
					dr.ActivityStatus = Convert.ToInt32(ActivityStatus.Completed);
				}
			}
			if (OnEnd != null)
				OnEnd(this, e);

		}
		#region IComparable Members

		/// <summary>
		/// Sorts by descending Priority. With this activity at 5 and the other at 2, 2.CompareTo(5)
		/// is negative, so this one comes first. A missing or non-numeric priority counts as 0,
		/// because parse failures are caught and ignored.
		/// </summary>
		public int CompareTo(object obj)
		{
			Activity actCompare = (Activity)obj;
			int priorityCompare = 0;
			try
			{
				if (!string.IsNullOrEmpty(actCompare.Priority?.Value))
				{
					priorityCompare = int.Parse(actCompare.Priority?.Value);
				}
			}
			catch
			{

			}

			int priority = 0;
			try
			{
				if (!string.IsNullOrEmpty(this.Priority?.Value))
				{
					priority = int.Parse(this.Priority?.Value);
				}
			}
			catch
			{

			}

			return priorityCompare.CompareTo(priority);
		}

		#endregion
	}
    #endregion
}
