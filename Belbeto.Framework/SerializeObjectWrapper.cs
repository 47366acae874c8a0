/*
 * Converts objects to and from JSON, binary and XML forms, writing them to files, Base64 text or
 * in-memory strings. JSON uses JavaScriptSerializer, binary forms use BinaryFormatter and need
 * types marked serializable, and XML forms use an XmlSerializer built for the type passed in,
 * optionally with extra known types. The JSON and XML string methods are static; the file and
 * Base64 methods need an instance although they keep no state. Each writer has a matching reader,
 * and data only round-trips through the pair using the same format and, for XML, the same type and
 * extra types.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Belbeto.Framework
{

    //序列化工具类

    //以下序列化/反序列化，已实现：
    //1. 对象->JSON 字符串
    //2. JSON 字符串 ->对象 
    //3. 对象->Base64字符串
    //4. Base64->对象
    //5. 对象->XML字符串
    //6. XML字符串->对象
    public class SerializeObjectWrapper
    {
        /// <summary>
        /// 从对象序列化为JSON字符串
        /// </summary>
        /// <param name="o">序列化对象</param>
        /// <returns>json格式字符串</returns>
        [System.Obsolete("请使用Newtonsoft.Json")]
        public static string SerializeToJSON(object o)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            return javaScriptSerializer.Serialize(o);
        }

        /// <summary>
        /// 从JSON字符串返序列化对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="json">序列化字符串</param>
        /// <returns></returns>
        [System.Obsolete("请使用Newtonsoft.Json")]
        public static T DesializeFromJson<T>(string json)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            return javaScriptSerializer.Deserialize<T>(json);
        }

        /// <summary>
        /// 从对象序列化为二进制文件
        /// </summary>
        /// <param name="o"></param>
        /// <param name="fileFullPath"></param>
        public void SerializeToBinary(object o, string fileFullPath)
        {
            //序列化到本地文件
            using (FileStream fs = new FileStream(fileFullPath, FileMode.Create,
                       FileAccess.Write, FileShare.Write))
            {
                // FileMode.Create replaces any existing file at the path; if an object in the
                // graph is not serializable, BinaryFormatter throws after the file has been
                // created.
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, o);
            }
        }

        /// <summary>
        /// 从二进制文件反序列化得到对象
        /// </summary>
        /// <param name="fileFullPath"></param>
        /// <returns></returns>
        public object DeserializeFromBinary(string fileFullPath)
        {
            //反序列化
            object o= null;
            using (FileStream fs = new FileStream(fileFullPath, FileMode.Open,
           FileAccess.Read))
            {
                //将文件指针置于文件流的起始位置 
                fs.Seek(0, SeekOrigin.Begin);
                BinaryFormatter bf = new BinaryFormatter();
                // Returned as object; callers cast it to the type that was written.
                o = bf.Deserialize(fs);
            }
            return o;
        }

        /// <summary>
        /// 从对象序列化为一个Xml文件
        /// </summary>
        /// <param name="o">序列化对象</param>
        /// <param name="fileFullPath">保存Xml 文件的物理路径</param>
        /// <param name="t">序列化对象类型</param>
        public void SerializeToXml(object o, string fileFullPath, System.Type t)
        {
            using (FileStream fs = new FileStream(fileFullPath, FileMode.Create,
                                        FileAccess.Write, FileShare.Write))
            {
                // t sets the root element and which members are written; passing a base type of o
                // fails unless o's type is known to the serializer.
                XmlSerializer xs = new XmlSerializer(t);
                xs.Serialize(fs, o);
            }
        }

        /// <summary>
        /// 反序列化一个Xml文件
        /// </summary>
        /// <param name="fileFullPath">Xml文件路径</param>
        /// <param name="t">序列化对象类型</param>
        /// <returns></returns>
        public object DeserializeFromXml(string fileFullPath, System.Type t)
        {
            object o = null;
            //反序列化
            using (FileStream fs = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read))
            {
                //将文件指针置于文件流的起始位置 
                //重要，不然可能会出现问题。可以体验一下不置于起始位置的情况 
                fs.Seek(0, SeekOrigin.Begin);
                XmlSerializer xs = new XmlSerializer(t);
                // The type t used for writing must be given here too, or the root element will not
                // match.
                o = xs.Deserialize(fs);
            }
            return o;
        }

        /// <summary>
        /// 对象 -> Base64 字符串
        /// 说明：使用二进制ding列化对象。然后转化为Base64字符串
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public string SerializeToBase64(object o)
        {
            byte[] byteSeri = null;
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, o);    //二进制序列化对象
                byteSeri = ms.ToArray();
            }
            return Convert.ToBase64String(byteSeri);    //对象序列化对象 转化为字符串
        }

        /// <summary>
        /// 对象->Xml 字符串
        /// 说明：Xml序列化之前要将对象转化为XML（因为Xml 序列化器只能序列化XML 对象之间)。
        /// </summary>
        /// <param name="o"></param>
        /// <param name="t"></param>
        /// <param name="extraTypes"></param>
        /// <returns></returns>
        public string SerializeToXmlBase64(object o, System.Type t, System.Type[] extraTypes)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer xs = null;
                // Extra types let the serializer handle derived types held in base-typed members;
                // a null or empty array selects the single-type constructor.
                if (extraTypes != null && extraTypes.Length > 0)
                {
                    xs = new XmlSerializer(t, extraTypes);
                }
                else
                {
                    xs = new XmlSerializer(t);
                }
                xs.Serialize(ms, o);
                // XML bytes encoded as Base64 so the result is plain text; DesializeFromXmlBase64
                // reverses it.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Base64字符串->对象 
        /// 说明：反序列化过程也分为以下流程1. 要将 base64字符串反序列化成二进制对象。2.然后将二进制对象XML 序列话
        /// </summary>
        /// <param name="base64Str"></param>
        /// <param name="t"></param>
        /// <param name="extraTypes"></param>
        /// <returns></returns>
        public object DesializeFromXmlBase64(string base64Str, System.Type t, System.Type[] extraTypes)
        {

            // Throws FormatException on invalid Base64, and the XML inside must match the same t
            // and extra types used when writing.
            byte[] bytess = Convert.FromBase64String(base64Str);
            MemoryStream msm = new MemoryStream(bytess);
            XmlSerializer xs = null;
            if (extraTypes != null && extraTypes.Length > 0)
            {
                xs = new XmlSerializer(t, extraTypes);
            }
            else
            {
                xs = new XmlSerializer(t);
            }
            return xs.Deserialize(msm);

        }

        /// <summary>
        /// base64 字符串 -> 对象 
        /// 使用 .net 内置的二进制序列化器
        /// </summary>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        public object DesializeFromBase64(string base64Str)
        {
            // Inverse of SerializeToBase64: decode the Base64 text, then read the binary stream.
            BinaryFormatter bf = new BinaryFormatter();
            byte[] bytess = Convert.FromBase64String(base64Str);
            MemoryStream msm = new MemoryStream(bytess);
            return bf.Deserialize(msm);
        }

        /// <summary>
        /// 使用 xml 序列化器
        /// 把一个对象实例序列化为 xml 字符串
        /// </summary>
        /// <param name="o"></param>
        /// <param name="t"></param>
        /// <param name="extraTypes"></param>
        /// <returns></returns>
        public static string SerializeToXml(object o, System.Type t, System.Type[] extraTypes, Encoding encoding)
        {
            // The string form omits the XML declaration and, through the empty namespace mapping
            // below, the default xsi and xsd namespace attributes, giving a bare root element.
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.OmitXmlDeclaration = true;
            setting.Encoding = encoding;
            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer xs = null;
                using (XmlWriter writer = XmlWriter.Create(ms, setting))
                {
                    // Only null selects the single-type constructor here; an empty params array
                    // goes to the extra-types constructor instead.
                    if (extraTypes != null)
                        xs = new XmlSerializer(t, extraTypes);
                    else
                        xs = new XmlSerializer(t);

                    //后续维护可使用，修改序列化时的命名空间
                    XmlSerializerNamespaces xsn = new XmlSerializerNamespaces();
                    xsn.Add(string.Empty, string.Empty);
                    xs.Serialize(writer, o, xsn);
                    // Bytes are decoded with the same encoding used to write them; an encoding
                    // that emits a byte-order mark would leave it as a leading character in the
                    // string, which is why the overload below passes BOM-free UTF-8.
                    return encoding.GetString(ms.ToArray());
                }
            }
        }
        /// <summary>
        /// 使用 xml 序列化器
        /// 把一个对象实例序列化为 xml 字符串
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string SerializeToXml(object o, System.Type t, params System.Type[] extraTypes)
        {
            // For example SerializeToXml(obj, obj.GetType()) with no extra types returns UTF-8
            // text starting directly at the root element.
            Encoding encoding = new UTF8Encoding(false);
            return SerializeToXml(o, t, extraTypes, encoding);
        }

        /// <summary>
        /// 使用 xml 序列化器
        /// 把 xml 数据反序列化为一个对象的实例
        /// </summary>
        /// <param name="oStr"></param>
        /// <param name="t"></param>
        /// <param name="extraTypes"></param>
        /// <returns></returns>
        public static object DesializeFromXml(string oStr, System.Type t, System.Type[] extraTypes,Encoding encoding)
        {
            // The string is turned back into bytes with the given encoding before parsing.
            using (MemoryStream ms = new MemoryStream(encoding.GetBytes(oStr)))
            {
                XmlSerializer xs = null;
                if (extraTypes != null)
                    xs = new XmlSerializer(t, extraTypes);
                else
                    xs = new XmlSerializer(t);

                return xs.Deserialize(ms);
            }
        }

        /// <summary>
        /// 使用 xml 序列化器
        /// 把 xml 数据反序列化为一个对象的实例
        /// </summary>
        /// <param name="oStr"></param>
        /// <param name="t"></param>
        /// <param name="extraTypes"></param>
        /// <returns></returns>
        public static object DesializeFromXml(string oStr, System.Type t, params System.Type[] extraTypes)
        {
            // SerializeObject calls this with a null extra-types argument, which arrives as a null
            // array and selects the single-type serializer.
            Encoding encoding = new UTF8Encoding(false);
             return DesializeFromXml(oStr, t, extraTypes, encoding);
        }

    }

}
