/*
 * Holds a workflow's Activity objects as an XML-serializable collection in the XPDL namespace. Add
 * and Insert reject a missing or duplicate Id, and when the collection was built with an owner
 * they copy the owning process and activity set onto each activity. Lookup by Id is a linear scan.
 * SortByOrder orders activities by their Sort value.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Belbeto.XPDL.Standard
{
    [Serializable]	
    [XmlRoot(Namespace="http://www.wfmc.org/2002/XPDL1.0", IsNullable=false),XmlType(AnonymousType=true, Namespace="http://www.wfmc.org/2002/XPDL1.0")]
    public class Activities : CollectionBase
    {
        [XmlIgnore]
        protected WorkflowProcess Owner;
        /// <summary>
        /// True only after one of the owner constructors runs; the parameterless constructor,
        /// needed by XmlSerializer, leaves it false, so activities added then keep their own owner
        /// references.
        /// </summary>
        [XmlIgnore]
        protected bool NotSetOwner;
        /// <summary>
        /// Stays null when the collection is built for a WorkflowProcess, so activities added then
        /// get a null ActivitySetOwner.
        /// </summary>
        protected ActivitySet activitySetOwner;

        public Activities() {}
        //为活动集构建
        public Activities(ActivitySet activitySetOwner)
        {
            NotSetOwner = true;
            this.activitySetOwner =activitySetOwner;;			
            // Activities inside a set also point at the process that owns the set.
            Owner=activitySetOwner.Owner;

        }
        public Activities(WorkflowProcess owner)
        {
            NotSetOwner = true;
            Owner = owner;
        }
        [XmlIgnore]
        public ActivitySet ActivitySetOwner
        {
            get
            {
                return activitySetOwner;
            }
            set
            {
                activitySetOwner = value;
            }
        }

        /// <summary>
        /// The duplicate scan uses string equality over every stored activity, so adding Id "A"
        /// when "A" exists throws and leaves the list unchanged. Returns the new index.
        /// </summary>
        public int Add(Activity value)
        {
            if (value.Id == null)
            {
                throw new System.ArgumentException("ActivityID是必须的！");
            }
            foreach (Object o in InnerList)
            {
                if (((Activity) o).Id == value.Id)
                {
                    throw new System.ArgumentException("重复的ActivityID！");
                }
            }
            // Owners are stamped before storing, so a rejected activity is never modified.
            if (NotSetOwner)
            {
                value.Owner = this.Owner;
                value.ActivitySetOwner = this.ActivitySetOwner;
            }
            return InnerList.Add(value);
        }

        public void Insert(int index, Activity value)
        {
            if (value.Id == null)
            {
                throw new System.ArgumentException("ActivityID是必须的！");
            }
            foreach (Object o in InnerList)
            {
                if (((Activity) o).Id == value.Id)
                {
                    throw new System.ArgumentException("重复的ActivityID！");
                }
            }
            if (NotSetOwner)
            {
                value.Owner = this.Owner;
                value.ActivitySetOwner = this.ActivitySetOwner;
            }
            InnerList.Insert(index, value);
        }
        /// <summary>
        /// ArrayList.Remove does nothing when the object is absent.
        /// </summary>
        public void Remove(Object obj)
        {
            InnerList.Remove(obj);
        }
        /// <summary>
        /// Unlike Remove(Object), this throws ObjectNotFound when no activity has the Id.
        /// </summary>
        public void Remove(string id)
        {
            Activity act = GetActivityById(id);
            Remove(act);
        }
        public Activity this[int index]
        {
            get
            {
                return ((Activity) (InnerList[index]));
            }
            set
            {
                InnerList[index] = value;
            }
        }
        /// <summary>
        /// Returns the first activity with a matching Id, or null.
        /// </summary>
        public Activity this[string id]
        {
            get
            {
                foreach (Activity act in InnerList)
                {
                    if (act.Id == id)
                        return act;
                }
                return null;
            }
        }
        public Activity GetActivityById(string Id)
        {
            Activity aActivityt = this[Id];
            if (aActivityt == null)
                throw new ObjectNotFound("Activity Not Found! Id=" + Id);
            return aActivityt;
        }

        /// <summary>
        /// Uses the default comparer, which compares elements through IComparable.
        /// </summary>
        public void Sort()
        {
            InnerList.Sort();
        }

        public void SortByOrder()
        {
            this.InnerList.Sort(new ActComparer());
        }

        protected class ActComparer : IComparer
        {
            /// <summary>
            /// Ascending by Sort: values 2 and 5 give a negative result, so 2 comes first.
            /// </summary>
            public int Compare(object x, object y)
            {
                Activity act = x as Activity;
                Activity act2 = y as Activity;
                return act.Sort.CompareTo(act2.Sort);
            }
        }    
    }
}
