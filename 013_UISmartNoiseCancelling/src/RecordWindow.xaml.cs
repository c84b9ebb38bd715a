/*
 * Guides the user through recording a voice take, sending it off for processing, playing it back
 * and confirming it, all inside one modal window that shows and hides pages in turn. A take starts
 * in RecordBtn_Click and ends either by the button or by the one-second countdown in Timer_Tick. A
 * background task then either hands the cached file to the caller's path callback or reports
 * failure through CalculateFinished. On success, CalculateFinishEvent opens the verify page, where
 * playTimer drives the slider and the player from the same cache file. Page visibility, the view
 * model flags and the shared ts and _recordTimeOut counters decide what every button does.
 */
using Newtonsoft.Json;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using PluginAPI;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using UISmartNoiseCancelling.ViewModels;
using System.Windows.Interop;
using Color = System.Drawing.Color;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.Forms.MessageBox;
using Panel = System.Windows.Controls.Panel;
using Rectangle = System.Windows.Shapes.Rectangle;
using Window = System.Windows.Window;


namespace UISmartNoiseCancelling
{
    /// <summary>
    /// RecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordWindow : Window
    {
        /// <summary>
        /// 给声纹计算完成事件定义一个委托
        /// </summary>
        public Action<bool> CalculateFinished;
        /// <summary>
        /// 发送声纹文件路径的委托
        /// </summary>
        private Action<string> SendPathHandle;
        /// <summary>
        /// 更新当前为环境降噪的委托
        /// </summary>
        private Action SendEnvironmentModeHandle;
        /// <summary>
        /// 当前为声纹降噪的委托
        /// </summary>
        private Action SendVoiceIdModeHandle;

        /// <summary>
        /// Storyboard from the window resources that runs while a take is processed;
        /// CalculateFinishEvent stops it.
        /// </summary>
        private Storyboard loaddingStory;//处理中状态

        private UISmartNoiseCancelling.ViewModels.RecordVM recordVM;
        /// <summary>
        /// Both timers tick once per second on the UI thread at Send priority; recordTimer counts a
        /// take and playTimer advances playback.
        /// </summary>
        private DispatcherTimer recordTimer = new DispatcherTimer(DispatcherPriority.Send);
        private DispatcherTimer playTimer = new DispatcherTimer(DispatcherPriority.Send);
        /// <summary>
        /// Number of one-second ticks before a take ends by itself: after 121 ticks _recordTimeOut
        /// reaches 0 and Timer_Tick ends the take, so a take lasts about two minutes at most.
        /// </summary>
        private const int RECORDTIMEOUT = 121;
        private int _recordTimeOut = 15;
        /// <summary>
        /// Elapsed time shown in the timer texts; it advances one second per tick and goes back to
        /// zero for each new take or playback.
        /// </summary>
        private TimeSpan ts = new TimeSpan(0, 0, 0);

        /// <summary>
        /// One fixed cache path in the application base directory, so every take reuses it; it is
        /// given to the visualisation helper, passed to SendPathHandle and played back on the
        /// verify page.
        /// </summary>
        private string cachePath = AppDomain.CurrentDomain.BaseDirectory + ".smartnoisecancellingcache.wav";
        /// <summary>
        /// 可视化助手
        /// </summary>
        private VisualizationHelper recordHelper ;

        /// <summary>
        /// 开始录制的时间
        /// </summary>
        private DateTime _startRecord;
        /// <summary>
        /// 录音时间
        /// </summary>
        private double totalSecends = 0;
        /// <summary>
        /// 发言人厂商ID
        /// </summary>
        private int _vendorid = 0;

        /// <summary>
        /// 窗口是否处于退出状态
        /// </summary>
        private bool closewindows = false;

        public RecordWindow(Action<string> sendPathHandle, Action setEnvironmentMode, Action setVoiceMode, int vendorid)
        {
            // CalculateFinished is public and points at CalculateFinishEvent. This class only ever
            // passes false, so a true result, which opens the verify page, can only come from code
            // holding the window.
            this.CalculateFinished = CalculateFinishEvent;
            this.InitializeComponent();
            double scale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            Width = MinWidth;
            Height = MinHeight;
            recordVM = new UISmartNoiseCancelling.ViewModels.RecordVM();
            loaddingStory = this.FindResource("LoadingStory") as Storyboard;
            this.DataContext = recordVM;
            _vendorid = vendorid;
            this.SendPathHandle = sendPathHandle;
            this.SendVoiceIdModeHandle = setVoiceMode;
            this.SendEnvironmentModeHandle = setEnvironmentMode;
            var cfg = new VisualizationHelper.WaveFormArgs()
            {
                RecNum = 25,
                RecMargin = 3,
                RecWidth = 3,
                RecHeight = 50
            };
            this.recordHelper = new VisualizationHelper(WaveForm, cfg, cachePath);
            GetMicrophoneMuteStatus();
            this.InitTimer();
            LogHelper.WriteLog("NoiseCancelling Record Init Finished");
        }

        /// <summary>
        /// 初始化计时器
        /// </summary>
        private void InitTimer()
        {
            // Tick handlers are attached once here, so later Start and Stop calls never add a
            // second subscription.
            recordTimer.Interval = TimeSpan.FromSeconds(1);
            recordTimer.Tick += Timer_Tick;
            playTimer.Interval = TimeSpan.FromSeconds(1);
            playTimer.Tick += PlayTimer_Tick;
        }

        /// <summary>
        /// 轮询检测microphonemute状态
        /// </summary>
        private void ListenMicrophoneMuteStatus()
        {
            // Runs off the UI thread and checks the default capture device once a second. Setting
            // MicrophoneMute to false ends the loop, and closing the window ends it at the next
            // check.
            Task task = new Task(() =>
            {
                while (!closewindows && recordVM.MicrophoneMute== true)
                {
                    Thread.Sleep(1000);
                    if (!closewindows && !GetMicrophoneMuteStatus())//麦克风已取消静音，结束轮询
                    {
                        recordVM.MicrophoneMute = false;
                    }
                }
            });
            task.Start();
        }

        /// <summary>
        /// 获取当前声卡麦克风是否处于静音状态
        /// </summary>
        /// <returns></returns>
        private bool GetMicrophoneMuteStatus()
        {
            // Reads the mute flag from the endpoint volume of the default capture device for the
            // multimedia role; both COM wrappers are disposed on return.
            using var wasapi = new MMDeviceEnumerator();
            wasapi.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active |
                                                               DeviceState.Disabled |
                                                               DeviceState.NotPresent |
                                                               DeviceState.Unplugged);
            using MMDevice microPhone = wasapi.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
            return microPhone.AudioEndpointVolume.Mute;
        }

