/*
 * Carries one message's data, and keeps its extended properties in two linked forms. The first is
 * a dictionary that Json.NET writes under the name "ExProps". The second is a cached JSON string
 * of that dictionary, exposed as ExtendedProps and left out of serialization. Because Message is a
 * struct, the cached string lives in each copy separately.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belbeto.SOA
{
    /// <summary>
    /// 消息实体
    /// </summary>
    public struct Message
    {
        /// <summary>
        /// 消息内容
        /// </summary>
        public object Content { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
       /// <summary>
       /// 发送者
       /// </summary>
        public object Sender { get; set; }
        /// <summary>
        /// 接收者
        /// </summary>
        public object Receiver { get; set; }
        /// <summary>
        /// 发送源
        /// </summary>
        public object Source { get; set; }
        /// <summary>
        /// 消息ID
        /// </summary>
        public string MsgId { get; set; }
        /// <summary>
        /// 优先级 0>1>2>...>15
        /// </summary>
        public short PriLevel { get; set; }

        /// <summary>
        /// Json.NET reads and writes this dictionary as "ExProps", so it is the only form of the
        /// extended properties that appears in serialized JSON.
        /// </summary>
        [JsonProperty("ExProps")]
        public Dictionary<string, object> ExtendedProperties;

        /// <summary>
        /// Cached JSON text of ExtendedProperties; null or empty means it has not been built yet.
        /// </summary>
        private string extendedProps;

        /// <summary>
        /// Ignored by Json.NET so the same data is not serialized twice next to "ExProps".
        /// </summary>
        [JsonIgnore]
        public string ExtendedProps
        {
            // Builds the JSON only when the dictionary exists and nothing is cached yet, then
            // keeps returning that text, so later edits to the dictionary do not show here.
            get
            {
                if (ExtendedProperties != null && string.IsNullOrEmpty(extendedProps))
                    extendedProps = JsonConvert.SerializeObject(ExtendedProperties);
                return extendedProps;
            }
            set
            {
                // The text is stored before parsing, so if the JSON is invalid the cache keeps the
                // new text while the dictionary keeps its old value.
                extendedProps = value;
                ExtendedProperties = JsonConvert.DeserializeObject<Dictionary<string, object>>(extendedProps);
            }
        }
        /// <summary>
        /// 消息读取标志
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDate { get; set; }

        public string EventFlag { get; set; }
    }
}
