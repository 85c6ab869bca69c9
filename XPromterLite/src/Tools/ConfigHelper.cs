/*
 * Reads and edits an XML settings file made of a configuration root that holds section elements,
 * each with add elements carrying key and value attributes. Every public method loads the whole
 * file from FilePath into a fresh XmlDocument and finds the root by RootNodeName. It then looks up
 * direct children through the two private search helpers and, for writes, saves the whole document
 * back. No state is cached between calls, so changes made to the file elsewhere show up on the
 * next call. The public static name fields are shared by all methods, so changing one redirects
 * every later read and write. The methods without a section name forward to the Section ones with
 * DefaultSection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace XPromterLite.Tools
{
    /// <summary>
    /// 配置文件的结构为
    /// 设定的Section 表 <add key="" value="" />
    /// </summary>
    /// 
    public class ConfigHelper
    {
        private static readonly ConfigHelper instance = new ConfigHelper();

        /// <summary>
        /// 要操作读取的文件路径
        /// </summary>
        public static string FilePath = Process.GetCurrentProcess().MainModule.FileName + ".config";

        /// <summary>
        /// Section中的表
        /// </summary>
        public static string DefaultSection = "appSettings";

        /// <summary>
        /// 根节点名字
        /// </summary>
        public static string RootNodeName = "configuration";

        /// <summary>
        /// Section中的各个Key值
        /// </summary>
        public static string KeyNodeName = "add";

        /// <summary>
        /// Key值列表中key值的属性
        /// </summary>
        public static string KeyAttr = "key";

        /// <summary>
        /// Key值列表中value值属性
        /// </summary>
        public static string ValueAttr = "value";
        #region Private UtileFunction
        /// <summary>
        /// 通过名字搜索节点
        /// </summary>
        /// <param name="valNode"></param>
        private static XmlNode getXmlNodeByName(XmlNode valNode, string valNodeName)
        {
            // Only direct children are searched, and text, comment and other non-element nodes are
            // skipped. The name comparison is ordinal and case-sensitive, so appSettings and
            // AppSettings are different sections, and the first match in document order wins.
            foreach (XmlNode node in valNode.ChildNodes)
            {
                if (!(node is XmlElement))
                {
                    continue;
                }
                XmlElement chdNod = node as XmlElement;
                if (chdNod.Name == valNodeName)
                {
                    return chdNod;
                }
            }
            // Null tells callers the section is absent: AddSection then creates it, while the read
            // and delete methods treat it as empty or already gone.
            return null;
        }

        /// <summary>
        /// 通过属性-值搜索节点
        /// </summary>
        /// <param name="valNode"></param>
        /// <param name="valAttr"></param>
        /// <param name="valAttrValue"></param>
        /// <returns></returns>
        private static XmlNode getXmlNodeByAttr(XmlNode valNode, string valAttr, string valAttrValue)
        {
            foreach (XmlNode node in valNode.ChildNodes)
            {
                if (!(node is XmlElement))
                {
                    continue;
                }
                XmlElement chdElm = node as XmlElement;
                // The ?. lookup gives null for an element that lacks the attribute, so such an
                // element matches only when valAttrValue is itself null. With duplicate keys the
                // first one is returned, and that is the one every update and delete touches.
                if (chdElm.Attributes != null && chdElm.Attributes[valAttr]?.Value == valAttrValue)
                {
                    return chdElm;
                }
            }
            return null;
        }
        #endregion
        #region Add Section，键值对
        /// <summary>
        /// 添加节点，如果节点存在则忽略
        /// </summary>
        /// <param name="valSectionName"></param>
        /// <returns></returns>
        /// 
        public static bool AddSection(string valSectionName)
        {
            try
            {
                if (!File.Exists(FilePath))
                    return false;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(FilePath);
                // SelectSingleNode with a bare name is evaluated from the document node, so it
                // finds the document element only when its name equals RootNodeName; any other
                // root makes every method give up.
                XmlNode rootNode = xmlDoc.SelectSingleNode(RootNodeName);
                if (rootNode == null)
                    return false;

                // An existing section returns true without saving, so the file is rewritten only
                // when something was added.
                if (getXmlNodeByName(rootNode, valSectionName) != null)
                {
                    return true;
                }
                XmlElement xmlelSec = xmlDoc.CreateElement(valSectionName);
                // The new empty section goes after all existing children of the root.
                rootNode.AppendChild(xmlelSec);
                xmlDoc.Save(FilePath);
                return true;
            }
            catch (Exception e)
            {
                // Load errors on malformed XML and save errors such as a read-only file all end
                // here as false, whereas AddSectionValue lets its own load and save exceptions
                // reach its caller.
                return false;
            }
        }

        /// <summary>
        /// 添加 或 修改 或 新建Setting的key-value
        /// </summary>
        /// <param name="valKeyValue"></param>
        public static bool AddSectionValue(string valSection, Dictionary<string, string> valKeyValue)
        {
            // AddSection runs first and may already save the file once; the document is then
            // loaded again so the edits below start from what it wrote.
            if (!File.Exists(FilePath) || !AddSection(valSection))
                return false;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(FilePath);

            XmlNode rootNode = xmlDoc.SelectSingleNode(RootNodeName);
            if (rootNode == null)
            {
                return false;
            }
            XmlNode pnode = getXmlNodeByName(rootNode, valSection);
            // Covers the case where the reloaded file still lacks the section: it is then created
            // in this copy and saved together with the values.
            if (pnode == null)
            {
                pnode = xmlDoc.CreateElement(valSection);
                rootNode.AppendChild(pnode);
            }

            foreach (KeyValuePair<string, string> item in valKeyValue)
            {
                // Only the first add element with this key is updated, and a key not found is
                // appended at the end of the section with both attributes. Example: a section
                // holding a=1 given {a:2, b:3} ends with a=2 followed by a new b=3.
                XmlElement keyElm = getXmlNodeByAttr(pnode, KeyAttr, item.Key) as XmlElement;
                if (keyElm == null)
                {
                    keyElm = xmlDoc.CreateElement(KeyNodeName);
                    keyElm.SetAttribute(KeyAttr, item.Key);
                    keyElm.SetAttribute(ValueAttr, item.Value);
                    pnode.AppendChild(keyElm);
                }
                else
                {
                    keyElm.SetAttribute(ValueAttr, item.Value);
                }
            }
            // The file is saved once, after all pairs are applied; an empty dictionary still
            // rewrites it and returns true.
            xmlDoc.Save(FilePath);
            return true;
        }

        /// <summary>
        /// 添加 或 修改 或 新建Setting的key-value
        /// </summary>
        /// <param name="valKeyValue"></param>
        public static bool AddSectionValue(string valSection, string valKey, string valValue)
        {
            Dictionary<string, string> dct = new Dictionary<string, string>();
            // Dictionary.Add throws ArgumentNullException on a null key before any file access.
            dct.Add(valKey, valValue);
            return AddSectionValue(valSection, dct);
        }

        /// <summary>
        /// 添加 或 修改 或 新建Setting的key-value
        /// </summary>
        /// <param name="valKeyValue"></param>
        public static bool AddValue(Dictionary<string, string> valKeyValue)
        {
            // Same add-or-update rule as AddSectionValue, applied to the section named by
            // DefaultSection.
            return AddSectionValue(DefaultSection, valKeyValue);
        }

        /// <summary>
        /// 添加 或 修改 或 新建Setting的key-value
        /// </summary>
        /// <param name="valKeyValue"></param>
        public static bool AddValue(string valKey, string valValue)
        {
            Dictionary<string, string> dct = new Dictionary<string, string>();
            dct.Add(valKey, valValue);
            return AddValue(dct);
        }
        #endregion

        #region Get Section, KeyValue
        /// <summary>
        /// 获取当前配置文件 所有节节点名
        /// </summary>
        /// <returns></returns>
        public static List<string> GetSectionNames()
        {
            List<string> ret = new List<string>();

            // There is no File.Exists check or try here, so a missing or malformed file throws to
            // the caller instead of giving an empty list.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(FilePath);
            XmlNode rootNode = xmlDoc.SelectSingleNode(RootNodeName);
            if (rootNode == null)
            {
                return ret;
            }
            foreach (XmlNode node1 in rootNode.ChildNodes)//Config/AppSettings
            {
                if (!(node1 is XmlElement))
                {
                    continue;
                }
                XmlElement xmlNode = node1 as XmlElement;
                if (xmlNode.NodeType == XmlNodeType.Element)
                {
                    // Names come in document order, and a section that appears twice is listed
                    // twice.
                    ret.Add(xmlNode.Name);
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取节key-value的函数
        /// </summary>
        /// <param name="valSectionName"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetSection(string valSectionName)
        {
            Dictionary<string, string> di = new Dictionary<string, string>();

            // As in GetSectionNames, loading errors propagate; a missing root or section yields an
            // empty dictionary.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(FilePath);
            XmlNode rootNode = xmlDoc.SelectSingleNode(RootNodeName);
            if (rootNode == null)
            {
                return di;
            }
            XmlNode appElem = getXmlNodeByName(rootNode, valSectionName);
            if (appElem == null)
            {
                return di;
            }
            foreach (XmlNode keyNode in appElem.ChildNodes)//获取节点
            {
                if (!(keyNode is XmlElement))
                {
                    continue;
                }
                // GetAttribute returns an empty string for a missing attribute. An add element
                // without key is therefore stored under the empty key, and one without value maps
                // to an empty string.
                XmlElement keyElm = keyNode as XmlElement;
                // The first element of a key is the one AddValue and DeleteValue change.
                if (!di.ContainsKey(keyElm.GetAttribute(KeyAttr)))
                    di.Add(keyElm.GetAttribute(KeyAttr), keyElm.GetAttribute(ValueAttr));
            }
            return di;
        }

        /// <summary>
        /// 获取节key-value的函数
        /// </summary>
        /// <param name="valSectionName">Section 名</param>
        /// <param name="valKey">Key名 </param>
        /// <returns></returns>
        public static string GetSectionValue(string valSectionName, string valKey)
        {
            Dictionary<string, string> di = GetSection(valSectionName);
            // A missing section, a missing key and a key stored with an empty value all give
            // string.Empty, so callers cannot tell them apart. Each call reloads the file.
            if (!di.Keys.Contains(valKey))
                return string.Empty;
            return di[valKey];
        }

        /// <summary>
        /// 获取节key-value的函数
        /// </summary>
        /// <param name="valKey">Key名 </param>
        /// <returns></returns>
        public static string GetValue(string valKey)
        {
            return GetSectionValue(DefaultSection, valKey);
        }
        #endregion

        #region Delete Section
        /// <summary>
        /// 删除制定的Section
        /// </summary>
        /// <param name="valSectionName"></param>
        public static bool DeleteSection(string valSectionName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(FilePath);
                XmlNode rootNode = xmlDoc.SelectSingleNode(RootNodeName);
                if (rootNode == null)
                {
                    return false;
                }

                XmlNode appElem = getXmlNodeByName(rootNode, valSectionName);
                // A missing section is not an error: the unchanged document is still saved and
                // true is returned.
                if (appElem != null)
                    rootNode.RemoveChild(appElem);
                xmlDoc.Save(FilePath);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        #endregion

        #region delete section value key
        /// <summary>
        /// Removes the key from the section named by DefaultSection, with the same results as
        /// DeleteSectionValue.
        /// </summary>
        public static bool DeleteValue(string valKey)
        {
            return DeleteSectionValue(DefaultSection, valKey);
        }

        /// <summary>
        /// 删除指定Section的指定Key
        /// </summary>
        /// <param name="valSectionName"></param>
        /// <param name="valKey"></param>
        public static bool DeleteSectionValue(string valSectionName, string valKey)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(FilePath);
                XmlNode rootNode = xmlDoc.SelectSingleNode(RootNodeName);
                if (rootNode == null)
                {
                    return false;
                }

                XmlNode nsection = getXmlNodeByName(rootNode, valSectionName);
                // Here a missing section returns true without saving, unlike DeleteSection.
                if (nsection == null)
                {
                    return true;
                }

                // Only the first element with this key is removed; if the key occurs twice,
                // GetSection afterwards reports the second one's value.
                XmlNode nkey = getXmlNodeByAttr(nsection, KeyAttr, valKey);
                if (nkey != null)
                {
                    nsection.RemoveChild(nkey);
                }
                xmlDoc.Save(FilePath);
                return true;
            }
            catch (Exception e)
            {
                // Load and save failures become false instead of propagating.
                return false;
            }
        }
        #endregion
    }
}
