// Stand-in for the maker's presence-sensor client library (SmartSenseHsaRpcClient), which can't
// be had here. There is no sensor behind it: it keeps the settings it is given, as the sensor
// service would, returns them from GetAllSetting and tells every client when one changes.
using System;

namespace SmartSenseHsaRpcClient
{
    public class HumanPresenceDetection
    {
        public enum SensorType
        {
            Vc
        }

        [Flags]
        public enum YogaModeType
        {
            Normal = 1,
            Stand = 2,
            Tent = 4,
            Flat = 8
        }

        public enum PresenceLeaveWaitTimeType
        {
            Short,
            Medium,
            Long
        }

        public enum ApproachDistanceType
        {
            Near,
            Middle,
            Far
        }

        public enum PresenceLeaveDistanceType
        {
            Near,
            Middle,
            Far
        }

        public class HumanPresenceDetectionSetting
        {
            public bool? ApproachEnabled { get; set; }
            public bool? PresenceLeaveEnabled { get; set; }
            public SensorType? SensorType { get; set; }
            public bool? ApproachDistanceAutoAdjust { get; set; }
            public bool? PresenceLeaveDistanceAutoAdjust { get; set; }
            public bool? PresenceLeaveCameraAssist { get; set; }
            public bool? VideoAutoPauseResumeEnabled { get; set; }
            public bool? FaceIdRegistered { get; set; }
            public YogaModeType? EnabledYogaMode { get; set; }
            public PresenceLeaveWaitTimeType? PresenceLeaveWaitTime { get; set; }
            public ApproachDistanceType? ApproachDistance { get; set; }
            public PresenceLeaveDistanceType? PresenceLeaveDistance { get; set; }

            internal HumanPresenceDetectionSetting Copy()
            {
                return (HumanPresenceDetectionSetting)MemberwiseClone();
            }
        }

        /// <summary>
        /// The service's settings, shared by all its clients.
        /// </summary>
        private static readonly HumanPresenceDetectionSetting setting = new HumanPresenceDetectionSetting();
        private static readonly object settingLock = new object();
        private static Action statusUpdated;

        /// <summary>
        /// Raised on every client when a setting changes.
        /// </summary>
        public event Action StatusUpdated
        {
            add { statusUpdated += value; }
            remove { statusUpdated -= value; }
        }

        /// <summary>
        /// Bit 0 approach to wake, bit 1 leave to lock: both are served.
        /// </summary>
        public uint Capability
        {
            get { return 3; }
        }

        public HumanPresenceDetectionSetting GetAllSetting()
        {
            lock (settingLock)
            {
                return setting.Copy();
            }
        }

        public void SetApproachEnabled(bool enabled)
        {
            Update(() => setting.ApproachEnabled, value => setting.ApproachEnabled = value, enabled);
        }

        public void SetPresenceLeaveEnabled(bool enabled)
        {
            Update(() => setting.PresenceLeaveEnabled, value => setting.PresenceLeaveEnabled = value, enabled);
        }

        public void SetEnabledYogaMode(YogaModeType mode)
        {
            Update(() => setting.EnabledYogaMode, value => setting.EnabledYogaMode = value, mode);
        }

        public void SetApproachDistanceAutoAdjust(bool autoAdjust)
        {
            Update(() => setting.ApproachDistanceAutoAdjust, value => setting.ApproachDistanceAutoAdjust = value, autoAdjust);
        }

        public void SetPresenceLeaveDistanceAutoAdjust(bool autoAdjust)
        {
            Update(() => setting.PresenceLeaveDistanceAutoAdjust, value => setting.PresenceLeaveDistanceAutoAdjust = value, autoAdjust);
        }

        public void SetPresenceLeaveCameraAssist(bool cameraAssist)
        {
            Update(() => setting.PresenceLeaveCameraAssist, value => setting.PresenceLeaveCameraAssist = value, cameraAssist);
        }

        public void SetVideoAutoPauseResume(bool enabled)
        {
            Update(() => setting.VideoAutoPauseResumeEnabled, value => setting.VideoAutoPauseResumeEnabled = value, enabled);
        }

        public void SetApproachDistance(ApproachDistanceType distance)
        {
            Update(() => setting.ApproachDistance, value => setting.ApproachDistance = value, distance);
        }

        public void SetPresenceLeaveDistance(PresenceLeaveDistanceType distance)
        {
            Update(() => setting.PresenceLeaveDistance, value => setting.PresenceLeaveDistance = value, distance);
        }

        public void SetPresenceLeaveWaitTime(PresenceLeaveWaitTimeType waitTime)
        {
            Update(() => setting.PresenceLeaveWaitTime, value => setting.PresenceLeaveWaitTime = value, waitTime);
        }

        /// <summary>
        /// Stores the value; the clients are told only when it changed.
        /// </summary>
        private static void Update<T>(Func<T?> get, Action<T?> set, T value) where T : struct
        {
            lock (settingLock)
            {
                if (get().Equals(value))
                {
                    return;
                }
                set(value);
            }
            statusUpdated?.Invoke();
        }
    }
}
