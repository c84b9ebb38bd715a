/*
 * Shows Windows toast notifications for the smart key through ToastContentBuilder from
 * Microsoft.Toolkit.Uwp.Notifications, using one shared instance reached through Instance. Each
 * feature region has a public Show method that picks one of its private builders. Each builder
 * pairs a picture under Res/Toast in the application folder with a Chinese title naming the scene
 * just switched to. All of these end in the private showToast, which lays out the title, the
 * feature picture, a hint line built around a key picture, and a fixed footer. The showToastTip
 * methods instead build text prompts, some with two buttons whose arguments come back to the app
 * when clicked.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;

namespace SmartKey.Common
{
    public class ToastHelper
    {
        /// <summary>
        /// Created on the first read of Instance and reused; the class keeps no other state, so
        /// nothing here records when a toast was last shown.
        /// </summary>
        private static ToastHelper g_instance = null;
        public static ToastHelper Instance
        {
            // 属性块
            get
            {
                if (g_instance == null)
                {
                    g_instance = new ToastHelper();
                }
                return g_instance;
            }
        }

        #region Dolby
        /// <summary>
        /// Used when mode is true: the title says the scene was switched and Dolby gives a better
        /// listening experience.
        /// </summary>
        private void showToast1(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_dolby.png";
            string title = "已为您切换为：" + scene + "，为您开启无与伦比的听觉体验。";
            showToast(imagePath, title);
        }
        /// <summary>
        /// Variant for mode false: the title suggests turning Dolby on, and a different picture is
        /// used.
        /// </summary>
        private void showToast11(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_dolby1.png";
            string title = "已为您切换为：" + scene + "，开启Dolby后可以为您带来无与伦比的听觉体验。";
            showToast(imagePath, title);
        }
        /// <summary>
        /// true picks the feature-on text and false the text that suggests enabling the feature;
        /// each region below repeats this pattern.
        /// </summary>
        public void ShowDolby(string scene, bool mode)
        {
            if (mode)
            {
                showToast1(scene);
            }
            else
            {
                showToast11(scene);
            }
        }
        #endregion


        #region Protection
        /// <summary>
        /// Protection pair: the true text says foreground apps get better bandwidth, and the false
        /// text suggests enabling bandwidth protection.
        /// </summary>
        private void showToast2(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_protection.png";
            string title = "已为您切换为：" + scene + "，为您前台应用提供更好的网络流量带宽。";
            showToast(imagePath, title);
        }
        private void showToast21(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_protection1.png";
            string title = "已为您切换为：" + scene + "，开启带宽保护后可以为您前台应用提供更好的网络流量带宽。";
            showToast(imagePath, title);
        }
        public void ShowProtection(string scene, bool mode)
        {
            if (mode)
            {
                showToast2(scene);
            }
            else
            {
                showToast21(scene);
            }
        }
        #endregion


        #region APSwitch
        /// <summary>
        /// WiFi switching pair: the picture is toast_ap or toast_ap1, chosen by the same true/false
        /// rule.
        /// </summary>
        private void showToast3(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_ap.png";
            string title = "已为您切换为：" + scene + "，为您选择最好WIFI网络接入。";
            showToast(imagePath, title);
        }
        private void showToast31(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_ap1.png";
            string title = "已为您切换为：" + scene + "，开启WIFI自动切换后可以为您选择最好WIFI网络接入。";
            showToast(imagePath, title);
        }
        public void ShowAPSwitch(string scene, bool mode)
        {
            if (mode)
            {
                showToast3(scene);
            }
            else
            {
                showToast31(scene);
            }
        }
        #endregion


        #region Microphone
        /// <summary>
        /// Microphone pair: the on text mentions noise filtering and privacy, and the off text
        /// suggests enabling noise cancelling.
        /// </summary>
        private void showToast4(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_microphone.png";
            string title = "已为您切换为：" + scene + "，更好的过滤噪音并保护您的隐私。";
            showToast(imagePath, title);
        }
        private void showToast41(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_microphone1.png";
            string title = "已为您切换为：" + scene + "，开启降噪后可以更好的过滤噪音并保护您的隐私。";
            showToast(imagePath, title);
        }
        public void ShowMicrophone(string scene, bool mode)
        {
            if (mode)
            {
                showToast4(scene);
            }
            else
            {
                showToast41(scene);
            }
        }
        #endregion




        #region Restore
        /// <summary>
        /// Restore pair: the on text promises fast reconnection, and the off text suggests enabling
        /// disconnect recovery.
        /// </summary>
        private void showToast5(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_restore.png";
            string title = "已为您切换为：" + scene + "，为您提供网络快速重连，永不断网。";
            showToast(imagePath, title);
        }
        private void showToast51(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_restore1.png";
            string title = "已为您切换为：" + scene + "，开启断网恢复可以为您提供网络快速重连，永不断网。";
            showToast(imagePath, title);
        }
        public void ShowRestore(string scene, bool mode)
        {
            if (mode)
            {
                showToast5(scene);
            }
            else
            {
                showToast51(scene);
            }
        }

        #endregion


        #region Color
        /// <summary>
        /// All four colour variants share one title and differ only in the picture.
        /// </summary>
        private void showToast6(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_color.png";
            string title = "已为您切换为：" + scene + "，为您还原更真实的色彩。";
            showToast(imagePath, title);
        }
        private void showToast61(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_color1.png";
            string title = "已为您切换为：" + scene + "，为您还原更真实的色彩。";
            showToast(imagePath, title);
        }
        private void showToast62(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_color2.png";
            string title = "已为您切换为：" + scene + "，为您还原更真实的色彩。";
            showToast(imagePath, title);
        }
        private void showToast63(string scene)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/toast_color3.png";
            string title = "已为您切换为：" + scene + "，为您还原更真实的色彩。";
            showToast(imagePath, title);
        }
        /// <summary>
        /// Only modes 2 to 5 show anything. Mode 2 picks toast_color, and modes 3 to 5 pick
        /// toast_color1 to toast_color3. Any other value returns without showing a toast.
        /// </summary>
        public void ShowColor(string scene, int mode)
        {
            switch (mode)
            {
                case 2:
                    showToast6(scene);
                    break;
                case 3:
                    showToast61(scene);
                    break;
                case 4:
                    showToast62(scene);
                    break;
                case 5:
                    showToast63(scene);
                    break;
            }

        }
        #endregion

        /// <summary>
        /// p is the detected scene and n is the preset one; the text asks whether to switch to p.
        /// The yes and no buttons carry smart_key_yes and smart_key_no with foreground activation.
        /// The footer matches the one showToast adds.
        /// </summary>
        public void showToastTip(string n, string p)
        {
            new ToastContentBuilder().AddArgument("contentId", "351")
                .AddText("发现您当前的使用场景（" + p + "）和您预设的场景（" + n + "）不同，是否自动为您切换为" + p + "？")
                .AddButton("是", ToastActivationType.Foreground, "smart_key_yes")
                .AddButton("否", ToastActivationType.Foreground, "smart_key_no")
                .AddVisualChild(new AdaptiveGroup()
                {
                    Children =
                    {
                        new AdaptiveSubgroup()
                        {
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = "每天仅会提示一次",
                                    HintStyle=AdaptiveTextStyle.Body,
                                    HintAlign=AdaptiveTextAlign.Right
                                }
                            }
                        },
                        new AdaptiveSubgroup()
                        {
                            HintWeight = 5
                        }
                    }
                })
                .Show();
        }

        /// <summary>
        /// Text-only notice with no buttons: the item named by n was uninstalled, so settings were
        /// restored to their defaults.
        /// </summary>
        public void showToastTip1(string n)
        {
            new ToastContentBuilder().AddArgument("contentId", "351")
                .AddText(n + "已经被卸载，无法启动相应功能，已经为您恢复为默认设置。")
                .Show();
        }

        /// <summary>
        /// Asks whether to download the missing app named by n. The no button comes first, and the
        /// arguments are smart_key_lva_no and smart_key_lva_yes.
        /// </summary>
        public void showToastTip2(string n)
        {
            new ToastContentBuilder().AddArgument("contentId", "351")
                .AddText(n + "功能应用没有安装，是否进行下载安装？")
                .AddButton("否", ToastActivationType.Foreground, "smart_key_lva_no")
                .AddButton("是", ToastActivationType.Foreground, "smart_key_lva_yes")
                .Show();
        }
        /// <summary>
        /// Same text and button order as showToastTip2. Only the LVARecorderApp_no and
        /// LVARecorderApp_yes arguments differ, which lets the click handling tell the two prompts
        /// apart.
        /// </summary>
        public void showToastTip3(string n)
        {
            new ToastContentBuilder().AddArgument("contentId", "351")
                .AddText(n + "功能应用没有安装，是否进行下载安装？")
                .AddButton("否", ToastActivationType.Foreground, "LVARecorderApp_no")
                .AddButton("是", ToastActivationType.Foreground, "LVARecorderApp_yes")
                .Show();
        }

        /// <summary>
        /// fileName must be an absolute path, because new Uri throws UriFormatException on a
        /// relative string; every caller builds it from AppDomain.CurrentDomain.BaseDirectory.
        /// imagePath is the small key picture inside the hint line, separate from the feature
        /// picture in fileName.
        /// </summary>
        private void showToast(string fileName, string title)
        {
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "Res/Toast/smart_key.png";

            ToastContentBuilder toastb = new ToastContentBuilder()
                .AddText(title, AdaptiveTextStyle.Base)
                .AddInlineImage(new Uri(fileName))
                .AddVisualChild(new AdaptiveGroup()
                {
                    Children =
                    {
                        new AdaptiveSubgroup()
                        {
                            // The weights 5, 2 and 11 split the hint row into text, key picture
                            // and text, so the sentence reads around the picture of the key.
                            HintWeight = 5,
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = "您可以点击键盘",
                                    HintStyle=AdaptiveTextStyle.Body,
                                    HintAlign=AdaptiveTextAlign.Auto
                                }
                            }
                        },
                        new AdaptiveSubgroup()
                        {
                            HintWeight = 2,
                            Children=
                            {
                                new AdaptiveImage()
                                {
                                    HintRemoveMargin = true,
                                    HintAlign=AdaptiveImageAlign.Stretch,
                                    Source=imagePath
                                }
                            }
                        },
                        new AdaptiveSubgroup()
                        {
                            HintWeight = 11,
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = "按键，随时调起智能引擎界面。",
                                    HintStyle=AdaptiveTextStyle.Body,
                                    HintAlign=AdaptiveTextAlign.Left
                                }
                            }
                        }
                    }
                });
            // The second group adds the right-aligned footer, with an empty subgroup of weight 5
            // taking space beside it. Show is called only after the whole content is built.
            toastb.AddVisualChild(new AdaptiveGroup()
            {
                Children =
                {
                    new AdaptiveSubgroup()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = "每天仅会提示一次",
                                HintStyle=AdaptiveTextStyle.Body,
                                HintAlign=AdaptiveTextAlign.Right
                            }
                        }
                    },
                    new AdaptiveSubgroup()
                    {
                        HintWeight = 5
                    }
                }
            })
                .Show();
        }
    }
}
