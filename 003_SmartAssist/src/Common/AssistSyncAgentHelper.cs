/*
 * Wraps the native SEAgent.dll message channel for one registered module: it sends synchronous
 * action/data requests and hands incoming requests to a managed string callback. RegisterClient
 * stores the callback, keeps the two interop delegates in static fields and calls se_syn_register;
 * the result sets the shared static connection state. For an incoming message, _msgCallBackImp
 * decodes the action and data C strings as UTF-8 and lets the callback build a reply. The reply
 * goes back in an HGlobal buffer, which the release callback registered alongside frees with
 * FreeHGlobal. SendMessage works the other way: it passes NUL-terminated UTF-8 arrays and decodes
 * a reply of up to 2048 bytes.
 */
using System;
using System.Collections.Generic;
using PluginAPI;
using System.Runtime.InteropServices;
using System.Text;

namespace SmartAssist.Common
{
    /// <summary>
    /// 配套代理
    /// </summary>
    public class AssistSyncAgentHelper
    {
        /// <summary>
        /// 模块状态内部枚举
        /// </summary>
        private enum EmInnerState
        {
            /// <summary>
            /// In this class, state is only ever set to Connected, ConnectFailed or DisConnect;
            /// None is the starting value.
            /// </summary>
            None = 0,
            Connecting = 1,
            Connected = 2,
            ConnectFailed = 3,
            DisConnect = 4
        }

