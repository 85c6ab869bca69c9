/*
 * Sets up a WPF application that, at startup, registers logging handlers for three kinds of
 * unhandled exception (UI dispatcher, unobserved task and app domain), then runs CheckLicense
 * before the base startup. Each handler writes the message and stack or type to LogHelper, and the
 * dispatcher and domain handlers also show it in a message box. CheckDog reads a date string from
 * TalveFenCheckTool and accepts it only if it lies in the future. GetHttp signs a request with
 * timestamp, appid, nonce and an MD5 signature in headers, then sends it through HttpHelper.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading; 
using XPromterLite.Models;
using XPromterLite.Tools;

namespace XPromterLite
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Handlers are registered before CheckLicense so exceptions from later startup steps
            // can reach the logging code.
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            CheckLicense();

            base.OnStartup(e);
        }

        /// <summary>
        /// 校验加密狗，本地
        /// </summary>
        /// <returns></returns>
        private bool CheckDog()
        {
            string dogDateStr = "";
            // The return value of CheckValid is ignored; only the date string it outputs decides
            // the result.
            TalveFenCheckTool.CheckValid(out dogDateStr);
            DateTime dogDate;
            // An empty or unparsable string fails the check.
            if (DateTime.TryParse(dogDateStr, out dogDate))
            {
                // A date without a time parses as midnight, so a date equal to today already
                // counts as past.
                if (dogDate < DateTime.Now)
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

        private void CheckLicense()
        {
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            foreach (System.Exception ex in e.Exception.InnerExceptions)
            {
                string strLog = string.Format("异常类型：{0}\r\n来自：{1}\r\n异常内容：{2}",
                          ex.GetType(), ex.Source, ex.Message);
                LogHelper.WriteLog(strLog);
            }
            // Marks the exceptions as observed after logging so the runtime treats them as
            // handled.
            e.SetObserved();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string strLog = "Msg[" + ((Exception)e.ExceptionObject).Message + "] Stack[" + ((Exception)e.ExceptionObject).StackTrace + "]";
            LogHelper.WriteLog(strLog);

            MessageBox.Show(strLog);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string strLog = "Msg[" + e.Exception.Message + "] Stack" + e.Exception.StackTrace;
            LogHelper.WriteLog(strLog);

            MessageBox.Show(strLog);
        }


        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private HttpResult GetHttp(string url)
        {
            // 构建请求头
            WebHeaderCollection webHeaders = new WebHeaderCollection();
            // 请求头参数数据访问签名固定固化到代码中
            string timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
            string appid = "YOUR_APP_ID";
            string appsecret = "YOUR_APP_SECRET";
            // The "N" format gives 32 hex digits without dashes, of which the first 16 are kept.
            string nonce = Guid.NewGuid().ToString("N").Substring(0, 16);
            // The signature hashes appid, timestamp, nonce and secret joined in this order and
            // uppercased; the secret itself is not sent as a header.
            string signString = EncryptHelper.GenerateMD5(appid + timestamp + nonce + appsecret).ToUpper();
            webHeaders.Add("ts", timestamp);
            webHeaders.Add("appid", appid);
            webHeaders.Add("nonce", nonce);
            webHeaders.Add("sign", signString);
            // 构建访问条件
            HttpItem item = new HttpItem();
            item.Header = webHeaders;
            item.URL = url;
            item.Timeout = 300000;
            //发送请求
            HttpHelper http = new HttpHelper();
            return http.GetHtml(item);
        }
    }
}
