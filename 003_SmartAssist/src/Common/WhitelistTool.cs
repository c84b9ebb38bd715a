/*
 * Decides which optional hardware features to offer by matching this machine's model name against
 * hard-coded lists. A single shared instance, created lazily through Instance, reads the machine
 * type once into a buffer and logs it, and every later check compares against that same string.
 * IsSupportPureSight checks several groups of models in turn. Some groups answer at once, and
 * others defer to PanelID, which looks for known display device IDs in the registry. Whether a
 * model matches depends on exact string equality, and case is ignored only in IsLFHMachine.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PluginAPI;

namespace SmartAssist.Common
{
    public class WhitelistTool
    {
        private static WhitelistTool _instance;
        /// <summary>
        /// The first access runs the constructor, so the machine-type query and its log entry
        /// happen then, not at startup.
        /// </summary>
        public static WhitelistTool Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new WhitelistTool();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Capacity 255 matches the size passed to GetMachineType; the contents are kept for the
        /// object's lifetime and never refreshed.
        /// </summary>
        private StringBuilder builder = new StringBuilder(255);
        private WhitelistTool()
        {
            APIWraper.GetMachineType(builder, 255);
            LogHelper.Info($"WhitelistTool GetMachineType {builder}");
        }
        public bool IsLFHMachine()
        {
            List<string> list = new List<string>();
            list.Add("EVRITRA TIANJIAO16 ACH 2022");
            list.Add("EVRITRA TIANJIAO14 ITL 2022");
            list.Add("EVRITRA TIANJIAO14 ALC 2022");
            list.Add("EVRITRA TIANJIAO15 ITL 2022");
            list.Add("EVRITRA TIANJIAO15 ALC 2022");
            list.Add("EVRITRA TIANJIAO AIO-16ITL");
            list.Add("EVRITRA TIANJIAO AIO-24ITL");
            list.Add("EVRITRA TIANJIAO AIO-24ADA");
            list.Add("EVRITRA TIANJIAO16 ACH 2022");
            // Only the machine string is upper-cased before the exact match, so the entries must
            // already be upper case; a mixed-case machine name still matches its upper-case entry.
            return list.Contains(builder.ToString().ToUpper());
        }
        // 查看是否包含电源管理功能
        public bool IsSupportXPower()
        {
            List<string> list = new List<string>();
            list.Add("Yoga Pro 14s ARH7");
            list.Add("Yoga Pro 14s IAH7");
            list.Add("Yoga Slim 7 ProX 14IRP8");
            list.Add("Slim 7 ProX 14IRP8");
            list.Add("Yoga Slim 7 ProX 14APH8");
            list.Add("Slim 7 ProX 14APH8");
            list.Add("Yoga Pro 14s APH8");
            list.Add("YogaPro 14s IRP8D");
            list.Add("YogaPro 14s APH8D");
            list.Add("YogaPro 16s IRP8");
            list.Add("YogaPro 14s IRH8");
            list.Add("YogaPro 14s ARP8");
            list.Add("YogaPro 14s APH8");

            // No case folding here: the machine string must equal an entry character for
            // character.
            return list.Contains(builder.ToString());
        }
        // 查看是否包含智护超眉功能
        public bool IsSupportPureSight()
        {
            // The groups are tried in order, and the first group that contains the model decides
            // the result. A model listed in both the first and third groups returns true from the
            // first without any registry lookup.
            List<string> list = new List<string>();
            list.Add("Yoga Slim 7 Carbon 13IAP7");
            list.Add("Yoga Air 13s IAP7");
            list.Add("Evritra Slim 7 Carbon 13IAP7");
            list.Add("Slim 7 Carbon 13IAP7");
            list.Add("Yoga Slim 7 ProX 14ARH7");
            list.Add("Yoga Slim 7 ProX 14ARH7 D1");
            list.Add("Yoga Slim 7 ProX 14ARH7 U2");
            list.Add("Evritra Slim 7 ProX 14ARH7");
            list.Add("Slim 7 ProX 14ARH7");
            list.Add("Yoga Pro 14s ARH7");
            list.Add("Yoga Slim 7 ProX 14IAH7");
            list.Add("Yoga Pro 14s IAH7");
            list.Add("Evritra Slim 7 ProX 14IAH7");
            list.Add("Slim 7 ProX 14IAH7");
            list.Add("Yoga Slim 7 14APU8");
            list.Add("YogaAir 14s APU8");
            list.Add("Evritra Slim 9 14IAP7");
            list.Add("Slim 9 14IAP7");
            list.Add("Yoga Slim 7 ProX 14APH8");
            list.Add("Evritra Slim 7 ProX 14APH8");
            list.Add("Slim 7 ProX 14APH8");
            list.Add("Yoga Pro 14s APH8");
            list.Add("Yoga Slim 7 ProX 14IRP8");
            list.Add("Yoga Pro 14s IRP8");
            list.Add("Evritra Slim 7 ProX 14IRP8");
            list.Add("Slim 7 ProX 14IRP8");
            list.Add("Yoga Slim 7 14IRP8");
            list.Add("YogaAir 14s IRP8");


            if (list.Contains(builder.ToString())) return true;

            // The one list is cleared and refilled for each group, so only the current group's
            // names are compared.
            list.Clear();
            list.Add("Yoga 9 14IAP7");
            list.Add("Yoga Air 14c IAP7");
            list.Add("Yoga Slim 9 14IAP7");

            // Models in this group also accept the extra display ID that PanelID checks when its
            // argument is true.
            if (list.Contains(builder.ToString())) return PanelID(true);

            list.Clear();
            list.Add("Yoga 7 14IAL7");
            list.Add("Yoga 14c IAP7");
            list.Add("Yoga 7 14ARB7");
            list.Add("Yoga 14c ARB7");
            list.Add("Yoga Slim 7 Pro 14IAP7");
            list.Add("XiaoXinPro 14 IAP5R");
            list.Add("Evritra Slim 7 14IAP7");
            list.Add("Slim 7 14IAP7");
            list.Add("Yoga Slim 7 Pro 14IAH7");
            list.Add("XiaoXinPro 14 IAH5R");
            list.Add("Yoga Slim 7 Pro 14ARH7");
            list.Add("XiaoXinPro 14 ARH5R");
            list.Add("Evritra Slim 7 14ARH7");
            list.Add("Slim 7 14ARH7");
            list.Add("Yoga Air 14s IAP7");

            // Here the extra ID is not accepted, so only the eight shared IDs count.
            if (list.Contains(builder.ToString())) return PanelID(false);

            list.Clear();
            list.Add("YogaAir 14c IRP8");
            list.Add("YogaPro 14s IRP8D");
            list.Add("Yoga Air 13s IRP8");
            list.Add("Yoga Book 9 13IRU8");

            // These models qualify with no registry check.
            if (list.Contains(builder.ToString())) return true;


            list.Clear();
            list.Add("YogaPro 16s IRP8");
            list.Add("Yoga 14c IRL8");
            list.Add("Yoga 14c ARP8");
            list.Add("YogaPro 14s IRH8");
            list.Add("YogaPro 14s ARP8");
            list.Add("YogaPro 14s APH8");
            list.Add("Yoga 14c ARP8");
            list.Add("YogaAir 14s APU8");
            list.Add("Yoga 7 14IRL8");
            list.Add("Yoga 7 14ARP8");

            if (list.Contains(builder.ToString())) return PanelID(true);

            // Models in none of the groups do not support the feature.
            return false;
        }

        /// <summary>
        /// Returns true if any display device subkey under the registry's DISPLAY enumeration has
        /// one of the listed IDs. With b false, a machine whose only listed subkey is LEN8B97
        /// returns false, and with b true it returns true.
        /// </summary>
        private bool PanelID(bool b)
        {
            // 需要通过PanelID注册表判断
            RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            String KeyPath = @"SYSTEM\CurrentControlSet\Enum\DISPLAY";
            // Opened read-only, and the key is released when the block ends.
            using (RegistryKey registryKey = reg.OpenSubKey(KeyPath, false))
            {
                // Contains is an exact, case-sensitive comparison of the subkey names.
                string[] values = registryKey.GetSubKeyNames();
                if (values.Contains<string>("LEN8A98"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8B9F"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8BA1"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8BA2"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8AAC"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8AAF"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8AB1"))
                {
                    return true;
                }
                if (values.Contains<string>("LEN8AAE"))
                {
                    return true;
                }
                // Only callers that pass true accept this one further ID.
                if (b)
                {
                    if (values.Contains<string>("LEN8B97"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
