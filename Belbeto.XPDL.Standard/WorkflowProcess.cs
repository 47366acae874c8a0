/*
 * Models one XPDL 1.0 workflow process definition and also drives it at run time. XmlSerializer
 * maps the parts of the definition (headers, activities, activity sets, transitions, data fields)
 * onto the members. Runtime state lives in DataFields entries that the System Data properties
 * read, mainly the WorkflowData tables under ProcessActivityData. Run walks activities
 * breadth-first: it executes and ends the current one, asks GetSplitActivities for the successors
 * picked by transition conditions or participant choice, starts them, and queues only the fully
 * automatic ones for the same pass. Start and end nodes come from extended attributes, and
 * activity callbacks are raised again through this class's events.
 */
namespace Belbeto.XPDL.Standard
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Belbeto.XPDL.Common;

    [Serializable]
    [XmlType(Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    [XmlRoot("WorkflowProcess", Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false)]
    public class WorkflowProcess : XPDLBaseElement
    {
        private ProcessHeader processHeaderField;
        private RedefinableHeader redefinableHeaderField;
        private FormalParameters formalParametersField;
        private InputSets inputSetsField;
        private OutputSets outputSetsField;
        private ActivitySets activitySetsField;
        private Activities activitiesField;
        private Transitions transitionsField;
        private Assignments assignmentsField;
        private PartnerLinks partnerLinksField;
        private Belbeto.XPDL.Standard.XPDLObject objectField;
        private object[] items1Field;
        private ProcessTypeAccessLevel accessLevelField;
        private ProcessTypeProcessType processType1Field;
        private ProcessTypeStatus statusField;
        private bool suppressJoinFailureField;
        private bool enableInstanceCompensationField;
        private bool adHocField;
        private ProcessTypeAdHocOrdering adHocOrderingField;
        private string adHocCompletionConditionField;
        private Applications applicationsField;
        private DataFields dataFieldsField;
        private Participants participantsField;
        /// <summary>
        /// Set only through SetPackageOwner; Owner exposes it read-only.
        /// </summary>
        private PackageType owner;
        private WorkflowProcess parent;
        /// <summary>
        /// The activity Run is processing right now. GetSplitActivities also reads it to decide
        /// whether participant choices apply.
        /// </summary>
        private Activity runningActivity;

        /// <summary>
        /// Run and the private forwarders below raise activity-level callbacks again through these
        /// events. Each forwarder checks for a subscriber first; the direct raise in StartSubflow
        /// does not.
        /// </summary>
        public event EventHandler OnStart;
        public event EventHandler OnSubflowStart;
        public event EventHandler OnSubflowEnd;
        public event EventHandler OnEnd;
        public event LookForParticipantHandler LookForParticipants;
        public event EventHandler ActivityStart;
        public event ParticipantReceiveHandler ParticipantReceive;
        public event ActivityInstanceStartHandler ActivityInstanceStart;
        public event ActivityExecuteHanlder ActivityExecute;
        public event ActivityEventHandler ActivityEnd;
        public event ActivityCanEndHandler ActivityCanEnd;
        public event ConditionEvalHandler ConditionEval;

        /// <summary>
        /// Sets the same defaults that the DefaultValue attributes declare, so XmlSerializer leaves
        /// those attributes out for an untouched process and reading one back leaves them
        /// unchanged. Participants, Activities and ActivitySets start empty and tied to this
        /// process. Transitions, DataFields and the other parts stay null until they are assigned
        /// or deserialized.
        /// </summary>
        public WorkflowProcess()
        {
            this.accessLevelField = ProcessTypeAccessLevel.PUBLIC;
            this.processType1Field = ProcessTypeProcessType.None;
            this.statusField = ProcessTypeStatus.None;
            this.suppressJoinFailureField = false;
            this.enableInstanceCompensationField = false;
            this.adHocField = false;
            this.adHocOrderingField = ProcessTypeAdHocOrdering.Parallel;
            this.participantsField = new Participants(this);
            this.Activities = new Activities(this);
            this.ActivitySets = new ActivitySets(this);
        }

        /// <summary>
        /// Deep-copies the whole object graph through an in-memory BinaryFormatter round trip, so
        /// every reachable type must be [Serializable]. Event backing fields are part of that
        /// graph, so subscribers are serialized too, and a subscriber that is not serializable
        /// makes Serialize throw. Position is reset to 0 so the bytes just written are read back.
        /// </summary>
        public WorkflowProcess Clone()
        {
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, this);
            stream.Position = 0L;
            return (WorkflowProcess) formatter.Deserialize(stream);
        }

        public ProcessHeader ProcessHeader
        {
            get
            {
                return this.processHeaderField;
            }
            set
            {
                this.processHeaderField = value;
            }
        }

        public RedefinableHeader RedefinableHeader
        {
            get
            {
                return this.redefinableHeaderField;
            }
            set
            {
                this.redefinableHeaderField = value;
            }
        }

        public FormalParameters FormalParameters
        {
            get
            {
                return this.formalParametersField;
            }
            set
            {
                this.formalParametersField = value;
            }
        }

        public InputSets InputSets
        {
            get
            {
                return this.inputSetsField;
            }
            set
            {
                this.inputSetsField = value;
            }
        }

        public OutputSets OutputSets
        {
            get
            {
                return this.outputSetsField;
            }
            set
            {
                this.outputSetsField = value;
            }
        }

        public ActivitySets ActivitySets
        {
            get
            {
                return this.activitySetsField;
            }
            set
            {
                this.activitySetsField = value;
            }
        }

        public Activities Activities
        {
            get
            {
                return this.activitiesField;
            }
            set
            {
                this.activitiesField = value;
            }
        }

        public Transitions Transitions
        {
            get
            {
                return this.transitionsField;
            }
            set
            {
                this.transitionsField = value;
            }
        }

        public Assignments Assignments
        {
            get
            {
                return this.assignmentsField;
            }
            set
            {
                this.assignmentsField = value;
            }
        }

        public PartnerLinks PartnerLinks
        {
            get
            {
                return this.partnerLinksField;
            }
            set
            {
                this.partnerLinksField = value;
            }
        }

        public Belbeto.XPDL.Standard.XPDLObject Object
        {
            get
            {
                return this.objectField;
            }
            set
            {
                this.objectField = value;
            }
        }

        /// <summary>
        /// Receives the Extensions element and any child element that no other member maps, and
        /// writes them back on serialization.
        /// </summary>
        [XmlElement("Extensions", typeof(object)),
        XmlAnyElement]
        public object[] Items1
        {
            get
            {
                return this.items1Field;
            }
            set
            {
                this.items1Field = value;
            }
        }

        [XmlAttribute,
        DefaultValue(ProcessTypeAccessLevel.PUBLIC)]
        public ProcessTypeAccessLevel AccessLevel
        {
            get
            {
                return this.accessLevelField;
            }
            set
            {
                this.accessLevelField = value;
            }
        }

        /// <summary>
        /// Serialized under the attribute name ProcessType, not the property name.
        /// </summary>
        [XmlAttribute("ProcessType"),
        DefaultValue(ProcessTypeProcessType.None)]
        public ProcessTypeProcessType ProcessType1
        {
            get
            {
                return this.processType1Field;
            }
            set
            {
                this.processType1Field = value;
            }
        }

        [XmlAttribute,
        DefaultValue(ProcessTypeStatus.None)]
        public ProcessTypeStatus Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        [DefaultValue(false),
        XmlAttribute]
        public bool SuppressJoinFailure
        {
            get
            {
                return this.suppressJoinFailureField;
            }
            set
            {
                this.suppressJoinFailureField = value;
            }
        }

        [DefaultValue(false),
        XmlAttribute]
        public bool EnableInstanceCompensation
        {
            get
            {
                return this.enableInstanceCompensationField;
            }
            set
            {
                this.enableInstanceCompensationField = value;
            }
        }

        [DefaultValue(false),
        XmlAttribute]
        public bool AdHoc
        {
            get
            {
                return this.adHocField;
            }
            set
            {
                this.adHocField = value;
            }
        }

        [DefaultValue(ProcessTypeAdHocOrdering.Parallel),
        XmlAttribute]
        public ProcessTypeAdHocOrdering AdHocOrdering
        {
            get
            {
                return this.adHocOrderingField;
            }
            set
            {
                this.adHocOrderingField = value;
            }
        }

        [XmlAttribute]
        public string AdHocCompletionCondition
        {
            get
            {
                return this.adHocCompletionConditionField;
            }
            set
            {
                this.adHocCompletionConditionField = value;
            }
        }

        public Applications Applications
        {
            get
            {
                return this.applicationsField;
            }
            set
            {
                this.applicationsField = value;
            }
        }

        public DataFields DataFields
        {
            get
            {
                return this.dataFieldsField;
            }
            set
            {
                this.dataFieldsField = value;
            }
        }

        public Participants Participants
        {
            get
            {
                return this.participantsField;
            }
            set
            {
                this.participantsField = value;
            }
        }

        public PackageType Owner
        {
            get
            {
                return this.owner;
            }
        }

        public WorkflowProcess Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public Activity RunningActivity
        {
            get
            {
                return this.runningActivity;
            }
            set
            {
                this.runningActivity = value;
            }
        }

        public string ProcessInstanceId { get; set; }

        #region Methods
        /// <summary>
        /// Searches the top-level Activities first, then each activity set in order. It returns the
        /// first exact, case-sensitive Id match, or null when no activity has that id. A top-level
        /// activity therefore wins over a set activity with the same id.
        /// </summary>
        public Activity FindActivity(string activityId)
        {
            foreach (Activity activity in this.Activities)
            {
                if (activity.Id.Equals(activityId))
                {
                    return activity;
                }
            }
            foreach (ActivitySet set in this.ActivitySets)
            {
                foreach (Activity activity2 in set.Activities)
                {
                    if (activity2.Id.Equals(activityId))
                    {
                        return activity2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A top-level activity passes an empty set id, which the three-argument overload treats
        /// like null. OTHERWISE and EXCEPTION transitions are left out because withNormalTran is
        /// true.
        /// </summary>
        public Activities GetJoinActivities(Activity activity)
        {
            string activitySetId = (activity.ActivitySetOwner == null) ? string.Empty : activity.ActivitySetOwner.Id;
            return this.GetJoinActivities(activitySetId, activity.Id, true);
        }

        /// <summary>
        /// With no set id, the three-argument overload looks at the top-level Activities first and
        /// then searches the activity sets for the id.
        /// </summary>
        public Activities GetJoinActivities(string activityId)
        {
            return this.GetJoinActivities(null, activityId, true);
        }

        /// <summary>
        /// Returns the source activities of the transitions that lead into activityId, read from
        /// the transition list of the scope that owns it. With withNormalTran true, only
        /// unconditioned or CONDITION transitions count; with false, every incoming transition
        /// counts, OTHERWISE and EXCEPTION included. Example: transitions A→X (no condition) and
        /// B→X (OTHERWISE) give [A] with true and [A, B] with false.
        /// </summary>
        public Activities GetJoinActivities(string activitySetId, string activityId, bool withNormalTran)
        {
            Activities activities = new Activities(this);
            Transitions transitions = null;
            // Without a set id, the scope is found by lookup. It is top-level when the top-level
            // indexer knows the id; otherwise it is the first activity set that contains the id,
            // and that set's id is adopted so the sources below are read from that set.
            if (string.IsNullOrEmpty(activitySetId))
            {
                if (this.Activities[activityId] == null)
                {
                    foreach (ActivitySet set in this.ActivitySets)
                    {
                        if (set.Activities[activityId] != null)
                        {
                            transitions = set.Transitions;
                            activitySetId = set.Id;
                            activities.ActivitySetOwner = set;
                            break;
                        }
                    }
                }
                else
                {
                    transitions = this.Transitions;
                }
            }
            else
            {
                // A given set id is taken as the scope as is; the top-level list is not consulted.
                transitions = this.ActivitySets[activitySetId].Transitions;
                activities.ActivitySetOwner = this.ActivitySets[activitySetId];
            }
            foreach (Transition transition in transitions)
            {
                if (transition.To == activityId)
                {
                    if ((!withNormalTran || (transition.Condition == null)) || (transition.Condition.Type == ConditionType.CONDITION))
                    {
                        if (string.IsNullOrEmpty(activitySetId))
                        {
                            // In this branch the transitions are top-level, so sources are read
                            // from the top-level Activities. An unknown source id resolves to
                            // whatever the indexer returns for an unknown id.
                            activities.Add(this.Activities[transition.From]);
                        }
                        else
                        {
                            activities.Add(this.ActivitySets[activitySetId].Activities[transition.From]);
                        }
                    }
                }
            }
            return activities;
        }

        public Activities GetSplitActivities(Activity activity)
        {
            string activitySetId = (activity.ActivitySetOwner == null) ? string.Empty : activity.ActivitySetOwner.Id;
 
            return this.GetSplitActivities(activitySetId, activity.Id);
        }

        public Activities GetSplitActivities(string activityId)
        {
            return this.GetSplitActivities(null, activityId);
        }

        /// <summary>
        /// Collects the activities that follow activityId along its outgoing transitions and
        /// prepares each one for starting: owner, level code, participant name, display data,
        /// orientation and priority. Transitions come from the top-level list or from the named
        /// activity set, and the result carries the source's set owner. Activities.Sort runs before
        /// returning, so insertion order matters only as the input to that sort.
        /// </summary>
        public Activities GetSplitActivities(string activitySetId, string activityId)
        {
            Activities activities = new Activities(this);
            Activity item = null;
            Activity activity = null;
            Activity activity2 = null;
            Transitions transitions = null;
            if (string.IsNullOrEmpty(activitySetId))
            {
                item = this.Activities[activityId];
                transitions = this.Transitions;
            }
            else
            {
                item = this.ActivitySets[activitySetId].Activities[activityId];
                transitions = this.ActivitySets[activitySetId].Transitions;
                activities.ActivitySetOwner = item.ActivitySetOwner;
            }
            foreach (Transition transition in transitions)
            {
                if (transition.From == activityId)
                {
                    bool chosen = false;
                    // Participant choice applies while Run is active and the source finishes
                    // manually or has no FinishMode. ParticipantChoice must then be a non-empty
                    // Dictionary<Activity, Participants>; otherwise break ends the whole scan and
                    // keeps only the targets already added. A transition is kept only when some
                    // key's Id equals its target, and its condition is then not evaluated.
                    if ((RunningActivity != null) && ((item.FinishMode == null) || (item.FinishMode.Item.GetType() == typeof(Manual))))
                    {
                        if (!(this.ParticipantChoice is Dictionary<Activity, Participants>))
                            break;
                        var choices = this.ParticipantChoice as Dictionary<Activity, Participants>;
                        if (choices == null || choices.Count <= 0) break;
                        foreach (KeyValuePair<Activity, Participants> kvp in choices)
                        {
                            if (kvp.Key.Id == transition.To)
                            {
                                chosen = true;
                                break;
                            }
                        }
                        if (!chosen)
                            continue;
                    }
                    // Without a participant choice, a source whose first transition restriction is
                    // an XOR split drops the transitions that fail CheckTransition. With any other
                    // split, or no restriction, every outgoing transition is kept whatever its
                    // condition.
                    if (!chosen && ((item.TransitionRestrictions != null) && (item.TransitionRestrictions.TransitionRestriction[0].Split != null)) && ((item.TransitionRestrictions.TransitionRestriction[0].Split.Type == TransitionRestrictionTypeSplitType.XOR) && !this.CheckTransition(transition)))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(activitySetId))
                    {
                        activity = this.Activities[transition.To];
                    }
                    else
                    {
                        activity = this.ActivitySets[activitySetId].Activities[transition.To];
                        // Targets inside a set inherit the source's LevelCode.
                        activity.LevelCode = item.LevelCode;
                    }
                    if (activity.Owner == null)
                    {
                        activity.Owner = this;
                    }
                    // These values are written onto the resolved target activity itself, before
                    // the condition type decides whether it is returned.
                    activity.ParticipantName = activity.Participant.Name;
                    activity.ProcessType = transition.ProcessType;
                    activity.ShowText = transition.ShowText;

                    // Placement by condition type, before sorting: a normal target goes to the
                    // front with Normal orientation; an end target gets priority "-10" and is held
                    // back to be appended last; OTHERWISE and EXCEPTION targets get OtherWise
                    // orientation and priority "-1" and go to the back. Example: A→B (no
                    // condition), A→C (OTHERWISE) and A→E (no condition, E an end node) give [B,
                    // C, E] before Sort.
                    if ((transition.Condition == null) || (transition.Condition.Type == ConditionType.CONDITION))
                    {
                        bool isEnd = false;
                        if (string.IsNullOrEmpty(activitySetId))
                        {
                            isEnd = this.IsEndActivity(activity);
                        }
                        else
                        {
                            // Inside a set, the set's own IsEndActivity decides end status, not
                            // the process-level attributes.
                            isEnd = this.ActivitySets[activitySetId].IsEndActivity(activity.Id);
                        }
                        if (isEnd)
                        {
                            activity.Priority = new Priority();
                            activity.Priority.Value = "-10";
                            // Only one end target is held. If several transitions lead to end
                            // activities, the last one seen is the one appended.
                            activity2 = activity;
                        }
                        else
                        {
                            activity.Orientation = TransitionOrientation.Normal;
                            activities.Insert(0, activity);
                        }
                    }
                    else if ((transition.Condition.Type == ConditionType.OTHERWISE) || (transition.Condition.Type == ConditionType.EXCEPTION))
                    {
                        activity.Orientation = TransitionOrientation.OtherWise;
                        activity.Priority = new Priority();
                        activity.Priority.Value = "-1";
                        activities.Add(activity);
                    }
                }
            }
            if (activity2 != null)
            {
                activities.Add(activity2);
            }
            activities.Sort();
            return activities;
        }

        /// <summary>
        /// Decides whether a conditioned transition may be taken. A transition with no condition
        /// always passes. A UserConfirm condition is answered by the ConditionEval subscriber
        /// through its out argument, and it passes when nobody subscribes. Every other condition
        /// goes to Condition.Eval with BusinessData and the instance's ActivityInstanceExtend data,
        /// so DataFields must hold those entries.
        /// </summary>
        public bool CheckTransition(Transition tran)
        {
            if (tran.Condition == null) return true;
            if (tran.ConditionSourceType == ConditionSourceType.UserConfirm)
            {
                bool eval = true;
                if (ConditionEval != null)
                    ConditionEval(this, tran, out eval);
                return eval;
            }
            return tran.Condition.Eval(tran, BusinessData, WorkflowProcessInstance.ActivityInstanceExtend);
        }

        /// <summary>
        /// Moves the process forward from activity in one call, breadth-first. Each dequeued
        /// activity becomes RunningActivity and is set Active; if CanExecute allows, it is
        /// executed, asked CanEnd, ended and marked Completed. Its successors from
        /// GetSplitActivities are then started where CanStart allows. Only those with Automatic
        /// start and finish modes are queued to run in this same call; the rest stay started and
        /// wait for a later Run. The loop stops when the queue empties or an end activity is
        /// reached.
        /// </summary>
        public ResultMultiple Run(Activity activity)
        {
            Activity item;
            ResultMultiple multiple = new ResultMultiple();
            Stack stack = new Stack();
            Queue queue = new Queue();
            try
            {
                queue.Enqueue(activity);
                while (queue.Count > 0)
                {
                    this.RunningActivity = queue.Dequeue() as Activity;
                    this.RunningActivity.Status = ActivityStatus.Active;
                    // When CanExecute refuses, executing and ending are skipped, but control still
                    // falls through to starting the successors below.
                    if (this.RunningActivity.CanExecute(this.DataFields))
                    {
                        // Handlers are attached only around the single call that raises the event,
                        // so this process forwards callbacks only for the running activity.
                        this.RunningActivity.OnExecute += RunningActivity_OnExecute;
                        this.RunningActivity.Execute(this.DataFields);
                        this.RunningActivity.OnExecute -= RunningActivity_OnExecute;
                        this.RunningActivity.OnCanEnd += RunningActivity_OnCanEnd; ;

                        //完成活动前新增判断
                        if (!this.RunningActivity.CanEnd(this.DataFields))
                        {
                            // A refused CanEnd leaves the activity Active and queues none of its
                            // successors; the loop goes on with whatever else is queued.
                            continue;
                        }

                        this.RunningActivity.OnCanEnd -= RunningActivity_OnCanEnd; ;

                        this.RunningActivity.OnEnd += RunningActivity_OnEnd;
                        this.RunningActivity.End(this.DataFields);
                        this.RunningActivity.OnEnd -= RunningActivity_OnEnd;

                        this.RunningActivity.Status = ActivityStatus.Completed;
                        // The last activity of an activity set hands control back to the block
                        // activity that references the set.
                        if (this.RunningActivity.ActivitySetOwner != null )
                        {
                            if (this.RunningActivity.ActivitySetOwner.IsEndActivity(this.RunningActivity.Id))
                            {
                                // The block activity is rebuilt from the instance tables. Its
                                // instance id is the set's instance id, and its sequence id comes
                                // from that instance row. When the row belongs to an enclosing
                                // set, that set's instance id, owner and level code are restored
                                // as well. Enqueuing it and skipping the successor step lets the
                                // block activity run next and carry on the outer flow.
                                Activity followingActivity = GetBlockActivity(RunningActivity.ActivitySetOwner.Id);
                                followingActivity.Owner = this;
                                followingActivity.ActivityInstanceId = RunningActivity.ActivitySetOwner.ActivitySetInstanceId;
                                WorkflowData.ProcessActivityInstanceRow prow = WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(followingActivity.ActivityInstanceId);
                                followingActivity.ActivitySequenceId = prow.ActivitySequenceId;
                                if (!prow.IsActivitySetInstanceIdNull())
                                {
                                    ActivitySet followingTargetActivitySet = this.ActivitySets[prow.ActivitySetId];
                                    followingTargetActivitySet.ActivitySetInstanceId = prow.ActivitySetInstanceId;
                                    followingActivity.ActivitySetOwner = followingTargetActivitySet;
                                    followingActivity.LevelCode = prow.ActivityLevelCode;
                                }
                                queue.Enqueue(followingActivity);
                                continue;
                            }
                        }
                        else  if (this.IsEndActivity(this.RunningActivity))
                        {
                            // A sub-flow instance, one with a parent process id, only raises
                            // OnSubflowEnd. Marking the instance finished is left to the host. The
                            // top-level flow is completed by End before OnEnd fires. Either event
                            // is skipped when nothing is subscribed to it.
                            if (!this.WorkflowProcessInstance.WorkflowProcessInstance[0].IsParentProcessInstanceIdNull())
                            {
                                if (this.OnSubflowEnd != null)
                                    this.OnSubflowEnd(this, this.DataFields);
                                return multiple;
                            }
                            this.End();
                            if (this.OnEnd != null)
                                this.OnEnd(this, this.DataFields);
                            return multiple;
                        }
                    }
                    // Successors inherit the running activity's LevelCode and set owner. A
                    // successor that fails CanStart is neither started nor queued.
                    foreach (Activity set2 in this.GetSplitActivities(this.RunningActivity))
                    {
                        item = set2;
                        item.LevelCode = this.RunningActivity.LevelCode;
                        if (item.CanStart(this.DataFields))
                        {
                            stack.Push(item);
                            item.ActivitySetOwner = this.RunningActivity.ActivitySetOwner;
                            item.OnActivityInstanceStart += new ActivityInstanceStartHandler(this.startActivity_OnActivityInstanceStart);
                            item.OnParticipantReceive += new ParticipantReceiveHandler(this.startActivity_OnParticipantReceive);
                            item.LookForParticipants += new LookForParticipantHandler(this.startActivity_LookForParticipants);
                            item.OnStart += new EventHandler(this.startActivity_OnStart);
                            item.Start(this.DataFields);
                            item.OnStart -= new EventHandler(this.startActivity_OnStart);
                            item.LookForParticipants -= new LookForParticipantHandler(this.startActivity_LookForParticipants);
                            item.OnParticipantReceive -= new ParticipantReceiveHandler(this.startActivity_OnParticipantReceive);
                            item.OnActivityInstanceStart -= new ActivityInstanceStartHandler(this.startActivity_OnActivityInstanceStart);
                            // Only a successor whose StartMode and FinishMode are both Automatic
                            // runs within this call; a missing mode counts as not automatic.
                            if (((item.StartMode != null) && (item.FinishMode != null)) && ((item.StartMode.Item.GetType() == typeof(Automatic)) && (item.FinishMode.Item.GetType() == typeof(Automatic))))
                            {
                                queue.Enqueue(set2);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return multiple;
        }

        /// <summary>
        /// Passes the CanEnd question on to ActivityCanEnd. It returns null when nothing is
        /// subscribed, so the caller can tell no answer apart from false.
        /// </summary>
        private bool? RunningActivity_OnCanEnd(Activity activity, WorkflowData.ProcessActivityInstanceRow endInstanceRow)
        {
            if (this.ActivityCanEnd != null)
                return ActivityCanEnd(activity, endInstanceRow);
            return null;
        }

        private void RunningActivity_OnEnd(Activity sender, EventArgs e)
        {
            if (this.ActivityEnd != null)
                this.ActivityEnd(sender, e);
        }

        /// <summary>
        /// Unlike the other forwarders, this one raises the event with the process as sender and
        /// copies the activity, participant and activity data row into a new WfEventArgs.
        /// </summary>
        private void startActivity_OnActivityInstanceStart(object activityInstance, WfEventArgs args)
        {
            if (this.ActivityInstanceStart != null)
            {
                var wfEventArgs = new WfEventArgs();
                wfEventArgs.Activity = activityInstance as Activity;
                wfEventArgs.Participant = args.Participant;
                wfEventArgs.ActivityDataRow = args.ActivityDataRow;
                this.ActivityInstanceStart(this, wfEventArgs);
            }
        }

        private void RunningActivity_OnExecute(Activity activity, WorkflowData.ProcessActivityInstanceRow exeInstanceRow)
        {
            if (this.ActivityExecute != null)
                this.ActivityExecute(activity, exeInstanceRow);
        }


        private void startActivity_OnParticipantReceive(Activity activity, Participants participants)
        {
            if (this.ParticipantReceive != null)
            {
                this.ParticipantReceive(activity, participants);
            }
        }

        private void startActivity_OnStart(object sender, EventArgs e)
        {
            if (this.ActivityStart != null)
            {
                this.ActivityStart(sender, e);
            }
        }

        private void startActivity_LookForParticipants(Activity activity, Participant activityParticipant)
        {
            if (this.LookForParticipants != null)
            {
                this.LookForParticipants(activity, activityParticipant);
            }
        }

        #region Extended Method
        /// <summary>
        /// Builds a new Activity from the id instead of looking it up with FindActivity, then runs
        /// from it.
        /// </summary>
        public ResultMultiple Run(string activityId)
        {
            Activity startActivity = new Activity(activityId);
            return Run(startActivity);
        }
        #endregion

        protected internal void ExecuteCompensation(TriggerResultMessage result)
        {
        }

        #region System Data
        public IParticipant CurrentParticipant
        {
            // Each System Data property reads the InitialValue.Item of a DataFields entry by a
            // fixed id: CurrentParticipant, ProcessActivityData, ParticipantChoice, BusinessData
            // or BaseOrganizationId. The direct casts throw InvalidCastException on a value of
            // another type; BaseOrganizations uses as and yields null instead.
            get { return (IParticipant)this.DataFields.GetDataFieldById("CurrentParticipant").InitialValue.Item; }
        }

        public Belbeto.XPDL.Common.WorkflowData WorkflowProcessInstance
        {
            get { return (Belbeto.XPDL.Common.WorkflowData)this.DataFields.GetDataFieldById("ProcessActivityData").InitialValue.Item; }
        }

        public object ParticipantChoice
        {
            get { return this.DataFields.GetDataFieldById("ParticipantChoice").InitialValue.Item; }
        }

        public object BusinessData
        {
            get { return this.DataFields.GetDataFieldById("BusinessData").InitialValue.Item; }
        }

        /// <currentOrganizationId, targetOrgId>
        [XmlIgnore]
        public Dictionary<string, string> BaseOrganizations
        {
            get { return this.DataFields.GetDataFieldById("BaseOrganizationId").InitialValue.Item as Dictionary<string, string>; }
        }


        /// <summary>
        /// 流程发起人对应的参与者ID(不是办理人参与者)
        /// </summary>
        public string WorkflowProcessCreator
        {
            // Like Run and End, this relies on the WorkflowProcessInstance table having at least
            // one row and uses row 0.
            get { return this.WorkflowProcessInstance.WorkflowProcessInstance[0].CreatorId; }            
        }
        #endregion

        /// <summary>
        /// Closes the process instance in the ProcessActivityData tables. Row 0 of
        /// WorkflowProcessInstance gets the current local time and Completed status. Every activity
        /// row still Active gets a finish time, the SystemParticipant id and name, and Aborted;
        /// rows in any other status are left as they are. Run calls this for a top-level end
        /// activity just before raising OnEnd.
        /// </summary>
        public void End()
        {
            WorkflowData.WorkflowProcessInstanceRow prow = this.WorkflowProcessInstance.WorkflowProcessInstance[0];
            prow.FinishDateTime = DateTime.Now;
            prow.ProcessStatus = (int)ProcessTypeStatus.Completed;
            foreach (WorkflowData.ProcessActivityInstanceRow row in this.WorkflowProcessInstance.ProcessActivityInstance.Rows)
            {
                if (row.ActivityStatus == (int)ActivityStatus.Active)
                {
                    row.FinishDateTime = DateTime.Now;
                    row.PartId = "SystemParticipant";
                    row.PartName = "SystemParticipant";
                    row.ActivityStatus = (int)ActivityStatus.Aborted;
                }
            }
        }

        /// <summary>
        /// Reads the first extended attribute named CanForceFinish. bool.TryParse accepts True or
        /// False in any case; an absent attribute or a value it cannot parse yields false.
        /// </summary>
        public bool CanForceFinish()
        {
            bool canForceFinish = false;
            foreach (ExtendedAttribute item in this.ExtendedAttributes)
            {
                if (item.Name == "CanForceFinish")
                {
                    bool.TryParse(item.Value, out canForceFinish);
                    return canForceFinish;
                }
            }
            return canForceFinish;
        }

        /// <summary>
        /// Raises OnSubflowStart with the subflow as sender and the data fields as event data. It
        /// skips the subscriber check the other raisers use, so a handler must be attached before
        /// this is called.
        /// </summary>
        public void StartSubflow(SubFlow subflow, DataFields dataFields)
        {
            this.OnSubflowStart(subflow, dataFields);
        }

        /// <summary>
        /// Parses items such as CONNECTING_ACTIVITY_ID=Node_1 from the start attribute and compares
        /// the id without regard to case. Spaces around "=" are ignored.
        /// </summary>
        public bool IsStartActivity(Activity activity)
        {
            foreach (ExtendedAttribute item in this.ExtendedAttributes)
            {
                if (item.Name == "JaWE_GRAPH_START_OF_WORKFLOW")
                {
                    // Every attribute with this name is scanned. For
                    // "PROCESS_DEFINITION_ID=Level3Process,CONNECTING_ACTIVITY_ID = Node_1" the
                    // second item splits into "CONNECTING_ACTIVITY_ID " and " Node_1", and both
                    // parts are trimmed before comparing.
                    string[] strArray = item.Value.Split(new char[] { ',' });
                    foreach (string str in strArray)
                    {
                        string[] strArray2 = str.Split(new char[] { '=' });
                        if ((strArray2[0].Trim() == "CONNECTING_ACTIVITY_ID") && (string.Compare(activity.Id, strArray2[1].Trim(), true) == 0))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取流程文档中的起始节点
        /// 起始节点扩展属性格式如下： JaWE_GRAPH_START_OF_WORKFLOW = PROCESS_DEFINITION_ID=Level3Process,CONNECTING_ACTIVITY_ID = Node_1
        /// PROCESS_DEFINITION_ID 是流程文档中自定义的名称，可有可无，不影响定义
        /// CONNECTING_ACTIVITY_ID 是关联的起始节点Id，与流程文档中的定义的<Activity Id 一一对应
        /// </summary>
        /// <returns></returns>
        public Activities GetStartActivity()
        {
            Activities activities = new Activities(this);
            foreach (ExtendedAttribute item in this.ExtendedAttributes)
            {
                if (item.Name == "JaWE_GRAPH_START_OF_WORKFLOW")
                {
                    string[] strArray = item.Value.Split(new char[] { ',' });
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        // IndexOf finds the key anywhere in the item, not only at its start, and
                        // every matching item of every start attribute adds an activity.
                        if (strArray[i].IndexOf("CONNECTING_ACTIVITY_ID") > -1)
                        {
                            // Skips the key, then the "=" separator and any spaces around it. With
                            // "CONNECTING_ACTIVITY_ID = Node_1" that leaves "Node_1" as the id.
                            string val = strArray[i].Substring(strArray[i].IndexOf("CONNECTING_ACTIVITY_ID") + "CONNECTING_ACTIVITY_ID".Length).Trim().TrimStart('=').Trim();
                            // Ids are resolved through the top-level Activities indexer only, so
                            // start nodes inside activity sets are not looked up here.
                            activities.Add(this.Activities[val]);
                        }
                    }
                }
            }
            return activities;
        }

        /// <summary>
        /// Unlike IsStartActivity, neither the key nor the id is trimmed.
        /// CONNECTING_ACTIVITY_ID=Node_9 matches Node_9 in any case, but a space around "=" or
        /// after "," keeps the item from matching.
        /// </summary>
        public bool IsEndActivity(Activity activity)
        {
            foreach (ExtendedAttribute item in this.ExtendedAttributes)
            {
                if (item.Name == "JaWE_GRAPH_END_OF_WORKFLOW")
                {
                    String[] strArray = item.Value.Split(new char[] { ',' });
                    foreach (string str in strArray)
                    {
                        string[] strArray2 = str.Split(new char[] { '=' });
                        if ((strArray2[0] == "CONNECTING_ACTIVITY_ID") && (string.Compare(activity.Id, strArray2[1], true) == 0))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Collects the target of every CONNECTING_ACTIVITY_ID item across all end attributes,
        /// resolved from the top-level Activities. Keys are matched untrimmed as in IsEndActivity,
        /// and the id goes to the indexer exactly as written.
        /// </summary>
        public Activities GetEndActivity()
        {
            Activities activities = new Activities(this);
            foreach (ExtendedAttribute item in this.ExtendedAttributes)
            {
                if (item.Name != "JaWE_GRAPH_END_OF_WORKFLOW") continue;
                String[] strArray = item.Value.Split(new char[] { ',' });
                foreach (string str in strArray)
                {
                    string[] strArray2 = str.Split(new char[] { '=' });
                    if (strArray2[0] == "CONNECTING_ACTIVITY_ID")
                    {
                        activities.Add(this.Activities[strArray2[1]]);
                    }
                }
            }
            return activities;
        }

        /// <summary>
        /// 验证扩展属性中的是否有指定的参与者，且该参与者只允许指定到特定的节点Id集合中
        /// </summary>
        /// <param name="participantId"></param>
        /// <param name="activitySetId"></param>
        /// <param name="extendAttrName"></param>
        /// <returns></returns>
        public bool CheckParticipantByAttr(string participantId, string activitySetId, string extendAttrName)
        {
            string destActivitySetId, destParticipantId;
            foreach (ExtendedAttribute item in this.ExtendedAttributes)
            {
                // With a set id, the attribute value is read by position, e.g. "k1=Set1,k2=P7".
                // The text after "=" in the first item must equal activitySetId and the text in
                // the second item must equal participantId, exactly and case-sensitively; key
                // names are not checked. This branch always continues or returns, so the check
                // below runs only when no set id is given.
                if (!string.IsNullOrEmpty(activitySetId))
                {
                    if (! (item.Name == extendAttrName)) continue;
                    string[] attrVals = item.Value.Split(',');
                    destActivitySetId = attrVals[0].Split('=')[1];
                    destParticipantId = attrVals[1].Split('=')[1];                    
                    if ( destActivitySetId != activitySetId || destParticipantId != participantId ) continue;
                    return true;
                }

                // Without a set id, only the first item's value counts: "k1=P7,k2=Set1" matches
                // participant P7. The first matching attribute returns true, and no match at all
                // gives false.
                if (item.Name == extendAttrName)
                {
                    destParticipantId = item.Value.Split(',')[0].Split('=')[1];
                    if (destParticipantId == participantId)
                        return true;
                } 
            }
            return false;
        }

        /// <summary>
        /// Owner has no setter, so this is the only way to set it.
        /// </summary>
        public void SetPackageOwner(PackageType owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Finds the activity whose Item is exactly a BlockActivity (subclasses do not match) with
        /// BlockId equal to activitySetId. Top-level activities are searched before those inside
        /// sets, and the result is null when none matches. Run enqueues the result directly after a
        /// set's end activity completes.
        /// </summary>
        public Activity GetBlockActivity(string activitySetId)
        {
            foreach (Activity activity in this.Activities)
            {
                if (activity.Item.GetType() == typeof(BlockActivity) && ((BlockActivity)activity.Item).BlockId == activitySetId)
                    return activity;
            }

            foreach (ActivitySet activitySet in this.ActivitySets)
            {
                foreach (Activity activity in activitySet.Activities)
                {
                    if (activity.Item.GetType() == typeof(BlockActivity) && ((BlockActivity)activity.Item).BlockId == activitySetId)
                        return activity;
                }
            }
            return null;
        }
        #endregion
    }
}
