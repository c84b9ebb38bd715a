/*
 * Decides whether three libraries beside the executable may be used, accepting each one either by
 * a cached MD5 hash or by a valid embedded signature. CheckDll first loads the cache from a file
 * in the install directory into dic_name_hash. It then checks the libraries in a fixed order and
 * stops at the first failure. A library accepted by signature adds its hash to the cache and sets
 * is_hash_set, and only then is the whole cache written back to the same file. Errors while
 * loading or saving the cache are logged and never fail the check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace PluginAPI
{
    /// <summary>
    /// 引用的dll检查
    /// </summary>
    public class SECheckDll
    {
        private static SECheckDll g_instance;

        public static SECheckDll Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new SECheckDll();
                }
                return g_instance;
            }
        }

        /// <summary>
        /// Maps a lower-case library name such as "seagent" to its 32-character lower-case hex MD5.
        /// </summary>
        private Dictionary<string, string> dic_name_hash = new Dictionary<string, string>();
        /// <summary>
        /// Set only when a library passed by signature and its hash was added. This flag is what
        /// triggers the write-back.
        /// </summary>
        private bool is_hash_set = false;

        public bool CheckDll()
        {
            string filePath = string.Empty;
            try
            {
                filePath = GetVersion();
                if (File.Exists(filePath))
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Binder = new ByteArrayOnlyBinder();

                        // The binder throws for every type it is asked to resolve, so any content
                        // that needs a type lookup fails here. That exception, or a null result
                        // that breaks the loop below, is caught and leaves the cache empty.
                        byte[] bytes = bf.Deserialize(fs) as byte[];
                        
                        List<byte> one = new List<byte>();
                        ASCIIEncoding encoding = new ASCIIEncoding();
                        // Byte 4 separates records. Every other byte is raised by 10 before ASCII
                        // decoding, and each record reads name:hash. Bytes after the last
                        // separator are never stored.
                        foreach (byte ch in bytes)
                        {
                            if (ch == (byte)4)
                            {
                                if (one.Count > 0)
                                {
                                    byte[] byteArray = one.ToArray();
                                    string onelineStr = encoding.GetString(byteArray);
                                    string[] oneStrArray = onelineStr.Split(':');
                                    if (oneStrArray.Length >= 2)
                                    {
                                        // A later record for the same name overwrites an earlier
                                        // one.
                                        dic_name_hash[oneStrArray[0]] = oneStrArray[1];
                                        one.Clear();
                                    }
                                }
                            }
                            else
                            {
                                one.Add((byte)(ch + 10));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckDll get wvt error :" + ex.Message);
            }

            // Library paths are built from the executable's folder, so the current working
            // directory plays no part.
            string exeRoot = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string path = exeRoot + "\\Wrapplugin.dll";
            // The first failure returns false and skips the remaining libraries. Hashes learned
            // earlier in the same call are then not saved.
            if (!CheckOneDll("wrapplugin", path))
            {
                LogHelper.WriteLog("CheckDll Wrapplugin.dll is failure, filePath :" + path);
                return false;
            }

            path = exeRoot + "\\SEAgent.dll";
            if (!CheckOneDll("seagent", path))
            {
                LogHelper.WriteLog("CheckDll SEAgent.dll is failure, filePath :" + path);
                return false;
            }

            path = exeRoot + "\\DataPlugin.dll";
            if (!CheckOneDll("dataplugin", path))
            {
                LogHelper.WriteLog("CheckDll DataPlugin.dll is failure, filePath :" + path);
                return false;
            }


            try
            {
                // filePath is empty when the cache path could not be built. is_hash_set is false
                // when every library matched its cached hash. In both cases nothing is written.
                if ((!string.IsNullOrEmpty(filePath)) && is_hash_set)
                {
                    byte splitStr = (byte)4;
                    List<byte> bytes = new List<byte>();
                    // The written layout mirrors the reader: a leading separator, then each record
                    // with every byte lowered by 10 and followed by a separator. For example, the
                    // character 'a' (97) is stored as 87.
                    bytes.Add(splitStr);
                    foreach (var item in dic_name_hash)
                    {
                        string oneStr = item.Key + ":" + item.Value;
                        byte[] byteArray = System.Text.Encoding.ASCII.GetBytes(oneStr);
                        byte[] b = new byte[byteArray.Length];
                        for (int i = 0; i < byteArray.Length; i++)
                        {
                            b[i] = (byte)(byteArray[i] - 10);
                        }
                        bytes.AddRange(b);
                        bytes.Add(splitStr);
                    }

                    byte[] bytesArray = bytes.ToArray();
                    using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Serialize(fs, bytesArray); //将bytes序列化写入文件夹
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckDll set wvt error :" + ex.Message);
            }

            // Reaching this point means all three libraries passed, whatever happened while saving
            // the cache.
            return true;
        }


        /// <summary>
        /// Builds the cache file path from the install path plus "wvt_" and the path's last folder
        /// name. Example: C:\Apps\Engine\ splits into C:, Apps, Engine and an empty element; the
        /// empty last element is skipped, giving C:\Apps\Engine\wvt_Engine. An empty install path
        /// gives a single empty element, and index -1 throws, which CheckDll catches.
        /// </summary>
        private string GetVersion()
        {
            string evritraInstallPath = RegeditMonitor.Instance.GetEvritraInstallPath();
            string[] strArray = evritraInstallPath.Split('\\');
            string end = strArray[strArray.Length - 1];
            if(string.IsNullOrEmpty(end))
            {
                end = strArray[strArray.Length - 2];
            }
            return Path.Combine(evritraInstallPath, "wvt_" + end);
        }

        /// <summary>
        /// A missing file fails at once. If the file's MD5 equals the cached value, the library
        /// passes without a signature check. Otherwise it must carry a signature that the WinTrust
        /// check accepts.
        /// </summary>
        private bool CheckOneDll(string name, string path)
        {
            bool haveHashCode = false;
            string hashCode = string.Empty;
            try
            {
                if (!File.Exists(path))
                {
                    LogHelper.WriteLog("CheckDll " + name + " exists filePath :" + path);
                    return false;
                }
                hashCode = GetMD5HashFromFile(path).ToLower();
                if(dic_name_hash.ContainsKey(name) && dic_name_hash[name] == hashCode)
                {
                    haveHashCode = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckDll " + name + " error: " + ex.Message + " ");
            }

           

            try
            {
                if (!haveHashCode)
                {
                    // CreateFromSignedFile throws for an unsigned file, and the catch turns that
                    // into false. An unsigned library therefore never passes without a matching
                    // cached hash.
                    if (X509Certificate.CreateFromSignedFile(path) != null)
                    {
                        if (!Security.WinTrust.WinTrust.VerifyEmbeddedSignature(path))
                        {
                            LogHelper.WriteLog("CheckDll " + name + " ver = false");
                            return false;
                        }
                        // hashCode is empty only if hashing failed above. The library still passes
                        // by signature, but nothing is cached for it.
                        if (!string.IsNullOrEmpty(hashCode))
                        {
                            dic_name_hash[name] = hashCode;
                            is_hash_set = true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("VerifyEmbeddedSignature " + name + " error: " + ex.Message + " ");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns 32 lower-case hex characters, two per byte of the 16-byte digest. File errors
        /// propagate to the caller.
        /// </summary>
        public string GetMD5HashFromFile(string fileName)
        {
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Set on the reader so that every type lookup ends in a SerializationException.
        /// </summary>
        private sealed class ByteArrayOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new SerializationException("Unexpected type in wvt file: " + typeName);
            }
        }
    }
}
