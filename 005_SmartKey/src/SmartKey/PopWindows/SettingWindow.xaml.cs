/*
 * Settings window where the user picks which program a given Mode launches, from a list of
 * installed packaged apps and Start Menu shortcuts. On load it builds the filter tables, shows the
 * program currently assigned to SelectMode on the top button, prepares a fixed default entry,
 * lists packaged apps read from their AppxManifest.xml files, and then queues a UI-thread pass
 * that merges Start Menu .lnk targets into the same dictionary and rebuilds the list. Entries are
 * keyed by launch target so duplicates collapse, sorted by name, and set() collapses the list
 * entry that matches the current assignment. Clicking an entry writes a ProgramScene into the Mode
 * dictionary passed to the constructor, which the caller reads back through GetDic.
 */
using Newtonsoft.Json;
using PluginAPI;
using SmartKey.UControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace SmartKey.PopWindows
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window, INotifyPropertyChanged
    {

        // Create the OnPropertyChanged method to raise the event 

        public event PropertyChangedEventHandler PropertyChanged; //创建属性改变事件处理程序

        // 发出属性改变通知
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // The event field is null while nothing is subscribed, so invoking it unchecked would
            // throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));  //引发PropertyChanged事件
            }
        }

        //类方法 ，属性改变时引发PropertyChanged事件
        public Mode SelectMode
        {
            get
            {
                return this.Select_mode;
            }
            set
            {
                // Notifications are raised only on a real change, so setting the same Mode again
                // does not trigger bindings.
                if (this.Select_mode != value)               //判断属性值是否有变化
                {
                    this.Select_mode = value;                //设置新值
                    // The string has to match the property name exactly, or bindings listening for
                    // SelectMode never refresh.
                    this.OnPropertyChanged("SelectMode");    //传递属性名，引发PropertyChanged事件，需要注意拼写 
                }
            }
        }
        /// <summary>
        /// Backing field; starts at Mode.Work until the constructor assigns the requested mode.
        /// </summary>
        private Mode Select_mode = Mode.Work;

        /// <summary>
        /// The list button currently collapsed because it matches the selected program; set() makes
        /// it visible again before hiding another, so at most one entry is hidden.
        /// </summary>
        private CustomizeRadioButton c;
        /// <summary>
        /// The same dictionary object the caller passed in, so Btn_Click edits the caller's data
        /// directly and GetDic hands back that same object.
        /// </summary>
        private Dictionary<Mode, ProgramScene> dic_mode_p = new Dictionary<Mode, ProgramScene>();
        /// <summary>
        /// Icon used for ProgramType 0 (the default entry) and as the starting image in
        /// Init_customize_btn.
        /// </summary>
        BitmapImage Default_image5 = new BitmapImage(new Uri("pack://application:,,,/SmartKey;component/Res/Customize/DefaultValue5.png"));
        /// <summary>
        /// Every selectable entry, keyed by launch target: "containerName!Id" for packaged apps and
        /// the resolved exe path for shortcuts; writing an existing key replaces the earlier model.
        /// </summary>
        private Dictionary<string, FilePathModel> Dic_exe = new Dictionary<string, FilePathModel>();
        /// <summary>
        /// Packaged app display names that GetUWP skips entirely.
        /// </summary>
        private List<string> _lst_unlist_software = new List<string>();
        /// <summary>
        /// Maps a lowercased package container name to the display name GetUWP shows in place of
        /// the package's own name.
        /// </summary>
        private Dictionary<string, string> _dic_unlist_software = new Dictionary<string, string>();

        /// <summary>
        /// dic must contain mode as a key; Init_customize_btn indexes it directly whenever the
        /// dictionary is not empty.
        /// </summary>
        public SettingWindow(Dictionary<Mode, ProgramScene> dic, Mode mode)
        {
            InitializeComponent();
            dic_mode_p = dic;
            SelectMode = mode;
            // Binding to the window itself lets the XAML reach SelectMode and receive its change
            // notifications.
            this.DataContext = this;
            // Places the window near the bottom-right corner of the primary screen using fixed
            // pixel offsets.
            this.Top = SystemParameters.PrimaryScreenHeight - 423 - 249;
            this.Left = SystemParameters.PrimaryScreenWidth - 473;
            // The list building runs once the window has loaded, not in the constructor.
            Loaded += SettingWindow_Loaded;
        }

        private void SettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Both tables must be filled before GetUWP reads them.
            initUnlistSoftware();
            initUnlistSoftware1();
            // The top button and the default entry need their Tags set first, because set() reads
            // both.
            Init_customize_btn(SelectMode);
            DefaultValue();
            // Clears any existing list entries before GetUWP adds the packaged apps.
            this.stackPanel.Children.Clear();
            GetUWP();
            // GetExe only queues its work on the dispatcher, so the set() call just below runs
            // first against the packaged-app list, and the queued pass later clears and rebuilds
            // the whole list.
            GetExe();
            set();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Returns the dictionary given to the constructor, including any changes made by
        /// Btn_Click.
        /// </summary>
        public Dictionary<Mode, ProgramScene> GetDic()
        {
            return dic_mode_p;
        }

        private void Init_customize_btn(Mode mode)
        {
            // With an empty dictionary the top button keeps whatever it already shows.
            if (dic_mode_p.Count <= 0)
            {

            }
            else
            {
                // ProgramType picks the icon source: 0 uses the default image, 1 takes the icon
                // associated with the exe at Filepath, 2 loads the image file at ImagePath.
                ImageSource image = Default_image5;

                if (dic_mode_p[mode].ProgramType == 0)
                {
                    image = Default_image5;
                }
                else if (dic_mode_p[mode].ProgramType == 1)
                {
                    BitmapSource bitmapSource = AssistTool.GetAssociatedIconSource(dic_mode_p[mode].Filepath);
                    image = bitmapSource;
                }
                else if (dic_mode_p[mode].ProgramType == 2)
                {
                    // ImagePath has to be an absolute path, because the Uri is built with
                    // UriKind.Absolute.
                    image = new BitmapImage(new Uri(dic_mode_p[mode].ImagePath, UriKind.Absolute)); ;
                }

                customize_btn.GroupName = "dic_str_exe";
                customize_btn.Text = dic_mode_p[mode].Name;
                customize_btn.Source = image;
                // The Tag holds the ProgramScene itself; set() reads its Filepath to find which
                // list entry to hide.
                customize_btn.Tag = dic_mode_p[mode];
                customize_btn.IsChecked = true;
            }
        }

        private void DefaultValue()
        {
            //默认列表添加快速检索
            FilePathModel file_model = new FilePathModel { Name = "快速检索", FileTargetPath = "DefaultValue5", ExeImage = Default_image5, ProgramType = 0 };
            _default_btn.Text = file_model.Name;
            _default_btn.Source = file_model.ExeImage;
            _default_btn.GroupName = "dic_str_exe";
            // When clicked, Btn_Click turns this FilePathModel into a ProgramScene with
            // ProgramType 0.
            _default_btn.Tag = file_model;
        }

        /// <summary>
        /// Hides the one list entry whose target equals the Filepath of the scene on the top
        /// button, so the current choice is not shown twice, and restores the entry hidden before;
        /// it does nothing when the panel or the scene is missing.
        /// </summary>
        private void set()
        {
            if (this.stackPanel == null) return;
            ProgramScene program_scene = customize_btn.Tag as ProgramScene;
            if (program_scene == null) return;
            FilePathModel file_model = _default_btn.Tag as FilePathModel;
            // The default entry is checked first because it sits outside stackPanel and the loop
            // below never reaches it.
            if (file_model != null && file_model.FileTargetPath == program_scene.Filepath)
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (c != null)
                    {
                        c.Visibility = System.Windows.Visibility.Visible;
                    }
                    _default_btn.Visibility = System.Windows.Visibility.Collapsed;
                    c = _default_btn;
                });

            }
            else
            {
                // Scans the list in order and stops at the first match; entries whose Tag is not a
                // FilePathModel are skipped.
                foreach (var v in this.stackPanel.Children)
                {
                    if (v is CustomizeRadioButton)
                    {
                        CustomizeRadioButton customize_btn = v as CustomizeRadioButton;
                        FilePathModel model = customize_btn.Tag as FilePathModel;
                        if (model == null)
                        {
                            continue;
                        }
                        if (model.FileTargetPath == program_scene.Filepath)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                if (c != null)
                                {
                                    c.Visibility = System.Windows.Visibility.Visible;
                                }
                                customize_btn.Visibility = System.Windows.Visibility.Collapsed;
                                c = customize_btn;
                            });
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 初始化程序过滤列表
        /// </summary>
        private void initUnlistSoftware()
        {
            // Display names are matched exactly, including case, by List.Contains in GetUWP.
            _lst_unlist_software.Clear();
            _lst_unlist_software.Add("Xbox Game Bar Plugin");
            _lst_unlist_software.Add("NcsiUwpApp");
            _lst_unlist_software.Add("中文(简体)本地体验包");
            _lst_unlist_software.Add("English (United States) Local Experience Pack");
            _lst_unlist_software.Add("日本語 ローカル エクスペリエンス パック");
            _lst_unlist_software.Add("Microsoft Pay");
            _lst_unlist_software.Add("Xbox TCUI");
        }

        private void initUnlistSoftware1()
        {
            // The keys are lowercase because GetUWP lowercases appContainerName before the lookup.
            _dic_unlist_software.Clear();

            _dic_unlist_software["microsoft.bingweather_8wekyb3d8bbwe"] = "天气";
            _dic_unlist_software["microsoft.gethelp_8wekyb3d8bbwe"] = "获取帮助";
            _dic_unlist_software["microsoft.microsoft3dviewer_8wekyb3d8bbwe"] = "3D 查看器";
            _dic_unlist_software["microsoft.microsoftstickynotes_8wekyb3d8bbwe"] = "便签";
            _dic_unlist_software["microsoft.mspaint_8wekyb3d8bbwe"] = "画图 3D";
            _dic_unlist_software["microsoft.windowscalculator_8wekyb3d8bbwe"] = "计算器";
            _dic_unlist_software["microsoft.windowsalarms_8wekyb3d8bbwe"] = "时钟";
            _dic_unlist_software["microsoft.windows.photos_8wekyb3d8bbwe"] = "照片";
            _dic_unlist_software["microsoft.yourphone_8wekyb3d8bbwe"] = "手机连接";
            _dic_unlist_software["microsoft.zunemusic_8wekyb3d8bbwe"] = "Groove 音乐";
            _dic_unlist_software["microsoft.getstarted_8wekyb3d8bbwe"] = "提示";
            _dic_unlist_software["microsoft.windowscommunicationsapps_8wekyb3d8bbwe"] = "邮件";
            _dic_unlist_software["microsoft.windowscamera_8wekyb3d8bbwe"] = "相机";
            _dic_unlist_software["microsoft.windowsfeedbackhub_8wekyb3d8bbwe"] = "反馈中心";
            _dic_unlist_software["microsoft.zunevideo_8wekyb3d8bbwe"] = "电影和电视";
            _dic_unlist_software["microsoft.windowssoundrecorder_8wekyb3d8bbwe"] = "录音机";
            _dic_unlist_software["microsoft.people_8wekyb3d8bbwe"] = "人脉";
            _dic_unlist_software["microsoft.windowsmaps_8wekyb3d8bbwe"] = "地图";
            _dic_unlist_software["microsoft.xboxapp_8wekyb3d8bbwe"] = "Xbox 主机小助手";
            _dic_unlist_software["microsoft.screensketch_8wekyb3d8bbwe"] = "截图和草图";
            _dic_unlist_software["microsoft.mixedreality.portal_8wekyb3d8bbwe"] = "混合现实门户";
            _dic_unlist_software["microsoft.windows.sechealthui_cw5n1h2txyewy"] = "Windows 安全中心";
            _dic_unlist_software["microsoft.bingfinance_8wekyb3d8bbwe"] = "MSN 财经";
            _dic_unlist_software["microsoft.bingnews_8wekyb3d8bbwe"] = "MSN 资讯";
            
        }

        /// <summary>
        /// Enumerates app containers through LoopUtil and keeps only those with a working
        /// directory, display name and container name set; the filter tables then drop or rename
        /// entries, and the manifest supplies the icon and the launch id.
        /// </summary>
        private void GetUWP()
        {
            try
            {
                // A fresh dictionary is created here, so any earlier entries are dropped; GetExe
                // later adds shortcuts to this same one.
                Dic_exe = new Dictionary<string, FilePathModel>();

                SmartKey.Common.LoopUtil loopUtil = new SmartKey.Common.LoopUtil();
                List<SmartKey.Common.LoopUtil.INET_FIREWALL_APP_CONTAINER> apps = loopUtil._AppList;

                foreach (var item in apps)
                {
                    if (item.workingDirectory != null && item.displayName != null && item.appContainerName != null)
                    {
                        // Names on the skip list are matched against the package's own display
                        // name, not against a replacement name from the table.
                        if (_lst_unlist_software.Contains(item.displayName))
                        {
                            continue;
                        }
                        FilePathModel model = new FilePathModel();
                        
                        string displayName = string.Empty;
                        // A replacement name from the table wins over the package's own display
                        // name.
                        if (_dic_unlist_software.TryGetValue(item.appContainerName.ToLower(),out displayName))
                        {
                            model.Name = displayName;
                        }
                        else
                        {
                            model.Name = item.displayName;
                        }

                        // Entries whose resulting name starts with '@' are left out of the list.
                        if (model.Name[0] == '@')
                        {
                            continue;
                        }

                        model.ProgramType = 2;
                        // The container name goes into Filepath; XmlDocumentRead appends "!" and
                        // the application Id to it to form FileTargetPath.
                        model.Filepath = item.appContainerName;

                        try
                        {

                            // An entry is kept only when its manifest gives an application Id and,
                            // if a Logo element is present, an image file can be found for it.
                            if (XmlDocumentRead(item.workingDirectory, ref model))
                            {
                                Dic_exe[model.FileTargetPath] = model;
                            }
                            else
                            {
                                LogHelper.WriteLog($"XmlDocumentRead is false : {item.displayName};{item.appContainerName}");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from reading the manifest is logged and affects only
                            // this one package.
                            LogHelper.WriteLog($"XmlDocumentRead is error : {ex.Message}");
                        }
                    }
                }

                // Loaded runs on the UI thread, so Invoke runs this block straight away; the
                // buttons are added in name order.
                this.Dispatcher.Invoke(() =>
                {
                    List<FilePathModel> mods = Dic_exe.Values.ToList().OrderBy(x => x.Name).ToList();
                    foreach (var item in mods)
                    {
                        CustomizeRadioButton customize_btn = new CustomizeRadioButton { Text = item.Name, Source = item.ExeImage, GroupName = "dic_str_exe", Tag = item, Height = 60, Width = 400 };
                        customize_btn.Click += Btn_Click;
                        stackPanel.Children.Add(customize_btn);
                    }
                });
            }
            catch (Exception ex)
            {

                LogHelper.WriteLog("IsTheSoft error:" + ex.Message + "。");
            }
        }

        /// <summary>
        /// Reads directory + "AppxManifest.xml", so directory must end with a path separator; it
        /// fills ExeImage/ImagePath from Properties/Logo and FileTargetPath from the first child of
        /// Applications, returning true only once an Id is found.
        /// </summary>
        private bool XmlDocumentRead(string directory, ref FilePathModel file_model)
        {
            string FilePath = directory + @"AppxManifest.xml";
            bool result = false;
            if (!File.Exists(FilePath))
            {
                return result;
            }
            XmlDocument doc = new XmlDocument();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
           
            using (XmlReader reader = XmlReader.Create(FilePath, settings))
            {
                doc.Load(reader);

                // Only the root's direct children are examined, so Properties and Applications
                // must be immediate children of the root element.
                foreach (XmlNode node in doc.ChildNodes)
                {
                    if (!(node is XmlElement)) continue;

                    XmlElement ele = (XmlElement)node;
                    foreach (var item in ele.ChildNodes)
                    {
                        if (!(item is XmlElement)) continue;
                        XmlElement item_ele = (XmlElement)item;
                        if (item_ele.Name == "Properties")
                        {
                            foreach (var item_son in item_ele.ChildNodes)
                            {
                                if (!(item_son is XmlElement)) continue;
                                XmlElement item_son_ele = (XmlElement)item_son;
                                if (item_son_ele.Name == "Logo")
                                {
                                    string path = string.Empty;

                                    // Logo lookup tries, in order: the exact path, the name with
                                    // ".scale-200" before the extension, then ".scale-100", and
                                    // finally the first .png in the logo's folder; e.g.
                                    // "Assets\Logo.png" is retried as "Assets\Logo.scale-200.png"
                                    // and then "Assets\Logo.scale-100.png".
                                    if (File.Exists(directory + item_son_ele.InnerText))
                                    {
                                        path = directory + item_son_ele.InnerText;
                                    }
                                    else
                                    {
                                        // strs[last] is the file name and strs_png[last] is its
                                        // extension, e.g. "Logo.png" gives "png".
                                        string[] strs = item_son_ele.InnerText.Split(new char[] { '\\' });
                                        string[] strs_png = strs[strs.Length - 1].Split(new char[] { '.' });
                                        string path_image = item_son_ele.InnerText.Replace("." + strs_png[strs_png.Length - 1],
                                            ".scale-200." + strs_png[strs_png.Length - 1]);

                                        if (File.Exists(directory + path_image))
                                        {
                                            path = directory + path_image;
                                        }
                                        else
                                        {
                                            path_image = item_son_ele.InnerText.Replace("." + strs_png[strs_png.Length - 1],
                                                     ".scale-100." + strs_png[strs_png.Length - 1]);

                                            if (File.Exists(directory + path_image))
                                            {
                                                path = directory + path_image;
                                            }
                                            else
                                            {
                                                // Removing the file name from the relative path
                                                // leaves its folder, e.g. "Assets\Logo.png" becomes
                                                // "Assets\"; if that folder does not exist, GetFiles
                                                // throws and GetUWP's inner catch logs it.
                                                string dir = directory + item_son_ele.InnerText.Replace(strs[strs.Length - 1], "");

                                                string[] fileNames = Directory.GetFiles(dir, "*.png");

                                                if (fileNames.Length > 0)
                                                {
                                                    path = fileNames[0];
                                                }
                                            }
                                        }
                                    }

                                    if (string.IsNullOrEmpty(path))
                                    {
                                        // With no image found the method stops here and returns
                                        // false, even if an Id was already read.
                                        return false;
                                    }

                                    var bitmap = new BitmapImage(new Uri(path, UriKind.Absolute));
                                    file_model.ExeImage = bitmap;

                                    file_model.ImagePath = path;
                                }
                            }
                        }

                        if (item_ele.Name == "Applications")
                        {
                            // Only the first child of Applications is used, so a manifest with
                            // several applications yields just one entry.
                            if (!(item_ele.ChildNodes[0] is XmlElement)) continue;
                            XmlElement item_son_ele = (XmlElement)item_ele.ChildNodes[0];
                            // GetAttribute returns an empty string when the attribute is absent,
                            // which the check below catches.
                            string id = item_son_ele.GetAttribute("Id").ToString();
                            if (string.IsNullOrEmpty(id))
                            {
                                continue;
                            }
                            // For example, container "pkg" and Id "App" give the key "pkg!App".
                            file_model.FileTargetPath = file_model.Filepath + "!" + id;
                            result = true;
                        }

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The task only posts a delegate back to the dispatcher, so the Start Menu walk and the
        /// list rebuild both run on the UI thread after Loaded returns.
        /// </summary>
        private void GetExe()
        {
            string userStartMenuPath = Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu);
            Task t = new Task(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    addItem(ref Dic_exe, userStartMenuPath);

                    // The machine-wide Start Menu is built from the drive letter of the user's
                    // one, e.g. "C:\Users\...\Start Menu" gives
                    // "C:\ProgramData\Microsoft\Windows\Start Menu".
                    string systemStartMenuPath = userStartMenuPath[0].ToString() + @":\ProgramData\Microsoft\Windows\Start Menu";
                    addItem(ref Dic_exe, systemStartMenuPath);

                    var lst = Dic_exe.Values.ToList();

                    lst = Dic_exe.Values.ToList().OrderBy(x => x.Name).ToList();
                    // The list is rebuilt from the whole dictionary, so packaged apps from GetUWP
                    // are re-added here along with the shortcuts.
                    this.stackPanel.Children.Clear();
                    foreach (var item in lst)
                    {
                        // The name filter applies to every entry, packaged apps included, and is
                        // case-sensitive.
                        if (item.Name.Contains("Uninstall"))
                        {

                            continue;
                        }

                        if (item.Name.Contains("卸载"))
                        {
                            continue;
                        }

                        CustomizeRadioButton customize_btn = new CustomizeRadioButton { Text = item.Name, Source = item.ExeImage, GroupName = "dic_str_exe", Tag = item, Height = 60, Width = 400 };
                        customize_btn.Click += Btn_Click;
                        stackPanel.Children.Add(customize_btn);
                    }
                    set();
                }));
            });
            t.Start();
        }

        /// <summary>
        /// Saves the clicked entry as the program for the current SelectMode; a FilePathModel is
        /// converted so that its FileTargetPath becomes the scene's Filepath, matching what set()
        /// compares.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            CustomizeRadioButton customize_btn = sender as CustomizeRadioButton;
            if (customize_btn == null) return;
            if (customize_btn.Tag is FilePathModel)
            {
                FilePathModel md = customize_btn.Tag as FilePathModel;
                ProgramScene scene = new ProgramScene { Name = md.Name, ProgramType = md.ProgramType, Filepath = md.FileTargetPath, ImagePath = md.ImagePath };
                // The indexer adds the key when the mode is missing and replaces it otherwise,
                // which changes the caller's dictionary.
                dic_mode_p[SelectMode] = scene;
            }
            else if (customize_btn.Tag is ProgramScene)
            {
                dic_mode_p[SelectMode] = customize_btn.Tag as ProgramScene;
            }
        }

        /// <summary>
        /// 添加应用程序
        /// </summary>
        private void addItem(ref Dictionary<string, FilePathModel> dic_str_exe, string FilePath)
        {
            try
            {


                // Subfolders are walked first, depth-first, then the .lnk files in this folder; a
                // failure in one subfolder is caught inside its own call, so only that subtree is
                // lost.
                string[] StartMenuDirectory = System.IO.Directory.GetDirectories(FilePath);
                string[] StartMenuFile = System.IO.Directory.GetFiles(FilePath, "*.lnk");

                if (StartMenuDirectory != null && StartMenuDirectory.Length > 0)
                {
                    foreach (var item in StartMenuDirectory)
                    {
                        this.addItem(ref dic_str_exe, item);
                    }
                }

                if (StartMenuFile != null && StartMenuFile.Length > 0)
                {
                    foreach (var item in StartMenuFile)
                    {
                        this.add(ref dic_str_exe, item);
                    }
                }
            }
            catch (Exception)
            {
                // Reached mainly when listing this folder fails; the error is logged and this
                // folder's entries are skipped.
                LogHelper.WriteLog("FilePath is error: " + FilePath);
            }
        }

        /// <summary>
        /// 添加应用程序
        /// </summary>
        private bool add(ref Dictionary<string, FilePathModel> dic_str_exe, string path)
        {
            // Adds one .lnk whose target is an existing .exe, keyed by target path; it returns
            // false for non-exe targets, missing files, exceptions, and a shortcut with arguments
            // whose target is already listed.
            try
            {
                FilePathModel filepath_model = new FilePathModel();
                // The display name is the shortcut file name without ".lnk", e.g. "Editor.lnk"
                // becomes "Editor".
                filepath_model.Name = System.IO.Path.GetFileName(path).Replace(".lnk", "");
                filepath_model.Filepath = path;

                // 通过CreateObject创建一个调用对象
                IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)(shell.CreateShortcut(path));

                // Only ".exe" in lower or upper case passes; a mixed-case extension such as ".Exe"
                // is rejected.
                if (!shortcut.TargetPath.Contains(".exe") && !shortcut.TargetPath.Contains(".EXE"))
                {
                    return false;
                }

                filepath_model.FileTargetPath = shortcut.TargetPath;

                // A shortcut with arguments never replaces an entry already listed for the same
                // target; its arguments are stored in ImagePath.
                if (!string.IsNullOrEmpty(shortcut.Arguments))
                {
                    if (dic_str_exe.ContainsKey(filepath_model.FileTargetPath))
                    {
                        return false;
                    }

                    filepath_model.ImagePath = shortcut.Arguments;
                }

                if (!File.Exists(filepath_model.FileTargetPath))
                {
                    // A missing x86 path is retried without " (x86)", e.g. "C:\Program Files
                    // (x86)\App\a.exe" becomes "C:\Program Files\App\a.exe", and the entry is
                    // dropped if that also does not exist.
                    if (filepath_model.FileTargetPath.Contains("Program Files (x86)"))
                    {
                        filepath_model.FileTargetPath = filepath_model.FileTargetPath.Replace("Program Files (x86)", "Program Files");
                        if (!File.Exists(filepath_model.FileTargetPath))
                        {
                            LogHelper.WriteLog("add Program Files (x86) false=======: " + filepath_model.FileTargetPath);
                            return false;
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog("add Program Files  false=======: " + filepath_model.FileTargetPath);
                        return false;
                    }

                }

                BitmapSource bitmapSource = AssistTool.GetAssociatedIconSource(filepath_model.FileTargetPath);

                filepath_model.ExeImage = bitmapSource;

                filepath_model.ProgramType = 1;
                // A shortcut without arguments overwrites any earlier entry for the same target,
                // so the last shortcut read wins.
                dic_str_exe[filepath_model.FileTargetPath] = filepath_model;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"add error:{ex.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reloads the top button from dic_mode_p[SelectMode] and then moves the hidden list entry
        /// to match that scene.
        /// </summary>
        private void comboboxScene_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Init_customize_btn(SelectMode);
            set();
        }
    }
}
