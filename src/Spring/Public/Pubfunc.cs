/*
 * Turns objects into Base64 text and back with BinaryFormatter, so that typed object graphs can
 * travel inside text messages. Also appends timestamped lines to a log file.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Spring.Public
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class Pubfunc
    {
        /// <summary>
        /// 对象序列化为可在消息中传送的文本（保留类型和引用）
        /// </summary>
        public static string ObjectToString(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                // Base64 turns the binary stream into plain ASCII text.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static object StringToObject(string str)
        {
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
            {
                return new BinaryFormatter().Deserialize(ms);
            }
        }

        /// <summary>
        /// 写日志
        /// </summary>
        public static void WriteLog(string message, string logName)
        {
            // The file name is logName plus ".log", relative to the working directory. Each line
            // starts with the local time.
            File.AppendAllText(logName + ".log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
        }
    }
}
