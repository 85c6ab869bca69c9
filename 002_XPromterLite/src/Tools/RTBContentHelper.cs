using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace XPromterLite.Tools
{
    /// <summary>
    /// 富文本内容的操作
    /// </summary>
    public class RTBContentHelper
    {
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

        public static void OpenContent(RichTextBox valRTB, string valPath)
        {
            var result = FileHelper.GetFileString(valPath);
            StringReader stringReader = new StringReader(result);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            valRTB.Document = (FlowDocument)XamlReader.Load(xmlReader);
        }

    }
}
