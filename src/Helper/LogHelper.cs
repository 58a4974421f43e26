/*
 * Writes timestamped text and exception details to a per-day log file in a folder under the
 * application's base directory. InitLogFile must run first: it creates the folder and the day's
 * empty file, and the string overload of WriteLogToFile can create a missing file but not a
 * missing folder. The exception overload formats its details and passes them to the string
 * overload. Any failure is rethrown as a new Exception whose message is the original exception's
 * text plus a note.
 */
using System;
using System.IO;
using System.Text;

namespace TALDAVEL.Framework.VCT.Helper
{
    public class LogHelper
    {
        private static string filePath = AppDomain.CurrentDomain.BaseDirectory + "日志2";
        /// <summary>
        /// The date is read at each use, so a process running past midnight writes to the new
        /// day's file.
        /// </summary>
        private static string logFileName { get { return filePath + "\\" + System.DateTime.Now.ToString("yyyy-MM-dd") + ".log"; } }
        /// <summary>
        /// 初始化文件目录和文件
        /// </summary>
        public static void InitLogFile()
        {
            #region 创建文件夹
            /* 1. 检查文件目录，没有就创建 */
            if (!Directory.Exists(filePath))
            {
                try
                {
                    Directory.CreateDirectory(filePath);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex + "创建目录失败！");
                }
            }
            #endregion

            #region 创建日志文件
            /* 2. 检查日志文件是否存在，不存在则创建 */
            if (!File.Exists(logFileName))
            {
                FileStream fileStream = null;
                try
                {
                    // File.Create leaves the new empty file open, so it is released at once to let
                    // the appends in WriteLogToFile open it.
                    fileStream = File.Create(logFileName);
                    fileStream.Dispose();
                    fileStream.Close();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex + "创建日志文件失败");
                }
            }
            #endregion
        }

        /// <summary>
        /// 执行记录
        /// </summary>
        /// <param name="logText"></param>
        public static void WriteLogToFile(string logText)
        {
            StreamWriter sw = null;

            try
            {
                // 将记录写入文件，TRUE为追加内容
                sw = new StreamWriter(logFileName, true, System.Text.UTF8Encoding.UTF8);

                // Each entry is one line holding the current time and the text, each wrapped in 【
                // 】 with two spaces of padding.
                sw.WriteLine("【  " + System.DateTime.Now.ToString() + "  】【  " + logText+ "  】");
                
            }
            catch (Exception ex)
            {
                throw new Exception(ex + "写入日志失败，检查！");
            }
            finally
            {
                // sw stays null when the StreamWriter constructor threw, so there is nothing to
                // flush or release.
                if (sw != null)
                {
                    sw.Flush();
                    sw.Dispose();
                    sw.Close();
                }
            }

        }

        /// <summary>
        /// 向文件中写入异常信息
        /// </summary>
        /// <param name="ex">异常类对象</param>
        public static void WriteLogToFile(Exception ex)
        {
            StringBuilder sb = new StringBuilder("");

            string currentTime = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]");

            // For a null exception the builder stays empty, so an entry with a timestamp and empty
            // text brackets is still written.
            if (ex != null)
            {
                sb.Append("\n");
                sb.Append(currentTime + "\n");
                sb.Append(ex.Message + "\n");
                sb.Append(ex.GetType()?.ToString() + "\n");
                sb.Append(ex.Source + "\n");
                sb.Append(ex.TargetSite?.ToString() + "\n");
                sb.Append(ex.StackTrace + "\n");
            }

            // The string overload adds its own timestamp prefix, and the leading newline puts the
            // details on the lines below it.
            WriteLogToFile(sb.ToString());
        }
    }
}
