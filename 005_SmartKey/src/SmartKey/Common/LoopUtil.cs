/*
 * Lists the installed app containers once, in the constructor. It calls the firewall API, copies
 * each element of the native array into _AppList and frees the array. A nonzero status leaves
 * _AppList empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SmartKey.Common
{
    /// <summary>
    /// The installed app containers (Store apps), from the Windows firewall API.
    /// </summary>
    public class LoopUtil
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct INET_FIREWALL_AC_CAPABILITIES
        {
            public uint count;
            public IntPtr capabilities;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct INET_FIREWALL_AC_BINARIES
        {
            public uint count;
            public IntPtr binaries;
        }

        /// <summary>
        /// Field order and types must match the native structure because the array stride is taken
        /// from Marshal.SizeOf of this struct; a change shifts every element after the first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct INET_FIREWALL_APP_CONTAINER
        {
            /// <summary>
            /// These two are copied only as pointer values, while the LPWStr fields become managed
            /// strings.
            /// </summary>
            internal IntPtr appContainerSid;
            internal IntPtr userSid;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string appContainerName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string displayName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string description;
            /// <summary>
            /// Kept only so the fields after them sit at the right offsets.
            /// </summary>
            private INET_FIREWALL_AC_CAPABILITIES capabilities;
            private INET_FIREWALL_AC_BINARIES binaries;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string workingDirectory;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string packageFullName;
        }

        [DllImport("FirewallAPI.dll")]
        private static extern uint NetworkIsolationEnumAppContainers(uint Flags, out uint pdwCntPublicACs, out IntPtr ppPublicACs);

        [DllImport("FirewallAPI.dll")]
        private static extern void NetworkIsolationFreeAppContainers(IntPtr pPublicAppCs);

        public List<INET_FIREWALL_APP_CONTAINER> _AppList = new List<INET_FIREWALL_APP_CONTAINER>();

        public LoopUtil()
        {
            uint count;
            IntPtr list;
            if (NetworkIsolationEnumAppContainers(0, out count, out list) != 0)
            {
                return;
            }
            int size = Marshal.SizeOf(typeof(INET_FIREWALL_APP_CONTAINER));
            for (int i = 0; i < count; i++)
            {
                // ToInt64 keeps the address sum in 64 bits. Element i starts at base + i x size,
                // e.g. element 2 at base + 2 x size.
                _AppList.Add((INET_FIREWALL_APP_CONTAINER)Marshal.PtrToStructure(new IntPtr(list.ToInt64() + i * size), typeof(INET_FIREWALL_APP_CONTAINER)));
            }
            // Freed only after every element has been copied.
            NetworkIsolationFreeAppContainers(list);
        }
    }
}
