/*
 * Reads and edits single nodes or attributes of an XML file on disk, and one value in the site's
 * Web.config appSettings section. Each method loads the whole file into a new XmlDocument with
 * XmlResolver set to null, locates one node by XPath or by name, changes it and saves the whole
 * file back. Nothing is cached between calls, so every call rereads the file. Any exception,
 * including a node that is not found, is caught and reported as an empty string or false.
 */
using System.Web;
using System.Xml;

namespace Talnevia.fun
{
    /// <summary>
    ///功能：操作XML信息
    /// </summary>
    public class XmlSet
    {
        #region 读取 XML 信息
        /// <summary>
        /// 读取 XML 信息
        /// </summary>
        /// <param name="path">XML文件路径的服务器端地址</param>
        /// <param name="node">要读取的节点，例如： /message </param>
        /// <param name="attribute">节点属性，如果属性为空，则读取节点信息，否则读取节点属性的信息</param>
        /// <returns>节点的  属性或信息</returns>
        public static string Read(string path, string node, string attribute)
        {
            string ret = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops Load from fetching external DTDs or entities that the
                // file references.
                doc.XmlResolver = null;
                doc.Load(path);
                // SelectSingleNode returns the first match of an XPath such as "/message". When
                // nothing matches it returns null, the next line then throws, and the empty catch
                // yields "". A missing attribute ends the same way.
                XmlNode xn = doc.SelectSingleNode(node);
                ret = string.IsNullOrEmpty(attribute) ? xn.InnerText : xn.Attributes[attribute].Value;
            }
            catch { }
            return ret;
        }
        #endregion

        #region 插入节点信息 或 节点属性信息
        /// <summary>
        /// 插入 XML 节点信息 或 节点属性信息
        /// </summary>
        /// <param name="path">XML文件路径的服务器端地址</param>
        /// <param name="node">XML根节点</param>
        /// <param name="element">要插入的节点名称</param>
        /// <param name="attribute">节点属性名称，如果为空，新建节点，否则，新建节点属性</param>
        /// <param name="value">值，如果新建节点，则为节点值，否则，为节点属性信息</param>
        /// <returns>成功返回true，找不到节点或读写文件失败返回false</returns>
        public static bool Insert(string path, string node, string element, string attribute, string value)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNode xn = doc.SelectSingleNode(node);
                // An empty element means the selected node itself is edited: an attribute is set
                // on it. When attribute is also empty nothing changes, but the file is still saved
                // and true is returned.
                if (string.IsNullOrEmpty(element))
                {
                    if (!string.IsNullOrEmpty(attribute))
                    {
                        // The cast fails for nodes that are not elements, which lands in the catch
                        // and returns false.
                        XmlElement xe1 = (XmlElement)xn;
                        xe1.SetAttribute(attribute, value);
                    }
                }
                else
                {
                    // Otherwise a new child is appended after the existing children, holding value
                    // either as text or as the named attribute, never both.
                    XmlElement xe2 = doc.CreateElement(element);
                    if (string.IsNullOrEmpty(attribute))
                    {
                        xe2.InnerText = value;
                    }
                    else
                    {
                        xe2.SetAttribute(attribute, value);
                    }
                    xn.AppendChild(xe2);
                }
                // Save rewrites the entire file from the loaded document. PreserveWhitespace is
                // left false, so whitespace-only nodes are dropped and the formatting can change.
                doc.Save(path);
            }
            catch { return false; }
            return true;
        }
        #endregion

        #region 更新 XML 节点信息 或 节点属性信息
        /// <summary>
        /// 更新 XML 节点信息 或 节点属性信息
        /// </summary>
        /// <param name="path">XML文件路径的服务器端地址</param>
        /// <param name="node">XML根节点</param>
        /// <param name="attribute">节点属性，如果为空则更新节点信息，否则更新节点属性信息</param>
        /// <param name="value">要更新的值</param>
        /// <returns>成功返回true，找不到节点或读写文件失败返回false</returns>
        public static bool Update(string path, string node, string attribute, string value)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNode xn = doc.SelectSingleNode(node);
                // Setting InnerText replaces any child nodes of the element. SetAttribute creates
                // the attribute when it is absent.
                XmlElement xe1 = (XmlElement)xn;
                if (string.IsNullOrEmpty(attribute))
                {
                    xe1.InnerText = value;
                }
                else
                {
                    xe1.SetAttribute(attribute, value);
                }
                doc.Save(path);
            }
            catch { return false; }
            return true;
        }
        #endregion

        #region 删除 XML 节点信息
        /// <summary>
        /// 删除 XML 节点信息
        /// </summary>
        /// <param name="path">XML文件路径的服务器端地址</param>
        /// <param name="node">XML根节点</param>
        /// <param name="attribute">节点属性，如果为空则直接移除节点，否则移除节点属性信息</param>
        /// <returns>成功返回true，找不到节点或读写文件失败返回false</returns>
        public static bool Delete(string path, string node, string attribute)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNode xn = doc.SelectSingleNode(node);
                // The cast happens before the branch, so even removing a whole node requires the
                // XPath to select an element.
                XmlElement xe1 = (XmlElement)xn;
                if (string.IsNullOrEmpty(attribute))
                {
                    // Removes the node together with all its children, through its parent.
                    xn.ParentNode.RemoveChild(xn);
                }
                else
                {
                    // Removing an attribute that does not exist does nothing, yet the file is
                    // still saved and true is returned.
                    xe1.RemoveAttribute(attribute);
                }
                doc.Save(path);
            }
            catch { return false; }
            return true;
        }
        #endregion

        #region 对根目录下Web.Config文件的appSettings节点进行修改 return bool
        /// <summary>
        /// 对根目录下Web.Config文件的appSettings节点进行修改
        /// </summary>
        /// <param name="appSettingsAddkey">要修改的节点名称</param>
        /// <param name="keyvalue">对值进行编辑</param>
        /// <returns></returns>
        public static bool appSettingsEdit(string appSettingsAddkey, string keyvalue)
        {
            try
            {

                // The path is fixed to Web.config in the application root; saving that file
                // normally makes ASP.NET restart the application.
                string XmlPath = FileSet.GetMapPath("~/Web.Config");
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(XmlPath);
                //获得根节点
                XmlNode xn = doc.DocumentElement;

                // Only direct children of the root element named appSettings are scanned, and keys
                // must match exactly, including case.
                foreach (XmlNode xn1 in xn.ChildNodes)
                {
                    if (xn1.Name == "appSettings")
                    {
                        //节点下的所有属性节点
                        foreach (XmlNode xn2 in xn1.ChildNodes)
                        {
                            // Comments and other child nodes without a key attribute are skipped.
                            if (xn2.Attributes == null || xn2.Attributes["key"] == null)
                            {
                                continue;
                            }
                            //如果该节点的key值属性等于键值
                            if (xn2.Attributes["key"].Value == appSettingsAddkey)
                            {
                                //更改该节点属性值value
                                xn2.Attributes["value"].Value = keyvalue;
                                // Stops at the first matching key. If that entry lacks a value
                                // attribute, the line above throws and false is returned. A key
                                // that is not present is never added, and the method returns
                                // false.
                                doc.Save(XmlPath);
                                //成功则返回true
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            //失败则返回false
            return false;
        }
        #endregion
    }
}
