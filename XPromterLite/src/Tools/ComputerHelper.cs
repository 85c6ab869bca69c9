using System.Management;
using System.Text;

namespace XPromterLite.Tools
{
    public class ComputerHelper
    {
        /// <summary>
        /// The machine's identity: the processor id, the main board's serial number and the BIOS
        /// serial number, read through WMI and joined.
        /// </summary>
        public static string GetComputerInfo()
        {
            return GetWmiValue("Win32_Processor", "ProcessorId")
                + GetWmiValue("Win32_BaseBoard", "SerialNumber")
                + GetWmiValue("Win32_BIOS", "SerialNumber");
        }

        /// <summary>
        /// The property of every instance of the class, joined; empty where WMI has none.
        /// </summary>
        private static string GetWmiValue(string valClassName, string valPropertyName)
        {
            StringBuilder value = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + valPropertyName + " FROM " + valClassName))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    value.Append(item[valPropertyName]);
                }
            }
            return value.ToString().Trim();
        }
    }
}
