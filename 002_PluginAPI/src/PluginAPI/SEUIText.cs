/*
 * Holds display strings chosen once per process from the machine model. On first access the
 * singleton reads the stored family name, or queries and stores the machine type if none is
 * stored. It then sets the model flag either from a config.ini override or by exact match against
 * a fixed list of five family names. That flag picks the performance-mode labels, while the
 * color-profile labels are fixed. Callers read the results through properties that have no
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace PluginAPI
{
    public class SEUIText
    {
        private static SEUIText _instance = null;
        public static SEUIText Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SEUIText();
                }
                return _instance;
            }
        }


        private string family_name = "";

        private SEUIText()
        {
            // A non-empty stored value skips the native query. An empty one triggers the query,
            // and the result is written back so later runs reuse it.
            family_name = RegeditMonitor.Instance.GetFamilyName();
            if (string.IsNullOrEmpty(family_name))
            {
                StringBuilder sb = new StringBuilder(255);
                // The buffer capacity and the limit passed are both 255 characters.
                APIWraper.GetMachineType(sb, 255);
                family_name = sb.ToString();
                RegeditMonitor.Instance.SetFamilyName(family_name);
            }
            LogHelper.WriteLog("SEUIText GetMachineType " + family_name);
            // GetPrivateProfileInt returns the default 0 when the key or file is absent, so only
            // an explicit 1 forces the flag on. Any other value falls back to the list check.
            if(APIWraper.GetPrivateProfileInt("config", "showXPowerControl", 0, "C:\\programdata\\evritra\\SmartEngine\\config\\config.ini") == 1)
            {
                _IsYogaPro = true;
            }
            else
            {
                _IsYogaPro = _is_yoga_pro();
            }

            // This must run after the flag is set, because initItsText reads IsYogaPro.
            initItsText();
            initColorManagerText();
        }


        private ColorManagerText _color_manager_text;
        public ColorManagerText ColorManagerText
        {
            get
            {
                return _color_manager_text;
            }
        }
        private ITSText _its_text;
        public ITSText ItsText
        {
            get
            {
                return _its_text;
            }
        }
       
        private bool _IsYogaPro = false;    //裕龙pro
        public bool IsYogaPro
        {
            get
            {
                return _IsYogaPro;
            }
        }
 
        /// <summary>
        /// 是否裕龙pro的机型。判断依据：YogaPro 14s IRH8，YogaPro 14s ARP8，YogaPro 14s APH8，YogaPro 14s IRP8D，YogaPro 16s IRP8
        /// </summary>
        /// <returns></returns>
        private bool _is_yoga_pro()
        {
            List<string> machine_types = new List<string>() { "YogaPro 14s IRH8", "YogaPro 14s ARP8", "YogaPro 14s APH8","YogaPro 14s IRP8D", "YogaPro 16s IRP8" };            
            // The match is exact and case-sensitive, so a name with other spacing, an extra
            // suffix, or an empty name yields false.
            return machine_types.Contains(family_name);
        }
     
        private void initItsText()
        {
            _its_text = new ITSText();
            // Only the Eco and Turbo labels differ between the two branches; Auto and Geek are
            // identical.
            if (IsYogaPro)
            {
                //裕龙
                _its_text.Eco = "静谧模式";
                _its_text.Auto = "智能模式";
                _its_text.Turbo = "超能模式";
                _its_text.Geek = "极客模式";
            }
            else
            {
                //正常型号
                _its_text.Eco = "节能模式";
                _its_text.Auto = "智能模式";
                _its_text.Turbo = "野兽模式";
                _its_text.Geek = "极客模式";
            }

        }

        private void initColorManagerText()
        {
            _color_manager_text = new ColorManagerText();

            #region 色彩管理
            // Each profile has a long label with its intended use and a short label with the bare
            // name. For the default profile both are the same.
            _color_manager_text.Default = "出厂默认";
            _color_manager_text.Default1 = "出厂默认";
            _color_manager_text.SRGB = "sRGB（互联网浏览）";
            _color_manager_text.SRGB1 = "sRGB";
            _color_manager_text.Adobe = "Adobe RGB（设计 & 印刷）";
            _color_manager_text.Adobe1 = "Adobe RGB";
            _color_manager_text.P3 = "P3（摄影编辑）";
            _color_manager_text.P31 = "P3";
            #endregion
        }
    }
}
