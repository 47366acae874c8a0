/*
 * Converts participant choice data into XPDL objects and back. One path reads an XML document of a
 * elements with nested p elements, another reads a ParticipantChoiceExp dictionary, and both
 * produce a ParticipantChoice mapping each Activity to its Participants. ParseActivityExp goes the
 * other way, building an ActivityExp from an XPDL Activity and deriving its kind, participant mode
 * and instance name.
 */
using System;
using System.Collections.Generic;

using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;
using Belbeto.SOA.Workflow;
using System.Xml;

namespace Belbeto.SOA
{
    /// <summary>
    ///  XPDL 表达式解析器
    /// </summary>
    public class XPDLExpressParser
    {
        /// <summary>
        /// 解析参与者选择表达式
        /// </summary>
        /// <param name="xpdl">参与者选择的配置XML</param>
        public static ParticipantChoice ParseParticipantChoice(XmlDocument xpdl)
        {
            if (xpdl == null)
                throw new Exception("XPDL XML=Null");

            ParticipantChoice participantChoice = new ParticipantChoice();

            // "//a" matches a elements at any depth, while the "p" lookup below takes only direct
            // children of each a.
            foreach (XmlNode a in xpdl.SelectNodes("//a"))
            {
                Activity activity = new Activity();
                // Attributes id, name, o, cm, pn and per are required: a missing one throws
                // NullReferenceException, and a non-numeric o or cm throws FormatException.
                activity.Id = a.Attributes["id"].Value;
                activity.Name = a.Attributes["name"].Value;
                // The numbers are cast straight to the enums, so any integer is accepted.
                activity.Orientation = (TransitionOrientation)int.Parse(a.Attributes["o"].Value);
                activity.ChoiceMode = (UserChoiceMode)int.Parse(a.Attributes["cm"].Value);
                activity.ParticipantName = a.Attributes["pn"].Value;
                Performer pf = new Performer();
                pf.Value = a.Attributes["per"].Value;

                activity.Performer = pf;

                Participants participants = new Participants();

                foreach (XmlNode p in a.SelectNodes("p"))
                {
                    Participant part = new Participant();
                    // A value like "P01|Dept" keeps only "P01"; a value without | is kept whole.
                    part.Id = p.Attributes["id"].Value.Split('|')[0];//存在着property的ID|属性名形式的描述
                    part.Name = p.Attributes["name"].Value;
                    part.OwnerOrgId = p.Attributes["oid"].Value;
                    part.OwnerOrgName = p.Attributes["oname"].Value;

                    // gcode, t, punitid and r are optional; an absent gcode or r becomes an empty
                    // string and an absent t becomes 0.
                    if (p.Attributes["gcode"] != null)
                        part.GroupCode = p.Attributes["gcode"].Value;
                    else
                        part.GroupCode = string.Empty;

                    part.ParticipantType = new ParticipantType();
                    if (p.Attributes["t"] != null)
                        part.Type = int.Parse(p.Attributes["t"].Value);
                    else
                        part.Type = 0;

                    // Unlike gcode, a missing punitid leaves PosUnitId null rather than empty.
                    string posUnitId = null;
                    if (p.Attributes["punitid"] != null)
                    {
                        posUnitId = p.Attributes["punitid"].Value;
                    }

                    part.PosUnitId = posUnitId;

                    if (p.Attributes["r"] != null)
                    {
                        part.SetProperty("RoleName", p.Attributes["r"].Value);
                    }
                    else
                    {
                        part.SetProperty("RoleName", string.Empty);
                    }

                    participants.Add(part);
                }

                participantChoice.Add(activity, participants);
            }

            return participantChoice;
        }

        /// <summary>
        /// 解析参与者选择表达式
        /// </summary>
        /// <param name="partChoiceExp"></param>
        [Obsolete("原有解析方法")]
        public static ParticipantChoice ParseParticipantChoice(ParticipantChoiceExp partChoiceExp)
        {
            ParticipantChoice participantChoice = new ParticipantChoice();

            foreach (KeyValuePair<ActivityExp, List<ParticipantExp>> keyValue in partChoiceExp)
            {
                Participants participants = ParseParticipants(keyValue.Value);

                //修改为手工指定所有活动的参与者
                participantChoice.Add(ParseActivity(keyValue.Key), participants);
            }
            return participantChoice;
        }

