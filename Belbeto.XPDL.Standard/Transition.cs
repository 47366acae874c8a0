using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using Belbeto.XPDL.Common;

namespace Belbeto.XPDL.Standard
{
	#region Transition
	/// <summary>
	/// Transition between two activities. ConditionSourceType, ProcessType and ShowText come from
	/// extended attributes of the same names, like the engine settings of an activity.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Transition : XPDLBaseElement, ITransition
	{
		private Condition conditionField;
		private string fromField;
		private string toField;
		private Transitions owner;

		public Condition Condition
		{
			get { return conditionField; }
			set { conditionField = value; }
		}

		[XmlAttribute(DataType = "NMTOKEN")]
		public string From
		{
			get { return fromField; }
			set { fromField = value; }
		}

		[XmlAttribute(DataType = "NMTOKEN")]
		public string To
		{
			get { return toField; }
			set { toField = value; }
		}

		/// <summary>
		/// Expression (default) or UserConfirm, which leaves the decision to the host.
		/// </summary>
		[XmlIgnore]
		public ConditionSourceType ConditionSourceType
		{
			get
			{
				ConditionSourceType sourceType;
				if (!Enum.TryParse<ConditionSourceType>(GetExtendedAttributeValue("ConditionSourceType"), out sourceType))
				{
					sourceType = ConditionSourceType.Expression;
				}
				return sourceType;
			}
		}

		[XmlIgnore]
		public TransitionProcessType ProcessType
		{
			get
			{
				TransitionProcessType processType;
				Enum.TryParse<TransitionProcessType>(GetExtendedAttributeValue("ProcessType"), out processType);
				return processType;
			}
		}

		/// <summary>
		/// Text shown for the route; the transition name when the ShowText attribute is absent.
		/// </summary>
		[XmlIgnore]
		public string ShowText
		{
			get
			{
				string showText = GetExtendedAttributeValue("ShowText");
				return showText.Length > 0 ? showText : Name;
			}
		}

		/// <summary>
		/// The transition list holding this transition, so that an OTHERWISE condition can look
		/// at the other transitions from the same activity. The package sets it on each copy of
		/// a process (Clone); null before that.
		/// </summary>
		[XmlIgnore]
		public Transitions Owner
		{
			get { return owner; }
			set { owner = value; }
		}
	}
	#endregion
	#region Condition
	/// <summary>
	/// Transition condition. The text is a System.Data expression over the business data fields,
	/// e.g. "Amount &gt; 1000" or "ApproveResult = 'true'".
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Condition
	{
		private string[] textField;
		private ConditionType typeField;

		[XmlText]
		public string[] Text
		{
			get { return textField; }
			set { textField = value; }
		}

		/// <summary>
		/// CONDITION when the attribute is absent.
		/// </summary>
		[XmlAttribute]
		public ConditionType Type
		{
			get { return typeField; }
			set { typeField = value; }
		}

		/// <summary>
		/// CONDITION: true when some row of the business data (each table of a DataSet, a
		/// DataTable, or only the given DataRow) or of the activity instance extend table
		/// satisfies the expression, as DataTable.Select would pick it; tables without the
		/// columns it names are skipped, and an empty expression, or one that no table can
		/// evaluate (e.g. no business data is given, as when a task is withdrawn), is true. OTHERWISE: true when no
		/// other transition from the same activity passes (one without a condition always passes;
		/// user-confirmed ones are not known yet and do not count). EXCEPTION: the engine raises
		/// no exceptions, so false.
		/// </summary>
		public bool Eval(Transition transition, object businessData, DataTable activityInstanceExtend)
		{
			switch (Type)
			{
				case ConditionType.OTHERWISE:
					if (transition.Owner == null) return true;
					foreach (Transition other in transition.Owner)
					{
						if (other == transition || other.From != transition.From) continue;
						if (other.Condition == null) return false;
						if (other.Condition.Type == ConditionType.CONDITION && other.ConditionSourceType != ConditionSourceType.UserConfirm
							&& other.Condition.Eval(other, businessData, activityInstanceExtend))
						{
							return false;
						}
					}
					return true;
				case ConditionType.EXCEPTION:
				case ConditionType.DEFAULTEXCEPTION:
					return false;
			}

			string expression = Text == null ? string.Empty : string.Concat(Text).Trim();
			if (expression.Length == 0) return true;

			DataRow businessRow = businessData as DataRow;
			List<DataTable> tables = new List<DataTable>();
			if (businessData is DataSet)
			{
				foreach (DataTable table in ((DataSet)businessData).Tables) tables.Add(table);
			}
			else if (businessData is DataTable)
			{
				tables.Add((DataTable)businessData);
			}
			else if (businessRow != null)
			{
				tables.Add(businessRow.Table);
			}
			if (activityInstanceExtend != null) tables.Add(activityInstanceExtend);

			bool evaluated = false;
			foreach (DataTable table in tables)
			{
				if (!HasColumns(table, expression)) continue;
				evaluated = true;
				DataRow[] rows = table.Select(expression);
				if (businessRow != null && table == businessRow.Table)
				{
					if (Array.IndexOf(rows, businessRow) >= 0) return true;
				}
				else if (rows.Length > 0)
				{
					return true;
				}
			}
			return !evaluated;
		}

		/// <summary>
		/// Binds the expression to an empty copy of the table: a missing column throws there.
		/// </summary>
		private static bool HasColumns(DataTable table, string expression)
		{
			DataTable schema = table.Clone();
			try
			{
				schema.Columns.Add(new DataColumn("XPDL_CONDITION_" + schema.Columns.Count, typeof(object), expression));
			}
			catch (EvaluateException)
			{
				return false;
			}
			return true;
		}
	}
	#endregion
	#region ConditionType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum ConditionType
	{
		CONDITION,
		OTHERWISE,
		EXCEPTION,
		DEFAULTEXCEPTION,
	}
	#endregion
	#region ConditionSourceType
	/// <summary>
	/// Who decides a condition: its expression, or the host (ConditionEval event).
	/// </summary>
	[Serializable]
	public enum ConditionSourceType
	{
		Expression,
		UserConfirm,
	}
	#endregion
	#region TransitionProcessType
	/// <summary>
	/// Kind of transition processing, copied onto the target activity for the send panel; read
	/// from the ProcessType extended attribute (name or number).
	/// </summary>
	[Serializable]
	public enum TransitionProcessType
	{
		None,
	}
	#endregion
	#region TransitionOrientation
	/// <summary>
	/// Direction of the route to an activity; the numbers come from the client ("o").
	/// </summary>
	[Serializable]
	public enum TransitionOrientation
	{
		/// <summary>
		/// Forward route.
		/// </summary>
		Normal = 0,
		/// <summary>
		/// OTHERWISE or EXCEPTION route: shown as a return, to the people who did that step.
		/// </summary>
		OtherWise = 1,
		Inward = 2,
		Outward = 3,
	}
	#endregion
	#region TransitionRef
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TransitionRef
	{
		private string idField;

		[XmlAttribute(DataType = "NMTOKEN")]
		public string Id
		{
			get { return idField; }
			set { idField = value; }
		}
	}
	#endregion
	#region Join
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Join
	{
		private JoinType typeField;

		[XmlAttribute]
		public JoinType Type
		{
			get { return typeField; }
			set { typeField = value; }
		}
	}
	#endregion
	#region Split
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Split
	{
		private TransitionRestrictionTypeSplitType typeField;

		[XmlAttribute]
		public TransitionRestrictionTypeSplitType Type
		{
			get { return typeField; }
			set { typeField = value; }
		}
	}
	#endregion
	#region JoinType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum JoinType
	{
		AND,
		XOR,
	}
	#endregion
	#region TransitionRestrictionTypeSplitType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public enum TransitionRestrictionTypeSplitType
	{
		AND,
		XOR,
	}
	#endregion
	#region SplitType
	/// <summary>
	/// Split kind of an activity in the process view.
	/// </summary>
	[Serializable]
	public enum SplitType
	{
		AND,
		XOR,
	}
	#endregion
}