        /// <summary>
        /// 录音计时器逻辑
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // When the countdown reaches zero, the stop handler is called as if the button were
            // pressed and the timer text is no longer updated. Unless the button reads 重新录入, that
            // call ends and processes the take.
            ts = ts.Add(new TimeSpan(0, 0, 1));
            _recordTimeOut--;
            if (_recordTimeOut <= 0)
            {
                recordAganButton_Click(recordAganButton, null);
            }
            else
            {
                RecordTimerText.Text = $"{ts.ToString()}";
            }

        }

        /// <summary>
        /// 声音验证录音计时器逻辑
        /// </summary>
        private void VerifyTimer_Tick(object sender, EventArgs e)
        {
            ts = ts.Add(new TimeSpan(0, 0, 1));
            _recordTimeOut--;
            if (_recordTimeOut <= 0)
            {
                VerifyButton_Click(VerifyButton, null);
            }
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        private void RecordBtn_Click(object sender, RoutedEventArgs e)
        {
            ReadyPage.Visibility = Visibility.Collapsed;
            RecordingPage.Visibility = Visibility.Visible;

            // With the default microphone muted, no take starts. CalculateFinished(false) stops
            // the loading animation and shows the button as 重新录入, the timer is halted, and polling
            // waits for the mute to clear.
            if (GetMicrophoneMuteStatus())
            {
                CalculateFinished(false);
                recordTimer.Stop();
                recordVM.MicrophoneMute = true;
                ListenMicrophoneMuteStatus();
            }
            else
            {
                if (_vendorid == 3)//讯飞声纹采样率改成16000，通道数为1
                {
                    recordHelper.BeginRecord(16000, 1, 3);
                }
                else
                {
                    recordHelper.BeginRecord(48000, 2, 1);
                }
                // Resets the countdown so an automatic stop comes 121 ticks after this start, and
                // stores the start time later used to measure the take.
                _recordTimeOut = RECORDTIMEOUT;
                recordTimer.Start();
                _startRecord = DateTime.Now;
                recordVM.Recording = true;
            }
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // A finished or verified flow counts as success even when closed from the title
            // button.
            if (FinishPage.Visibility== Visibility.Visible || recordVM.VerifySucceed)
            {
                DialogResultTrue();
            }
            else if (RecordingPage.Visibility == Visibility.Visible && recordVM.Recording)
            {
                // Recording and its timer pause while this dialog is open. Confirming stops the
                // take and cancels the window; declining restarts the timer and resumes the same
                // take.
                MsgWindow msg = new MsgWindow(1)
                {
                    Owner = Window.GetWindow(this)
                };
                recordTimer.Stop();
                recordHelper.PauseRecord();
                if (msg.ShowDialog() == true)
                {
                    msg.Close();
                    recordHelper.StopRecord();
                    recordTimer.Stop();
                    DialogResultFalse();
                }
                else
                {
                    recordTimer.Start();
                    recordHelper.RestoreRecord();
                }
            }
            else if (VerifyPage.Visibility == Visibility.Visible)
            {
                // Both verify states ask the same question. Confirming stops playback and cancels;
                // declining keeps the window open.
                MsgWindow msg = new MsgWindow(2)
                {
                    Owner = Window.GetWindow(this)
                };
                if (recordVM.VerifyRecording)
                {
                    if (msg.ShowDialog() == true)
                    {
                        msg.Close();
                        StopAudioPlay();
                        DialogResultFalse();
                    }
                }
                else
                {
                    if (msg.ShowDialog() == true)
                    {
                        msg.Close();
                        StopAudioPlay();
                        DialogResultFalse();
                    }
                }
            }
            else
            {
                // On any other page the window closes as cancelled without asking.
                DialogResultFalse();
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 完成所有操作，提示用户发言人确认成功
        /// </summary>
        private void FinishBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResultTrue();
        }

        /// <summary>
        /// 触发声纹降噪成功事件
        /// </summary>
        private void DialogResultTrue()
        {
            // Setting DialogResult closes this modal window and becomes the value its ShowDialog
            // returns, after which OnClosed stops recording and playback; the click event then
            // records the outcome.
            this.DialogResult = true;
            BDataMethod.clickEvent("NC1002", "0", "");
        }

        /// <summary>
        /// 触发取消录音事件
        /// </summary>
        private void DialogResultFalse()
        {
            // Same as DialogResultTrue, but the window closes with false and the click event gets
            // different arguments.
            this.DialogResult = false;
            BDataMethod.clickEvent("NC1002", "1", "2");
        }

        /// <summary>
        /// 计算完成事件
        /// </summary>
        /// <param name="succeed">是否计算成功</param>
        private void CalculateFinishEvent(bool succeed)
        {
            // Re-enables the close button, which recordAganButton_Click disabled while processing.
            this.loaddingStory.Stop();
            CloseBtn.IsEnabled = true;
            if (succeed)
            {
                // On success the verify page opens, the cached take starts playing at once, and
                // the caller's voice-mode callback runs.
                RecordingPage.Visibility = Visibility.Collapsed;
                VerifyPage.Visibility = Visibility.Visible;
                TimerText.Text = "00:00:00";
                ts = new TimeSpan(0, 0, 0);
                bool recordFinsh = true;
                recordVM.VerifyRecordingFinsh = recordFinsh;
                recordVM.VerifyRecording = !recordFinsh;
                this.AudioElement.Source = new Uri(cachePath);
                this.AudioElement.Play();
                this.SendVoiceIdModeHandle();
            }
            else
            {
                recordVM.Processing = false;
                recordVM.Succeed = false;

                // The failed take is not sent again: the button now records a new one.
                recordAganButton.Content = "重新录入";
                recordAganButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 录音控制
        /// </summary>
        private void recordAganButton_Click(object sender, RoutedEventArgs e)
        {
            // Branches on the button text: 重新录入 starts a new take and any other text ends the
            // current one. Either way, the mute flag is first set to null.
            var btn = sender as Button;
            recordVM.MicrophoneMute = null;
            if (btn.Content.ToString() == "重新录入")
            {
                btn.Content = "结束录入";
                RecordTimerText.Text = "00:00:00";
                ts = new TimeSpan(0, 0, 0);
                // The timer starts before RecordBtn_Click, which stops it again if the microphone
                // turns out to be muted.
                recordTimer.Start();

                recordVM.Processing = false;
                recordVM.Succeed = null;
                RecordBtn_Click(null, null);
            }
            else
            {
                // The take length comes from the wall clock, floored to whole seconds and capped
                // at 120; for example, a stop 37.8 seconds after the start gives 37.
                totalSecends = Math.Floor((DateTime.Now - _startRecord).TotalSeconds);
                if (totalSecends > 120)
                {
                    totalSecends = 120;
                }
                recordVM.Recording = false;
                recordHelper.StopRecord();
                recordTimer.Stop();

                // The button stays hidden during processing; CalculateFinishEvent shows it again
                // on failure.
                btn.Visibility = Visibility.Collapsed;

                this.Dispatcher.Invoke(() =>
                {
                    loaddingStory.Begin();
                    recordVM.Processing = true;
                    CloseBtn.IsEnabled = false;
                });

                //进行降噪处理
                Task task = new Task(() =>
                {
                    // After a two-second wait, the path is sent only for takes of at least 15
                    // seconds while the helper reports no mute; 14 seconds fails and 15 passes.
                    // Failure is reported on the UI thread.
                    Thread.Sleep(2000);
                    if (totalSecends >= 15 && !recordHelper.MicrophoneMute)
                    {
                        // SendPathHandle runs on the worker thread here. The verify page opens
                        // only when something calls CalculateFinished(true).
                        this.SendPathHandle(cachePath);
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            BDataMethod.clickEvent("NC1002", "1", "0");
                            this.CalculateFinished(false);

                            if (recordHelper.MicrophoneMute)
                            {
                                LogHelper.WriteLog("MicroPhone has mute！");
                            }
                            else
                            {
                                LogHelper.WriteLog("record time too short");
                            }
                        });
                    }
                    // The countdown is reset once processing ends, whichever branch ran.
                    _recordTimeOut= RECORDTIMEOUT;
                });
                task.Start();
            }
        }

        /// <summary>
        /// 验证录制页面进行的操作
        /// </summary>
        private void VerifyButton_Click(object sender, RoutedEventArgs e)
        {
            // Also branches on its text. 结束录入 ends the verify take and plays the cache file, 录入完成
            // moves to the finish page, and any other text starts a verify take unless the
            // microphone is muted.
            var btn = sender as Button;

            if (btn.Content.ToString() == "结束录入")
            {
                TimerText.Text = "00:00:00";
                ts = new TimeSpan(0, 0, 0);
                bool recordFinsh = true;
                recordVM.VerifyRecordingFinsh = recordFinsh;
                recordVM.VerifyRecording = !recordFinsh;
                this.AudioElement.Source = new Uri(cachePath);
                this.AudioElement.Play();
            }
            else if (btn.Content.ToString() == "录入完成")
            {
                RecordingPage.Visibility = Visibility.Collapsed;
                VerifyPage.Visibility = Visibility.Collapsed;
                FinishPage.Visibility = Visibility.Visible;
                // From here on, VerifySucceed makes the close button treat the window as a
                // success.
                recordVM.VerifySucceed = true;
                StopAudioPlay();
            }
            else
            {
                if (GetMicrophoneMuteStatus())
                {
                    recordVM.MicrophoneMute = true;
                    ListenMicrophoneMuteStatus();
                }
                else
                {
                    bool recordFinsh = true;
                    // The two flags are set opposite to each other, marking a verify take as
                    // running and not finished.
                    recordVM.VerifyRecordingFinsh = !recordFinsh;
                    recordVM.VerifyRecording = recordFinsh;
                    ts = new TimeSpan(0, 0, 0);
                    _recordTimeOut = RECORDTIMEOUT;
                    _startRecord = DateTime.Now;
                    recordVM.Recording = true;
                }
            }
        }

        /// <summary>
        /// 验证录制页面  返回按钮
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Going back stops playback and clears both verify flags without leaving the verify
            // page.
            StopAudioPlay();
            recordVM.VerifyRecording = false;
            recordVM.VerifyRecordingFinsh = false;
        }

        /// <summary>
        /// 重新录制按钮
        /// </summary>
        private void RecordAgainButton_Click(object sender, RoutedEventArgs e)
        {
            StopAudioPlay();

            // Switches the caller back to environment mode before the new take, the counterpart of
            // the voice-mode callback run on success.
            this.SendEnvironmentModeHandle();
            VerifyPage.Visibility = Visibility.Collapsed;
            RecordingPage.Visibility = Visibility.Visible;
            recordAganButton.Visibility = Visibility.Visible;
            recordVM.VerifyRecording = false;
            recordVM.VerifyRecordingFinsh = false;
            RecordTimerText.Text = "00:00:00";
            ts = new TimeSpan(0, 0, 0);
            // Same reset as the 重新录入 branch of recordAganButton_Click, then the mute check and
            // start in RecordBtn_Click.
            recordTimer.Start();

            recordVM.Processing = false;
            recordVM.Succeed = null;
            RecordBtn_Click(null, null);
        }

        /// <summary>
        /// 音频打开完成
        /// </summary>
        private void AudioElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The slider runs from 0 to the take length in whole seconds, one step per playTimer
            // tick; the sleep holds the UI thread for 100 ms before the first tick is scheduled.
            this.AudioControlSlider.Maximum = totalSecends;
            Thread.Sleep(100);
            playTimer.Start();
        }

        /// <summary>
        /// 播放计时器
        /// </summary>
        private void PlayTimer_Tick(object sender, EventArgs e)
        {
            // Each tick raises the slider by one until it reaches its maximum, which also seeks
            // the player through AudioControlSlider_ValueChanged; for a 20-second take the text
            // stops at 00:00:20. Later ticks only refresh the text.
            if (this.AudioControlSlider.Value < this.AudioControlSlider.Maximum)
            {
                this.Dispatcher.Invoke(() =>
                {
                    AudioControlSlider.Value++;
                    TimerText.Text = number_to_time((int)this.AudioControlSlider.Value);
                });
              
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    TimerText.Text = number_to_time((int)this.AudioControlSlider.Value);
                });
            }
        }

        /// <summary>
        /// 计时器转换
        /// </summary>
        private string number_to_time(int value)
        {
            // Formats seconds as hh:mm:ss up to two minutes: 75 gives 00:01:15, and 120 or more
            // gives 00:02:00.
            if(value < 60)
            {
                return "00:00:" + string.Format("{0:D2}", value);
            }
            if(value >= 60 && value < 120)
            {
                return "00:01:" + string.Format("{0:D2}", value - 60);
            }
            return "00:02:00";
        }

        private void AudioControlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                // Seeks the player to the slider value, clamped to the media length. Reading
                // NaturalDuration.TimeSpan throws when the media has no known duration, and any
                // exception here is logged rather than raised.
                double totalSeconds = AudioElement.NaturalDuration.TimeSpan.TotalSeconds;
                if (slider.Value > totalSeconds)
                    AudioElement.Position = TimeSpan.FromSeconds(totalSeconds);
                else
                    AudioElement.Position = TimeSpan.FromSeconds(slider.Value);
            }
            }catch(Exception ex)
            {
                LogHelper.WriteLog("AudioControlSlider_ValueChanged ex:" + ex.Message);
            }
        }

        /// <summary>
        /// 结束播放
        /// </summary>
        private void StopAudioPlay()
        {
            // The timer stops first so no tick moves the slider after the reset; pausing,
            // rewinding and closing release the media before the slider returns to 0.
            playTimer.Stop();
            AudioElement.Pause();
            AudioElement.Position = System.TimeSpan.Zero;
            AudioElement.Close();
            AudioControlSlider.Value = 0;
        }

         private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Repositions the window on screen through AssistTool after every size change.
            PluginAPI.AssistTool.SetWindowLocationInScreen(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The mute polling task sees this flag at its next check and exits. Recording,
            // playback and their timers stop with the window.
            closewindows = true;
            recordTimer.Stop();
            recordHelper.StopRecord();
            StopAudioPlay();
            base.OnClosed(e);
        }
    }
}
