/*
 * Guides the user through recording five voice samples in turn and hands each file to the
 * wake-on-voice module. RecordBtn_Click checks that the microphone is not muted, sends
 * start_record and starts take 1 through ChangeNextRecordStyle. That method restyles the prompts,
 * starts recordTimer and starts NAudio recording. After 3.5 s, RecordTimer_Tick stops the
 * recording, shows the loading animation and sends the file path. A call to SetRecord then either
 * moves to the next take, shows the finish page after the fifth, or shows an error for 1.5 s and
 * repeats the same take.
 */
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using PluginAPI;
using System;
using System.Collections.Generic;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using UIWakeOnVoice.ViewModels;

namespace UIWakeOnVoice
{
    /// <summary>
    /// RecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordWindow : Window
    {
        /// <summary>
        /// Holds the 1-based number of the take in progress. It starts at 1, values 1 to 5 select
        /// entries in recordList, and 6 means all takes are done.
        /// </summary>
        public static readonly DependencyProperty CurrentRecordProperty =
           DependencyProperty.Register("CurrentRecord",
               typeof(int),                //属性的类型
               typeof(RecordWindow),     //拥有该属性的类
               new PropertyMetadata(1));

        public int CurrentRecord //属性
        {
            get { return (int)GetValue(CurrentRecordProperty); }
            set { SetValue(CurrentRecordProperty, value); }
        }

        /// <summary>
        /// Runs while a sent file is being handled. It is started in RecordTimer_Tick and stopped
        /// on finish or close.
        /// </summary>
        Storyboard loaddingStory;
        DispatcherTimer recordTimer;
        DispatcherTimer errorTimer;
        NAudioRecorder naudio;
        Style smallTxtStyle;
        Style blargeTxtStyle;
        /// <summary>
        /// Maps each take number to its prompt text and to the icon shown once that take is done.
        /// </summary>
        Dictionary<int, Tuple<TextBlock, Image>> recordList;

        public RecordWindow()
        {
            InitializeComponent();
            
            var value = AssistTool.GetScaleValue(this);
            MinWidth = Width * value;
            MinHeight = Height * value;
            Width = MinWidth;
            Height = MinHeight;

            loaddingStory = FindResource("LoadingStory") as Storyboard;
            naudio = new NAudioRecorder();
            // Styles, timers and recordList are only created in the Loaded handler, so SetRecord
            // and the buttons depend on Loaded having run first.
            Loaded += RecordWindow_Loaded;
        }

        private void RecordWindow_Loaded(object sender, RoutedEventArgs e)
        {
            smallTxtStyle = FindResource("leTextStyle1") as Style;
            blargeTxtStyle = FindResource("leTextStyle2") as Style;

            recordTimer = new DispatcherTimer();
            recordTimer.Tick += RecordTimer_Tick;
            // This interval is the length of every take: ChangeNextRecordStyle starts the timer
            // together with recording, and the first tick ends it.
            recordTimer.Interval = TimeSpan.FromSeconds(3.5);
            errorTimer = new DispatcherTimer();
            errorTimer.Tick += ErrorTimer_Tick;
            // This sets how long the error panel stays up before the failed take is recorded
            // again.
            errorTimer.Interval = TimeSpan.FromSeconds(1.5);

            //声音中显示文本
            recordList = new Dictionary<int, Tuple<TextBlock, Image>>();
            recordList.Add(1, new Tuple<TextBlock, Image>(letxt1, leico1));
            recordList.Add(2, new Tuple<TextBlock, Image>(letxt2, leico2));
            recordList.Add(3, new Tuple<TextBlock, Image>(letxt3, leico3));
            recordList.Add(4, new Tuple<TextBlock, Image>(letxt4, leico4));
            recordList.Add(5, new Tuple<TextBlock, Image>(letxt5, leico5));

            PluginAPI.BDataMethod.showEvent("WV0003");

            //监听麦克风静音设置
            SetMicrophoneStatus();
        }

        private void ErrorTimer_Tick(object sender, EventArgs e)
        {
            errorTimer.Stop();
            // Passing false leaves CurrentRecord and the prompt styles as they are, so the same
            // take is recorded again.
            ChangeNextRecordStyle(false);
        }

        private void SendFileToPlugin(bool isEnd)
        {
            var cmd = "wov_register";
            // isend is 1 only for the fifth take, e.g. {"file_path":"...","isend":1}, marking the
            // last file for the module.
            // The path goes in as a JSON string, so its backslashes are escaped.
            var paramstr = "{\"file_path\":" + JsonConvert.ToString(naudio.GetOutFile()) + ",\"isend\":" + (isEnd ? "1" : "0") + "}";
            LPCMsgHelper.Instance.SendMsgToModule(cmd, paramstr, PCMMessageModule.PcmMessageModuleWakeonvoice);
            LogHelper.WriteLog("NoiseCancelling Send Cmd " + cmd);
        }

        private void RecordTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first so each take ends exactly once. Nothing here advances
                // CurrentRecord; the next step waits for a call to SetRecord.
                recordTimer?.Stop();
                loaddingStory?.Begin();
                naudio?.StopRec();
                // Only take 5 is flagged as the last one.
                SendFileToPlugin(CurrentRecord == 5);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// On success CurrentRecord is incremented. For example, 2 becomes 3 and take 3 starts,
        /// while 5 becomes 6, which stops the animation and shows FinishPage. On failure
        /// CurrentRecord is left unchanged, so ErrorTimer_Tick later retries the same take.
        /// </summary>
        public void SetRecord(bool isSuccess = false)
        {
            if (isSuccess)
            {
                //切换为下一个录制文字
                CurrentRecord++;
                if (CurrentRecord <= 5)
                {
                    ChangeNextRecordStyle();
                }
                else
                {
                    //结束录制
                    loaddingStory.Stop();
                    RecordingPage.Visibility = Visibility.Collapsed;
                    FinishPage.Visibility = Visibility.Visible;

                    PluginAPI.BDataMethod.clickEvent("WV0004", "1", "1");
                }
            }
            else
            {
                //显示录制过程中遇到错误
                entrying.Visibility = Visibility.Collapsed;
                entryerror.Visibility = Visibility.Visible;
                errorTimer.Start();

                PluginAPI.BDataMethod.clickEvent("WV0004", "1", "0");
            }
        }

        /// <summary>
        /// 切换录制文本显示样式
        /// </summary>
        private void ChangeNextRecordStyle(bool isNext = true)
        {
            // With CurrentRecord 3, prompt 3 gets the large style, prompts 1 and 2 get the small
            // style with their icons shown, and prompts 4 and 5 are left unchanged.
            if (isNext)
            {
                foreach (var item in recordList)
                {
                    if (item.Key == CurrentRecord)
                    {
                        item.Value.Item1.Style = blargeTxtStyle;
                    }
                    else if (item.Key < CurrentRecord)
                    {
                        item.Value.Item1.Style = smallTxtStyle;
                        item.Value.Item2.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                entryerror.Visibility = Visibility.Collapsed;
                entrying.Visibility = Visibility.Visible;
            }

            // Both branches start a new take: the timer is restarted and the waveform is
            // reinitialised before recording begins.
            recordTimer.Start();
            var args = new WaveFormArgs()
            {
                RecNum = 25,
                RecMargin = 3,
                RecWidth = 3,
                RecHeight = 50
            };
            naudio.InitializeAudioWaveForm(WaveForm, args);
            naudio.StartRec();
        }

        private void RecordBtn_Click(object sender, RoutedEventArgs e)
        {
            // SetMicrophoneStatus returns false while the microphone is muted and has then already
            // started the polling task, so the click is ignored.
            if (!SetMicrophoneStatus())
                return;

            LogHelper.WriteLog("send start_record to wakeonvoice plugin.");
            LPCMsgHelper.Instance.SendMsgToModule("start_record", "", PCMMessageModule.PcmMessageModuleWakeonvoice);
            PluginAPI.BDataMethod.clickEvent("WV0002", "Value", "2");

            //隐藏命令页面，显示录制界面
            ReadyPage.Visibility = Visibility.Collapsed;
            RecordingPage.Visibility = Visibility.Visible;
            // On the first click CurrentRecord still holds its default of 1, so take 1 starts.
            ChangeNextRecordStyle();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            closewindows = true;
            // CurrentRecord - 1 is the number of finished takes. For example, 3 means two takes
            // are done, and after the finish page it is 6, giving 5.
            PluginAPI.BDataMethod.clickEvent("WV0004", "0", (CurrentRecord - 1).ToString() ?? "");

            recordTimer.Stop();
            // A close during the error pause must not start the retried take.
            errorTimer.Stop();
            loaddingStory.Stop();
            naudio.StopRec();
            // Setting DialogResult closes a window shown with ShowDialog. The result is true only
            // once the finish page has been reached.
            if (FinishPage.Visibility == Visibility.Visible)
            {
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void FinishBtn_Click(object sender, RoutedEventArgs e)
        {
            PluginAPI.BDataMethod.clickEvent("WV0004", "2", " ");
            DialogResult = true;
        }

        /// <summary>
        /// When set, this flag ends the mute-polling loop. CloseBtn_Click sets it, and
        /// SetMicrophoneStatus clears it before starting a new poll.
        /// </summary>
        bool closewindows = false;

        /// <summary>
        /// The loop runs on a pool thread and checks the mute state once a second. When the
        /// microphone is unmuted or the window closes, it hides the prompt and re-enables RecordBtn
        /// on the UI thread through Dispatcher.Invoke.
        /// </summary>
        void ListenMicrophoneMuteStatus()
        {
            Task mictask = new Task( () =>
            {
                while (!closewindows && GetMicrophoneMuteStatus())
                {
                    System.Threading.Thread.Sleep(1000);
                }

                Dispatcher.Invoke(new Action( ()=> 
                {
                    grid_prompt.Visibility = Visibility.Collapsed;
                    RecordBtn.IsEnabled = true;
                }));
            });
            mictask.Start();
        }

        /// <summary>
        /// Returns true when the microphone is not muted, hiding the prompt and enabling RecordBtn.
        /// </summary>
        bool SetMicrophoneStatus()
        {
            if (GetMicrophoneMuteStatus())
            {
                closewindows = false;
                ListenMicrophoneMuteStatus();

                grid_prompt.Visibility = Visibility.Visible;
                RecordBtn.IsEnabled = false;

                return false;
            }
            else
            {
                grid_prompt.Visibility = Visibility.Collapsed;
                RecordBtn.IsEnabled = true;
            }

            return true;
        }

        /// <summary>
        /// Each call opens the default capture endpoint for the Multimedia role, reads its Mute
        /// flag and disposes both the enumerator and the device.
        /// </summary>
        bool GetMicrophoneMuteStatus()
        {
            using var enumerator = new MMDeviceEnumerator();
            using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
            return device.AudioEndpointVolume.Mute;
        }


    }
}
