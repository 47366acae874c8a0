/*
 * Holds the directory-synchronization settings as a BaseConfig and hands out one cached copy
 * through Instance. On first use, Instance loads the saved configuration keyed by the fixed Id and
 * otherwise falls back to a new object whose constructor sets empty lists and turns on
 * IsCreateCode and IsSyncUser. Save, Delete and Reset clear that cache, so the next Instance read
 * rebuilds it. ADHelper's LDAPSync constructor reads Path, LoginName and Password from it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Belbeto.Framework;
using Belbeto.Configuration;

namespace Belbeto.LDAP
{
    /// <summary>
    /// The nested OUSelect and Relation are marked Serializable too, so the whole settings graph,
    /// lists included, can be serialized.
    /// </summary>
    [Serializable]
    public class LDAPSync : BaseConfig
    {
        private static object InstanceObject = new object();
        private static LDAPSync instance = null;

        public LDAPSync()
        {
            OUSelects = new List<OUSelect>();
            OrgRelations= new List<Relation>() ;
            UserRelations = new List<Relation>();
            IsCreateCode = true;
            IsSyncUser = true;
        }

        public string Path { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public bool IsCreateRoot { get; set; }
        public Guid RootId
        {
            // A fixed GUID returned on every read; it is neither stored nor settable.
            get { return new Guid("9DABC009-4AA6-4D79-B2C8-7285BBAA8159"); }
        }
        public string RootName { get; set; }
        public bool IsCreateCode { get; set; }
        public bool IsSyncUser { get; set; }
        public bool IsThisRoot { get; set; }

        public List<OUSelect> OUSelects { get; set; }
        public List<Relation> OrgRelations { get; set; }
        public List<Relation> UserRelations { get; set; }

        public override Guid Id
        {
            // Constant key that Instance passes to BuildInstance to find the saved settings.
            get { return new Guid("592FECEC-BB86-4439-AD46-4241E44BC9BB"); }
        }

        public override string Name
        {
            get { return "LDAPSync"; }
        }

        public ConfigScope ConfigClass
        {
            get { return ConfigScope.Basic; }
        }

        public Guid ModuleId
        {
            get
            {
                return Guid.Empty;
            }
        }

        public override void Reset()
        {
            // Drops only the cached copy; nothing is written or deleted.
            instance = null;
        }

        public override void Save()
        {
            base.Save();
            // Cleared after base.Save so the next Instance read rebuilds from storage instead of
            // returning the old cached object.
            instance = null;
        }

        public override void Delete()
        {
            base.Delete();
            instance = null;
        }

        public static LDAPSync Instance
        {
            get
            {
                // The outer check skips the lock once a copy is cached; the inner check stops two
                // threads that both waited on the lock from each building one.
                if (instance == null)
                {
                    lock (InstanceObject)
                    {
                        if (instance == null)
                        {
                            LDAPSync loaded = new LDAPSync();

                            LDAPSync config = LDAPSync.BuildInstance<LDAPSync>(loaded.Id);

                            // When BuildInstance returns null, the freshly defaulted object is
                            // cached instead.
                            if (config != null)
                            {
                                loaded = config;
                            }
                            instance = loaded;
                        }
                    }
                }

                return instance;
            }
        }

        [Serializable]
        public class OUSelect
        {
            public Guid Id { get; set; }
            public bool IsRoot { get; set; }
        }
        [Serializable]
        public class Relation
        {
            public string PropertyName { get; set; }
            public string ColumnCode { get; set; }
        }
    }
}