        /// <summary>
        /// 解析标准XPDL活动到活动表达式
        /// </summary>        
        [Obsolete("原有解析方法，配合ParseParticipantChoice")]
        public static Activity ParseActivity(ActivityExp actExp)
        {
            Activity activity = new Activity();
            activity.Id = actExp.Id;
            activity.Name = actExp.Name;
            // Orientation and ChoiceMode are typed object, so these casts unbox and throw if the
            // value is null or holds something other than the enum or its underlying integer.
            activity.Orientation = (TransitionOrientation)actExp.Orientation;
            activity.ChoiceMode = (UserChoiceMode)actExp.ChoiceMode;
            activity.ParticipantName = actExp.PartName;

            Performer pf = new Performer();
            pf.Value = actExp.Performer;

            activity.Performer = pf;

            return activity;
        }

        /// <summary>
        /// 解析参与者
        /// </summary>
        /// <param name="exps"></param>
        /// <returns></returns>
        public static Participants ParseParticipants(List<ParticipantExp> exps)
        {
            // Only id, name, org id, org name and group code are copied; type, position unit and
            // role are not carried over, unlike the XML path.
            Participants parts = new Participants();
            foreach (ParticipantExp exp in exps)
            {
                Participant part = new Participant();
                part.Id = exp.Id;
                part.Name = exp.Name;
                part.OwnerOrgId = exp.OrgId;
                part.OwnerOrgName = exp.OrgName;
                part.GroupCode = exp.GroupCode;
                parts.Add(part);
            }
            return parts;
        }

        /// <summary>
        /// 序列化活动
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public static ActivityExp ParseActivityExp(Activity activity)
        {
            // Orientation and ChoiceMode are stored boxed in the object-typed properties.
            ActivityExp expression = new ActivityExp();
            expression.Id = activity.Id;
            expression.Name = activity.Name;
            expression.Orientation = activity.Orientation;
            expression.ChoiceMode = activity.ChoiceMode;
            expression.PartName = activity.ParticipantName;
            expression.PartMore = activity.ParticipantMore;

            // The PartMode attribute must match a UserChoiceMode name exactly, letter case
            // included; a value that matches none leaves PartMode null, and only a missing
            // attribute defaults it to Person.
            if (activity.ExtendedAttributes != null
                && activity.ExtendedAttributes["PartMode"] != null)
            {
                string flag = activity.ExtendedAttributes["PartMode"].Value;
                foreach (string name in System.Enum.GetNames(typeof(UserChoiceMode)))
                {
                    if (flag == name)
                    {
                        UserChoiceMode mode = (UserChoiceMode)
                            (System.Enum.Parse(typeof(UserChoiceMode), flag));
                        expression.PartMode = mode;
                        break;
                    }
                }
            }
            else
            {
                expression.PartMode = UserChoiceMode.Person;
            }

            System.Type type = activity.Item.GetType();
            // Activities inside an activity set are checked against that set's end activities,
            // others against Owner; an end activity gets "End" and skips the type checks below.
            if (activity.ActivitySetOwner != null)
            {
                if (activity.ActivitySetOwner.IsEndActivity(activity.Id))
                {
                    expression.ActType = "End";
                }
            }
            else
            {
                if (activity.Owner.IsEndActivity(activity))
                {
                    expression.ActType = "End";
                }
            }

            if (string.IsNullOrEmpty(expression.ActType))
            {
                // Here the ActivityType attribute is consulted only for Implementation activities,
                // defaulting to Manual; BlockActivity gives Block, and any other item type leaves
                // ActType null.
                if (type == typeof(Implementation))
                {
                    expression.ActType = 
                        activity.GetExtendedAttributeValue("ActivityType");
                    
                    if (string.IsNullOrEmpty(expression.ActType))
                    {
                        expression.ActType = ActivityType.Manual.ToString();
                    }
                }
                else if (type == typeof(BlockActivity))
                {
                    expression.ActType = ActivityType.Block.ToString();
                }
            }

            expression.Performer = activity.Performer == null ?
                                null : activity.Performer.Value;
            // A missing or unparseable AutoAddParticipants attribute gives false.
            expression.AddParts = 
                XPDLImplement.AutoAddParticipants(activity);

            // Read through XPDLHelper under the InstanceName attribute.
            string instName = XPDLHelper.GetActivityInstanceName(activity);
            expression.InstName = instName;


            return expression;
        }
    }
}
