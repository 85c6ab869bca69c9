/*
 * Validates a license text tied to a date and to this machine. The text carries a key and an
 * encrypted payload. The payload holds an expiry day followed by a machine code, which must equal
 * GetSerialNum's hash of the computer's information.
 */
using Newtonsoft.Json;
using System;
using System.Management;
using System.Net.Http;

namespace XPromterLite.Tools
{
    public class LicenseHelper
    {
        /// <summary>
        /// 检查期限
        /// </summary>
        /// <param name="valDeadLine"></param>
        /// <returns></returns>
        public static bool CheckDate(DateTime valDeadLine)
        {
            // The license stays valid up to and including the exact deadline instant.
            if (DateTime.Now > valDeadLine)
                return false;
            return true;
        }
        /// <summary>
        /// 检查许可信息
        /// </summary>
        /// <returns></returns>
        public static bool CheckLicenseInfo(string valLicense)
        {
            try
            {
                // The first line is the key. The second line is the Base64 form of the encrypted
                // payload.
                var lstStr = valLicense.Split('\n');
                var key = lstStr[0];

                var licInfo = EncryptHelper.Base64Decode(lstStr[1]);

                licInfo = EncryptHelper.DecryptRSA(licInfo, key);
                // The first eight characters are the yyyyMMdd day and the rest is the machine
                // code. The license still passes on the expiry day itself, and any exception along
                // the way returns false.
                if (licInfo.Length < 10)
                    return false;
                var deadline = licInfo.Substring(0, 8);
                DateTime b = DateTime.ParseExact(deadline, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                if (b < DateTime.Now.Date)
                    return false;
                deadline= licInfo.Substring(8);
                if (GetSerialNum() != deadline)
                    return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns></returns>
        public static string GetSerialNum()
        {
            return EncryptHelper.GetHash(ComputerHelper.GetComputerInfo());
        }
    }

}
