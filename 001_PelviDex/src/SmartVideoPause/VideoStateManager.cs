/*
 * Reads a process's audio state from the default multimedia render device through NAudio's Core
 * Audio wrappers. GetAudioSessionById finds the first session owned by a process ID, and both
 * state methods build on it: one casts the session state, the other classifies the session's peak
 * meter level. Failures are caught and come back as null, an empty name or UnKnown.
 */
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using PluginAPI;
using PelviDex.Models;
namespace PelviDex.SmartVideoPause
{
    public class VideoStateManager
    {
        private MMDeviceEnumerator _MMDeviceEnumerator;
        public VideoStateManager()
        {
            _MMDeviceEnumerator = new MMDeviceEnumerator();
        }
        /// <summary>
        /// Returns null when the default endpoint has no sessions, none belongs to pId, or a call
        /// throws. The linear search stops at the first matching session.
        /// </summary>
        public AudioSessionControl GetAudioSessionById(int pId)
        {
            AudioSessionControl result = null;

            try
            {
                _MMDeviceEnumerator?.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.All);
                SessionCollection sessionCollection = _MMDeviceEnumerator?.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia)?.AudioSessionManager?.Sessions;
                if (sessionCollection == null || sessionCollection.Count == 0)
                {
                    LogHelper.WriteLog("HPD video sessions can not find");
                    return result;
                }
                for (int i = 0; i < sessionCollection.Count; i++)
                {
                    if (sessionCollection[i]?.GetProcessID == pId)
                    {
                        result = sessionCollection[i];
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
            }

            return result;
        }
        /// <summary>
        /// Returns null when no running process has the ID, and an empty string only when
        /// enumerating processes throws.
        /// </summary>
        public string GetProcessNameByPid(int pId)
        {
            string result = "";

            try
            {
                result = Process.GetProcesses().Where(x => x.Id == pId).FirstOrDefault()?.ProcessName;
            }
            catch (Exception ex)
            {

            }

            return result;
        }
        /// <summary>
        /// The cast relies on AudioSessionState's values 0, 1 and 2 lining up with InActive, Active
        /// and Expired. With no session the result stays UnKnown.
        /// </summary>
        public VideoStateType GetVideoStateBySession(int pId)
        {
            VideoStateType result = VideoStateType.UnKnown;
            try
            {


                AudioSessionControl sessionControl = GetAudioSessionById(pId);

                if (sessionControl == null)
                {
                    return result;
                }
                result = (VideoStateType)sessionControl.State;

            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e.Message);
            }


            return result;

        }
        /// <summary>
        /// Classifies by the session's peak meter value rather than by its session state; a missing
        /// session or meter gives MasterPeakValueIsNull.
        /// </summary>
        public VideoStateType GetVideoStateByAudioEndpointVolume(int pId)
        {
            VideoStateType result = VideoStateType.UnKnown;
            try
            {
                AudioSessionControl sessionControl = GetAudioSessionById(pId);
                float? masterPeakValue = sessionControl?.AudioMeterInformation?.MasterPeakValue;

                if (masterPeakValue == null)
                {

                    LogHelper.WriteLog("HPD video VideoStateManager GetVideoStateByAudioEndpointVolume masterPeakValue = null");
                    result = VideoStateType.MasterPeakValueIsNull;
                    return result;
                }
                // A zero peak splits on session state: an active session gives InActiveOrMute, any
                // other gives InActive.
                if (masterPeakValue == 0f)
                {
                    if (sessionControl.State == AudioSessionState.AudioSessionStateActive)
                    {
                        result = VideoStateType.InActiveOrMute;
                    }
                    else
                    {
                        result = VideoStateType.InActive;
                    }

                }
                // These checks run in sequence and a later one overwrites an earlier result. For
                // example, 0.25 gives Active, and a negative peak ends as InActive even when its
                // text contains an exponent.
                if (masterPeakValue > 0f || masterPeakValue.ToString().Contains("E-"))
                {
                    result = VideoStateType.Active;
                }
                if (masterPeakValue < 0f)
                {
                    result = VideoStateType.InActive;
                }
                LogHelper.WriteLog($"HPD video VideoStateManager GetVideoStateByAudioEndpointVolume masterPeakValue:{masterPeakValue}, sessionState:{sessionControl.State}, ProcessID: {sessionControl.GetProcessID}，state:{result}");

            }
            catch (Exception)
            {
            }
            // UnKnown survives only if an exception occurs before any branch sets a value.
            return result;

        }
    }
}
