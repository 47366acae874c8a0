/*
 * Keeps a process's transitions in a list whose Add rejects a null or duplicate Id, and which
 * finds transitions by position or by Id. Lookups by Id scan the list in order. The string indexer
 * returns null on a miss, while GetTransitionById and Remove(string) throw ObjectNotFound.
 */
using System;
using System.Xml.Serialization;
using System.Collections; 
namespace Belbeto.XPDL.Standard
{
	#region Transitions
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Transitions: CollectionBase
	{
		[XmlIgnore]
		protected WorkflowProcess m_Owner;
		public Transitions() : base() { }

		/// <summary>
		/// Stores the owning process; the parameterless constructor leaves m_Owner null.
		/// </summary>
		public Transitions(WorkflowProcess owner)
			: base()
		{
			m_Owner = owner;
		}

	
		/// <summary>
		/// Both checks run before the insert, so a rejected transition leaves the list unchanged.
		/// </summary>
		public int Add(Transition value)
		{
			if (value.Id == null)
			{
				throw new ArgumentException("TransitionID是必须的！");
			}
			foreach (Transition item in this.InnerList)
			{
				if (item.Id == value.Id) throw new ArgumentException("重复的TransitionID！");
			}
			return InnerList.Add(value);
		}

	
		public void Remove(object obj)
		{
			InnerList.Remove(obj);
		}

		public void Remove(String id)
		{
			Transition declareType = GetTransitionById(id);
			this.Remove(declareType);
		}
	
		public Transition this[int index]
		{
			get
			{
				return (Transition)InnerList[index];
			}
			set
			{
				InnerList[index] = value;
			}
		}

		/// <summary>
		/// The first match wins.
		/// </summary>
		public Transition this[String id]
		{
			get
			{
				foreach (Transition item in InnerList)
				{
					if (item.Id == id) return item;
				}
				return null;
			}
		}
		public Transition GetTransitionById(String Id)
		{
			Transition transition = this[Id];
			if (transition == null)
			{
				throw new ObjectNotFound("Transition Not Found! Id=" + Id);
			}
			return transition;
		}
	}
	#endregion
}
