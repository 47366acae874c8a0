/*
 * Data-contract types for JSON output. JsonObjectEntity is an id/value/name item with optional
 * extra attributes. JsonTreeObjectEntity adds tree-node fields and builds a hierarchy from a
 * DataTable. Parse takes root rows whose parent column is null, then for each row recurses to
 * gather the rows whose parent column equals that row's id. One top-level call therefore fills the
 * whole tree through Children, and GetJsonString serialises an entity or a list with
 * DataContractJsonSerializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using System.Data;
using System.ServiceModel.Web;

namespace Belbeto.Framework
{
    [DataContract]
    public class JsonObjectEntity
    {
        [DataMember(Name = "id")]
        public string Id;

        [DataMember(Name = "value")]
        public string Value;

        /// <summary>
        /// TextField and ValueField alias Value and Id for binding. They have no DataMember, so
        /// they are not serialised.
        /// </summary>
        public string TextField { get { return this.Value; } }

        public string ValueField { get { return this.Id; } }

        /// <summary>
        /// EmitDefaultValue=false drops the key when ExAttrs is null, which is the case for Parse
        /// nodes built without attrs.
        /// </summary>
        [DataMember(Name = "ExAttrs",EmitDefaultValue=false)]
        public Dictionary<string, object> ExAttrs
        {
            get;
            set;
        }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        public string GetJsonString()
        {
            // The serializer is built from the runtime type, so a JsonTreeObjectEntity also emits
            // its children and node fields.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(this.GetType());

            using (MemoryStream stream = new MemoryStream())
            {
                ser.WriteObject(stream, this);

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static string GetJsonString<T>(IList<T> jsonObjects)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(jsonObjects.GetType());

            using (MemoryStream stream = new MemoryStream())
            {
                ser.WriteObject(stream, jsonObjects);

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    [DataContract]
    public class JsonTreeObjectEntity : JsonObjectEntity
    {
        /// <summary>
        /// 将DataTable转换为树形Entity对象列表
        /// </summary>
        public static List<JsonTreeObjectEntity> Parse(DataTable dt, JsonTreeObjectEntity parentNode,
            string selfIdColumn, string parentIdColumn, string nameColumn, string[] attrs)
        {
            DataRow[] rows = null;
            if (parentNode == null)
            {
                // Rows whose parent column holds null become roots. A row whose parent id matches
                // no row's id is never reached.
                rows = dt.Select(parentIdColumn + " Is Null");
            }
            else
                rows = dt.Select(parentIdColumn + "='" + (parentNode.Id ?? string.Empty).Replace("'", "''") + "'");

            List<JsonTreeObjectEntity> entities = new List<JsonTreeObjectEntity>(rows.Length);

            foreach (DataRow row in rows)
            {
                JsonTreeObjectEntity entity = new JsonTreeObjectEntity();

                entity.Id = Convert.ToString(row[selfIdColumn]);
                entity.Name = Convert.ToString(row[nameColumn]);

                if (parentNode != null)
                {
                    // Children was assigned before this recursion. A parentNode passed in by an
                    // outside caller must therefore already have a non-null Children list.
                    parentNode.Children.Add(entity);
                }
                else
                    entity.Open = true;

                if (attrs != null && attrs.Length > 0)
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>(attrs.Length);

                    foreach (string attr in attrs)
                    {
                        // Each attr must name a column of dt. A name listed twice makes Add throw.
                        dic.Add(attr, Convert.ToString(row[attr]));
                    }

                    entity.ExAttrs = dic;
                }

                entity.Children = new List<JsonTreeObjectEntity>();
                // The returned list is not needed here, because each child has already added
                // itself to entity.Children. The rows must form a tree, since a cycle would
                // recurse without end.
                Parse(dt, entity, selfIdColumn, parentIdColumn, nameColumn, attrs);

                entities.Add(entity);
            }

            return entities;
        }

        [DataMember(Name = "children")]
        public List<JsonTreeObjectEntity> Children { get; set; }

        [DataMember(Name = "open")]
        public bool Open { get; set; }

        [DataMember(Name = "pId")]
        public string PId { get; set; }

        [DataMember(Name = "isParent")]
        public bool IsParent{get;set;}

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "target")]
        public string Target { get; set; }

        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "page")]
        public int Page { get; set; }

        [DataMember(Name = "pageSize")]
        public int PageSize { get; set; }

        [DataMember(Name = "nocheck")]
        public bool NoCheck { get; set; }
    }
}
