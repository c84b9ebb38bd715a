/*
 * Bridges to the native agent library. One client module registers a callback for messages the
 * agent pushes, and any code can send a message to a numbered module and wait for its reply.
 * Outgoing text is passed as zero-terminated UTF-8, and replies come back in a fixed 2048-byte
 * buffer. Incoming messages are decoded and handed to the stored callback. A non-empty reply is
 * copied into unmanaged memory that the agent later frees through the delete callback. A static
 * state value records registration results and the server_close notice.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PluginAPI
{
    #region syn_engine_client
    public class SESyncAgentHelper
    {
        /// <summary>
        /// Cdecl to match the native side. The third argument receives the pointer to a reply that
        /// the callback allocates.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        unsafe private delegate void  fnSyncChrCallBack(byte* msgData, byte* data, byte** response);

        /// <summary>
        /// Called by the agent to release a reply buffer that the message callback handed to it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void fnSyncChrDelResp(IntPtr resp);

        [DllImport("SEAgent.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int se_syn_register(int module, fnSyncChrCallBack synccallback, fnSyncChrDelResp delcallback);

        [DllImport("SEAgent.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int se_syn_send(int module, byte[] action, byte[] data, byte[] response, int resplength);

        [DllImport("SEAgent.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int se_msg_close();

        [DllImport("SEAgent.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern void se_buffer_delete(byte* buff);

        [DllImport("SEAgent.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr se_buffer_new(int length);

        /// <summary>
        /// Kept in static fields so the delegates stay reachable while the agent holds function
        /// pointers to them. If they were collected, a later native call into them would fail.
        /// </summary>
        private static fnSyncChrCallBack MsgSyncCallBack_hand;

        private static fnSyncChrDelResp MsgSyncDelResp_hand;

        private SESyncStringMsgCallBack _stringCallback;
        
        private int _currentModule = 0;

        enum EmInnerState
        {
            None = 0,
            Connecting,         //正在连接
            Connected,          //已连接
            ConnectFailed,   //连接失败
            DisConnect          //断开连接
        }
        
        /// <summary>
        /// Shared by all instances and written by registration and by the server_close message.
        /// Only RegisterClient reads it here.
        /// </summary>
        private static EmInnerState state = EmInnerState.None;

        private static SESyncAgentHelper g_instance;

        public static SESyncAgentHelper Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new SESyncAgentHelper();
                }
                return g_instance;
            }
        }

        /// <summary>
        /// Closes the agent connection. RegisterClient calls it before registering again.
        /// </summary>
        public int Close()
        {
           return se_msg_close();
        }

        /// <summary>
        /// Returns 0 on success. Any other code, or an exception such as a missing native library,
        /// marks the state ConnectFailed, and the exception case returns -1.
        /// </summary>
        private int _registerClient(int moduleid)
        {
            int ret = -1;
            try
            {
                ret = se_syn_register(moduleid, MsgSyncCallBack_hand, MsgSyncDelResp_hand);
                if (ret == 0)
                    state = EmInnerState.Connected;
                else
                    state = EmInnerState.ConnectFailed;
            }
            catch (Exception ex)
            {
                state = EmInnerState.ConnectFailed;
                ret = -1;
            }
            return ret; //0成功
        }

        /// <summary>
        /// ptr must point to a zero-terminated buffer. Bytes up to the first zero are decoded as
        /// UTF-8; for example, 0x6F 0x6B 0x00 gives "ok", and a zero first byte gives an empty
        /// string.
        /// </summary>
        public static string IntPtrToStringArrayAnsi(IntPtr ptr)
        {
            if (Marshal.ReadByte(ptr) == 0)
                return string.Empty;

            // The agent hands over UTF-8 bytes up to a terminating zero.
            int decodeLength = 0;
            while (Marshal.ReadByte(ptr, decodeLength) != 0)
            {
                decodeLength++;
            }
            byte[] arrBytes = new byte[decodeLength];
            Marshal.Copy(ptr, arrBytes, 0, decodeLength);
            return Encoding.UTF8.GetString(arrBytes, 0, decodeLength);
        }

        //.提供释放resp的函数指针，由调用者释放
        private static void _syncChrDelRespImp(IntPtr resp)
        {
            // Frees with FreeHGlobal, so it must only receive pointers allocated by
            // _msgCallBackImp.
            LogHelper.WriteLog("_syncChrDelRespImp~~release dat~~~");
            Marshal.FreeHGlobal(resp);
        }

        //le消息处理
        unsafe private static void _msgCallBackImp(byte* action,byte* data, byte** respon)
        {
            // Everything is inside a try, so no managed exception travels back into the native
            // caller.
            try
            {
                string actionString = IntPtrToStringArrayAnsi((IntPtr)action);
                string dataString = IntPtrToStringArrayAnsi((IntPtr)data);

                // Messages that arrive before RegisterClient has stored a callback are dropped
                // without a reply.
                if (g_instance != null && g_instance._stringCallback != null)
                {
                    // server_close only updates the state. The callback is not called for it.
                    if (actionString == "server_close")
                    {
                        state = EmInnerState.DisConnect;
                    }
                    else
                    {
                        StringBuilder response = new StringBuilder();
                        g_instance._stringCallback(actionString, dataString, ref response);
                        // An empty reply leaves the response pointer untouched. Otherwise the
                        // buffer is one byte longer than the UTF-8 text to hold the terminating
                        // zero. Ownership passes to the agent, which releases it through
                        // _syncChrDelRespImp.
                        if (response != null && response.Length > 0)
                        {
                            byte[] resultBytes = Encoding.UTF8.GetBytes(response.ToString());
                            IntPtr respPtr = Marshal.AllocHGlobal(resultBytes.Length + 1);
                            Marshal.Copy(resultBytes, 0, respPtr, resultBytes.Length);
                            Marshal.WriteByte(respPtr, resultBytes.Length, 0);
                            *respon = (byte*)respPtr.ToPointer();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog("_msgCallBackImp error:" + ex.Message);
            }
        }

        /// <summary>
        /// An existing connection is closed before re-registering. The callback and delegate fields
        /// are set before the native register call so the agent receives live function pointers.
        /// Returns 0 on success.
        /// </summary>
        unsafe public int RegisterClient(int module, SESyncStringMsgCallBack callback)
        {
            if(state == EmInnerState.Connected)
            {
                Close();
            }

            _stringCallback = callback;
            _currentModule = module;
            MsgSyncCallBack_hand = _msgCallBackImp;
            GC.KeepAlive(MsgSyncCallBack_hand);

            MsgSyncDelResp_hand = _syncChrDelRespImp;
            GC.KeepAlive(MsgSyncDelResp_hand);

            return _registerClient(_currentModule);
        }

        /// <summary>
        /// Returns -2, with resp null, when action is empty or an exception occurs. Otherwise it
        /// returns the agent's code and sets resp even when that code signals failure.
        /// </summary>
        public int SendMessage(int module,string action,string data,out string resp)
        {
            resp = null;
            try
            {
                if (!string.IsNullOrEmpty(action))
                {
                    // The agent reads both as C strings: each array ends with its terminating zero.
                    byte[] actionByte = Encoding.UTF8.GetBytes(action + "\0");
                    byte[] dataBytes = null;
                    // An empty data string is passed as a null array rather than an empty C
                    // string.
                    if (string.IsNullOrEmpty(data) == false)
                        dataBytes = Encoding.UTF8.GetBytes(data + "\0");

                    // The reply comes back as UTF-8 bytes up to a terminating zero.
                    byte[] respData = new byte[2048];

                    int ret = se_syn_send(module, actionByte, dataBytes, respData, respData.Length);
                    // A reply with no zero byte fills the buffer and is decoded in full, so at
                    // most 2048 bytes of reply are read. Example: "ok" followed by a zero gives
                    // index 2, and resp is "ok".
                    int respLength = Array.IndexOf(respData, (byte)0);
                    resp = Encoding.UTF8.GetString(respData, 0, respLength < 0 ? respData.Length : respLength);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SendMessage error:" + ex.Message);
            }
            return -2;
        }
    }
    #endregion
}