        [DllImport("SEAgent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int se_syn_register(int module, fnSyncChrCallBack synccallback, fnSyncChrDelResp delcallback);

        /// <summary>
        /// The agent writes its reply into response, which can hold at most resplength bytes.
        /// </summary>
        [DllImport("SEAgent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int se_syn_send(int module, byte[] action, byte[] data, byte[] response, int resplength);

        [DllImport("SEAgent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int se_msg_close();

        [DllImport("SEAgent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void se_buffer_delete(byte* buff);

        [DllImport("SEAgent.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr se_buffer_new(int length);

        #region 单例

        private static AssistSyncAgentHelper g_instance = null;

        /// <summary>
        /// Created on first access and shared by the static callbacks through g_instance.
        /// </summary>
        public static AssistSyncAgentHelper Instance
        {
            get
            {
                if (g_instance == null)
                    g_instance = new AssistSyncAgentHelper();
                return g_instance;
            }
        }

        #endregion 单例

        //模块连接状态
        private static EmInnerState state = EmInnerState.None;

        /// <summary>
        /// 注销模块
        /// </summary>
        /// <returns>处理结果</returns>
        public int Close()
        {
            // Calls se_msg_close whatever the current state is, and leaves state unchanged.
            return se_msg_close();
        }

        int _currentModule = 0;

        /// <summary>
        /// 注册模块
        /// </summary>
        /// <param name="moduleid">模块名</param>
        /// <returns>处理结果</returns>
        private int _registerClient(int moduleid)
        {
            int ret = -1;
            try
            {
                // A return of 0 means the module is registered; any other code marks the
                // connection as failed, and an exception such as a missing DLL gives -1.
                ret = se_syn_register(moduleid, MsgSyncCallBack_hand, MsgSyncDelResp_hand);
                if (ret == 0)
                    state = EmInnerState.Connected;
                else
                    state = EmInnerState.ConnectFailed;
            }
            catch (Exception)
            {
                state = EmInnerState.ConnectFailed;
                ret = -1;
            }

            return ret;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void fnSyncChrCallBack(byte* msgData, byte* data, byte** response);

        /// <summary>
        /// The static fields keep the delegates reachable for as long as the native side holds
        /// their function pointers; a collected delegate would leave the agent with a dangling
        /// pointer.
        /// </summary>
        private static fnSyncChrCallBack MsgSyncCallBack_hand;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void fnSyncChrDelResp(IntPtr resp);

        private static fnSyncChrDelResp MsgSyncDelResp_hand;

        /// <summary>
        /// Copies bytes up to the first NUL, or at most 10000 bytes, and decodes them as UTF-8. For
        /// example, 68 69 00 gives "hi". A null pointer, an empty string or any exception gives "".
        /// </summary>
        public static unsafe string IntPtrToStringArrayAnsi1(IntPtr ptr)
        {
            try
            {
                if (ptr == IntPtr.Zero || Marshal.ReadByte(ptr) == 0)
                {
                    return string.Empty;
                }

                // lsbuffer is one static list shared by all calls, so it is cleared before each
                // use.
                lsbuffer.Clear();
                byte* p = (byte*)(void*)ptr;
                byte* pstart = p;
                for (int i = 0; i < 10000; i++)
                {
                    if (*pstart != 0)
                    {
                        lsbuffer.Add((*pstart++));
                    }
                    else break;
                }

                if (lsbuffer.Count == 0)
                {
                    return string.Empty;
                }

                return Encoding.UTF8.GetString(lsbuffer.ToArray());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static List<byte> lsbuffer = new List<byte>();

        /// <summary>
        /// 将IntPTr指针转换为字符串
        /// </summary>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public static string IntPtrToStringArrayAnsi(IntPtr ptr)
        {
            // Reads the pointer with PtrToStringAuto and re-encodes the result as UTF-16 bytes. It
            // then counts the bytes before the first zero byte and decodes that prefix as UTF-8.
            if (Marshal.ReadByte(ptr) == 0)
                return string.Empty;

            string str = Marshal.PtrToStringAuto(ptr);
            byte[] byte_len = Encoding.Unicode.GetBytes(str);

            int length = 0;
            foreach (byte b in byte_len)
            {
                if (b == 0x00)
                {
                    break;
                }
                else
                    length++;
            }
            var result = Encoding.UTF8.GetString(byte_len, 0, length);

            return result;
        }

        /// <summary>
        /// Frees a reply buffer allocated with AllocHGlobal in _msgCallBackImp, once the native
        /// side passes the buffer back.
        /// </summary>
        private static void _syncChrDelRespImp(IntPtr resp)
        {
            LogHelper.WriteLog("_syncChrDelRespImp~~release dat~~~");
            Marshal.FreeHGlobal(resp);
        }

        private static unsafe void _msgCallBackImp(byte* action, byte* data, byte** respon)
        {
            try
            {
                string recvAction = IntPtrToStringArrayAnsi1((IntPtr)action);
                string recvData = IntPtrToStringArrayAnsi1((IntPtr)data);

                // Incoming messages are dropped when no instance or callback has been registered
                // yet.
                if (g_instance != null && g_instance._stringCallback != null)
                {
                    // A "server_close" action only marks the connection as DisConnect and gets no
                    // reply.
                    if (recvAction == "server_close")
                    {
                        state = EmInnerState.DisConnect;
                    }
                    else
                    {
                        StringBuilder response = new StringBuilder();
                        g_instance._stringCallback.Invoke(recvAction, recvData, ref response);
                        // An empty reply leaves *respon as the agent passed it, so no buffer is
                        // allocated.
                        if (response != null && response.Length > 0)
                        {
                            byte[] dataByteArray = Encoding.UTF8.GetBytes(response.ToString());
                            // One extra byte is allocated for the zero terminator so the agent can
                            // read the reply as a C string; "ok" becomes 3 bytes: 6F 6B 00.
                            IntPtr unmanagedPointer = Marshal.AllocHGlobal(dataByteArray.Length + 1);
                            Marshal.Copy(dataByteArray, 0, unmanagedPointer, dataByteArray.Length);
                            Marshal.WriteByte(unmanagedPointer, dataByteArray.Length, 0);
                            *respon = (byte*)unmanagedPointer.ToPointer();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("_msgCallBackImp error:" + ex.Message);
            }
        }

        SESyncStringMsgCallBack _stringCallback;

        public unsafe int RegisterClient(int module, SESyncStringMsgCallBack callback)
        {
            // Registering again while connected first closes the existing channel.
            if (state == EmInnerState.Connected)
            {
                Close();
            }
            _stringCallback = callback;
            _currentModule = module;

            // GC.KeepAlive only keeps a delegate reachable up to that call; the static fields are
            // what keep it alive afterwards.
            MsgSyncCallBack_hand = _msgCallBackImp;
            GC.KeepAlive(MsgSyncCallBack_hand);
            MsgSyncDelResp_hand = _syncChrDelRespImp;
            GC.KeepAlive(MsgSyncDelResp_hand);

            return _registerClient(_currentModule);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="module">模块名</param>
        /// <param name="action">指令</param>
        /// <param name="data">发送的数据</param>
        /// <param name="resp">接收的数据</param>
        /// <returns>处理结果</returns>
        public int SendMessage(int module, string action, string data, out string resp)
        {
            // resp stays null when the action is empty or the call throws.
            resp = null;
            try
            {

                if (!string.IsNullOrEmpty(action))
                {
                    // The agent reads both as C strings: each array ends with its terminating zero.
                    byte[] actionBytes = Encoding.UTF8.GetBytes(action + "\0");
                    byte[] dataBytes = null;
                    if (!string.IsNullOrEmpty(data))
                        dataBytes = Encoding.UTF8.GetBytes(data + "\0");
                    // Up to 2048 bytes of UTF-8 response are accepted, and the length is passed
                    // as the limit. A null or empty data string is sent as a null array.
                    byte[] response = new byte[2048];
                    int ret = se_syn_send(module, actionBytes, dataBytes, response, response.Length);
                    // The reply ends at the first zero byte; with no zero, all 2048 bytes are
                    // decoded. A reply of "ok" followed by a zero gives an index of 2 and the
                    // string "ok".
                    int responseLength = Array.IndexOf(response, (byte)0);
                    resp = Encoding.UTF8.GetString(response, 0, responseLength < 0 ? response.Length : responseLength);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SendMessage error:" + ex.Message);
            }

            // -2 is returned for an empty action or an exception, which keeps it apart from the
            // agent's own return codes.
            return -2;
        }
    }
}
