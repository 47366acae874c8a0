/*
 * Holds the XPDL model types for transition references and join/split restrictions, which
 * XmlSerializer maps to XML in the XPDL 1.0 namespace through their attributes. TransitionRefs is
 * a list that accepts only entries whose Id is non-null and not already present, and it finds
 * entries by Id with an in-order scan. TransitionRestrictions wraps an array of
 * TransitionRestriction, and each of those pairs an optional Join with an optional Split.
 */
using System;
using System.Xml.Serialization;
using System.Collections; 

namespace Belbeto.XPDL.Standard
{
#region TransitionRefs
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TransitionRefs : CollectionBase
	{
		/// <summary>
		/// The Id must be non-null and must differ, under string equality, from every stored Id;
		/// otherwise ArgumentException is thrown and nothing is added. The return value is the new
		/// index, for example 0 for the first entry. XmlSerializer also fills CollectionBase types
		/// through Add, so a loaded document gets the same checks.
		/// </summary>
		public int Add(TransitionRef value)
		{
			if (value.Id == null)
			{
				throw new ArgumentException("TransitionRefID是必须的！");
			}
			foreach (TransitionRef item in this.InnerList)
			{
				if (item.Id == value.Id) throw new ArgumentException("重复的TransitionRef！");
			}
			return  InnerList.Add(value);
		}

		/// <summary>
		/// ArrayList.Remove drops the first entry equal to obj and does nothing when there is none.
		/// </summary>
		public  void  Remove(object obj)
		{
			InnerList.Remove(obj);
		}

		/// <summary>
		/// Resolves the Id through GetTransitionRefById, so an unknown Id throws ObjectNotFound
		/// instead of passing silently.
		/// </summary>
		public  void  Remove(String id)
		{
			TransitionRef declareType = GetTransitionRefById(id);
			 this.Remove(declareType);
		}
	
		public  TransitionRef this[int index]
		{
			get
			{
				return (TransitionRef)InnerList[index];
			}
			// Writes the slot directly; the null and duplicate Id checks run only in Add.
			set
			{
				InnerList[ index ] = value;
}
		}

		/// <summary>
		/// Returns the first entry whose Id equals id, or null when none does.
		/// </summary>
		public TransitionRef this[String id]
		{
			get
			{
			foreach(TransitionRef item in InnerList)
			{
				if (item.Id == id) return item;
			}
				return null;
			}
		}
		public TransitionRef GetTransitionRefById(String Id)
		{
			TransitionRef transitionRef = this[Id];
			if (transitionRef == null)
			{
				throw new ObjectNotFound("TransitionRef Not Found! Id=" + Id);
			}
			return transitionRef;
		}

	}
	#endregion
	#region TransitionRestriction
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TransitionRestriction
	{
		private Join joinField;
		private Split splitField;

		public Join Join
		{
			get { return joinField; }
			set { joinField = value; }
		}

		public Split Split
		{
			get { return splitField; }
			set { splitField = value; }
		}
	}
	#endregion
	#region TransitionRestrictions
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TransitionRestrictions
	{
		/// <summary>
		/// With XmlElement and no wrapper, each array item is written as a sibling
		/// TransitionRestriction element directly inside this one.
		/// </summary>
		private TransitionRestriction[] transitionRestrictionField;

		[XmlElement("TransitionRestriction")]
		public TransitionRestriction[] TransitionRestriction
		{
			get { return transitionRestrictionField; }
			set { transitionRestrictionField = value; }
		}
	}
	#endregion
}
