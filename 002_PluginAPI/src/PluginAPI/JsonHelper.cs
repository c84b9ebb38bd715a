/*
 * Wraps Newtonsoft.Json to turn objects into JSON text and to read objects back from a string or a
 * file. Both read methods catch every exception and return default(T) instead.
 */
#region using...

using System;
using System.IO;
using Newtonsoft.Json;

#endregion using...

namespace PluginAPI
{
    /// <summary>
    /// Json解析类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// Object转换为Json字符串
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string ToJSON(object o)
        {
            // A null object gives a null string rather than the JSON text "null".
            if (o == null)
            {
                return null;
            }
            return JsonConvert.SerializeObject(o);
        }


        /// <summary>
        /// Json字符串转为泛型对象
        /// </summary>
        /// <typeparam name="T">泛型类</typeparam>
        /// <param name="input">json字符串</param>
        /// <returns></returns>
        public static T FromJSON<T>(string input)
        {
            // Any exception during parsing gives default(T), so a caller cannot tell a failed
            // parse from JSON that really holds null or, for value types, zero.
            try
            {
                T t = JsonConvert.DeserializeObject<T>(input);
                return t;
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Json字符串转为泛型对象
        /// </summary>
        /// <typeparam name="T">泛型类，必须是有效的void构造函数 (也就是说，T必须不能是抽象类型)。
        /// 该对象还必须包含该属性（配置文件中的所有属性数量、类型）与反序列化的JSON匹配 </typeparam>
        /// <param name="path">JSON文件相对路径</param>
        /// <returns></returns>
        public static T ReadFromJsonPath<T>(string path)
        where T : class
        {
            try
            {
                // A relative path is resolved against the process's current directory. A missing
                // file, a read error or bad JSON all end in the catch and return null.
                using (StreamReader file = File.OpenText(path))
                {

                    object rebuild = file.ReadToEnd();
                    var result = rebuild as string;
                    var t = JsonConvert.DeserializeObject<T>(result);
                    return t;
                }
            }
            catch (Exception)
            {
                return default(T);
            }

        }

    }
}
