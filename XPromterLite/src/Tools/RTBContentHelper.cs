/*
 * Saves a RichTextBox document as XAML text and loads it back. Before any object is built, every
 * object the file would create is checked against a list of allowed types. Loading buffers the
 * whole file as XAML nodes first, so a rejected file leaves the current document untouched.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

namespace XPromterLite.Tools
{
    /// <summary>
    /// 富文本内容的操作
    /// </summary>
    public class RTBContentHelper
    {
        /// <summary>
        /// 文档里允许的类型，打开的文件不能创建其它对象
        /// </summary>
        private static readonly Type[] DocumentTypes = { typeof(FlowDocument), typeof(TextElement), typeof(TableColumn), typeof(TextDecoration), typeof(TextDecorationCollection), typeof(SolidColorBrush), typeof(NullExtension) };

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="valRTB"></param>
        /// <param name="valPath"></param>
        public static void SaveContent(RichTextBox valRTB, string valPath)
        {
            var result = XamlWriter.Save(valRTB.Document);
            FileHelper.WriteFileString(valPath, result);
        }

        /// <summary>
        /// 打开，文件不是文档时提示并返回false，原内容不变
        /// </summary>
        public static bool OpenContent(RichTextBox valRTB, string valPath)
        {
            // The file is read outside the try, so its errors reach the caller instead of the
            // message box.
            var result = FileHelper.GetFileString(valPath);
            try
            {
                StringReader stringReader = new StringReader(result);
                XmlReader xmlReader = XmlReader.Create(stringReader);
                // A root of an allowed type that is not a FlowDocument fails the cast and is
                // reported the same way.
                valRTB.Document = (FlowDocument)XamlReader.Load(ReadDocumentNodes(xmlReader));
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// 读出XAML节点，遇到文档以外的类型时抛出异常
        /// </summary>
        private static System.Xaml.XamlReader ReadDocumentNodes(XmlReader valXmlReader)
        {
            System.Xaml.XamlXmlReader reader = new System.Xaml.XamlXmlReader(valXmlReader, XamlReader.GetWpfSchemaContext());
            System.Xaml.XamlNodeList nodes = new System.Xaml.XamlNodeList(reader.SchemaContext);
            while (reader.Read())
            {
                // Only object-start nodes are checked. Member and value nodes are copied as they
                // are.
                if (reader.NodeType == System.Xaml.XamlNodeType.StartObject && !Array.Exists(DocumentTypes, t => t.IsAssignableFrom(reader.Type.UnderlyingType)))
                    throw new XamlParseException("文件含有文档以外的内容：" + reader.Type.Name);
                nodes.Writer.WriteNode(reader);
            }
            // Closing the writer completes the node list so that GetReader can replay it.
            nodes.Writer.Close();
            return nodes.GetReader();
        }
    }
}
