/*
 * Links a rule expression to an event plugin configuration by ID and stores itself as XML.
 * Expression is typed as object, so Serialize passes TransitionRuleExp and ParticipantRuleExp as
 * extra known types, letting either kind be stored there and read back.
 */
using System;
using Belbeto.Framework;

namespace Belbeto.SOA
{
    public class EventRuleExp : SerializeObject
    {   
        /// <summary>
        /// 表达式
        /// </summary>
        public object Expression
        {
            get;
            set;
        }
        /// <summary>
        /// 事件插件信息配置关联ID
        /// </summary>
        public Guid PluginInfoId
        {
            get;
            set;
        }
        public override string Serialize()
        {
            return SerializeObjectWrapper.SerializeToXml(this, typeof(EventRuleExp), typeof(TransitionRuleExp), typeof(ParticipantRuleExp));
        }
        public override T Deserialize<T>(string xml)
        {
            // Uses the runtime type of this instance as the root type; the result is cast to T,
            // which throws if T does not match it.
            return (T)SerializeObjectWrapper.DesializeFromXml(xml, this.GetType(), typeof(TransitionRuleExp), typeof(ParticipantRuleExp));
        }
    }
}
