/*
 * Hosts four preview rectangles, each showing the first frame of an image sequence from
 * construction and playing the whole sequence as a frame-by-frame animation while the mouse is
 * over it. Each LoadMediaN builds its storyboard on first need and caches it in the matching
 * field, so the mouse handlers call it before every Begin or Stop and repeat calls cost nothing.
 * Frames come from numbered JPEG files under the application base directory, and missing numbers
 * are skipped. The plugin interface members return fixed values or do nothing, and loading the
 * control closes a loading indicator and reports a click event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Resources;
using System.Linq.Expressions;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

using PluginAPI;

namespace UIPureSight
{
    /// <summary>
    /// UCPureSight.xaml 的交互逻辑
    /// </summary>
    public partial class UCPureSight : UserControl, IPluginAPI
    {
        #region 第三方接口
        /// <summary>
        /// Lazily built storyboards, one per rectangle; null means not yet built. Once set, a field
        /// is never rebuilt, so frame files added later are not picked up.
        /// </summary>
        private Storyboard _media1_Storyboard;
        private Storyboard _media2_Storyboard;
        private Storyboard _media3_Storyboard;
        private Storyboard _media4_Storyboard;

        /// <summary>
        /// UCPureSight
        /// </summary>
        public UCPureSight()
        {
            // InitializeComponent must run first so the Media rectangles exist before their Fill
            // is set below.
            InitializeComponent();
            this.Loaded += UCPureSight_Loaded;
            this.Unloaded += UCPureSight_Unloaded;
            ImageBrush imageBrush1 = new ImageBrush();
            // Frame 1 of each sequence is the still image shown before any hover; unlike the
            // loaders, nothing here checks that the file exists.
            imageBrush1.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\clear1\clear (1).jpg"));
            Media1.Fill = imageBrush1;

            ImageBrush imageBrush2 = new ImageBrush();
            imageBrush2.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\smooth1\smooth (1).jpg"));
            Media2.Fill = imageBrush2;

            ImageBrush imageBrush3 = new ImageBrush();
            imageBrush3.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\realistic1\realistic (1).jpg"));
            Media3.Fill = imageBrush3;

            ImageBrush imageBrush4 = new ImageBrush();
            imageBrush4.ImageSource = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\eyecare1\eyecare (1).jpg"));
            Media4.Fill = imageBrush4;
        }

        private void UCPureSight_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UCPureSight_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-attached to the visual tree, so both
            // calls may repeat.
            LoadingTasks.Instance.UICloseLoad("UI1001");
            BDataMethod.clickEvent("CM0010", "Value", "1", null, null, null, null);
        }

        /// <summary>
        /// The interface members below keep no state: each returns a fixed value or does nothing.
        /// </summary>
        public bool DisposePlugin()
        {
            return true;
        }

        public bool GetCapability()
        {
            return true;
        }
        /// <summary>
        /// 获取画面
        /// </summary>
        /// <returns></returns>
        public UIElement GetCurrentControl()
        {
            return this;
        }

        public int GetMessageModule()
        {
            return 1;
        }

        public int Preload()
        {
            return 1;
        }

        public void SetCapability(string abilityStr)
        {

        }

        public bool SetPluginStatus(string status)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Builds one single-key-frame animation per existing file, all targeting Media1.Fill and
        /// running in parallel. Each holds the incoming value until its key time and then shows its
        /// own frame, so the highest-numbered frame whose time has passed is the one on screen.
        /// Files 1 to 92 are probed, so the last switch is at 2300 ms.
        /// </summary>
        public void LoadMedia1()
        {
            // This guard makes the build happen once, which lets the mouse handlers call the
            // loader on every event.
            if (_media1_Storyboard != null) return;
            _media1_Storyboard = new Storyboard();
            for (int i = 1; i <= 92; i++)
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\clear1\clear (" + i.ToString() + ").jpg";
                if (File.Exists(filepath))
                {
                    ImageBrush imageBrush = new ImageBrush();

                    ObjectAnimationUsingKeyFrames pictureAni = new ObjectAnimationUsingKeyFrames();
                    Storyboard.SetTargetProperty(pictureAni, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(pictureAni, Media1);


                    BitmapImage bitmap = new BitmapImage(new Uri(filepath));//准备一个位图资源
                    imageBrush.ImageSource = bitmap;
                    DiscreteObjectKeyFrame key = new DiscreteObjectKeyFrame();
                    // Frame i switches in at i*25 ms, so frame 40 appears at 1000 ms. A missing
                    // file leaves the previous frame showing for longer.
                    key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 25));//关键帧的时间点，换而言之，就是多少时间后切换成响应的画面
                    key.Value = imageBrush;
                    pictureAni.KeyFrames.Add(key);

                    
                    _media1_Storyboard.Children.Add(pictureAni);

                }
            }
        }
        /// <summary>
        /// Same build as LoadMedia1 for files 1 to 59 at 35 ms spacing, so the last switch is at
        /// 2065 ms.
        /// </summary>
        public void LoadMedia2()
        {
            if (_media2_Storyboard != null) return;
            _media2_Storyboard = new Storyboard();
            for (int i = 1; i <= 59; i++)
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\smooth1\smooth (" + i.ToString() + ").jpg";
                if (File.Exists(filepath))
                {
                    ImageBrush imageBrush = new ImageBrush();

                    ObjectAnimationUsingKeyFrames pictureAni = new ObjectAnimationUsingKeyFrames();
                    Storyboard.SetTargetProperty(pictureAni, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(pictureAni, Media2);


                    BitmapImage bitmap = new BitmapImage(new Uri(filepath));//准备一个位图资源
                    imageBrush.ImageSource = bitmap;
                    DiscreteObjectKeyFrame key = new DiscreteObjectKeyFrame();
                    key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 35));//关键帧的时间点，换而言之，就是多少时间后切换成响应的画面
                    key.Value = imageBrush;
                    pictureAni.KeyFrames.Add(key);


                    _media2_Storyboard.Children.Add(pictureAni);

                }
            }
        }
        /// <summary>
        /// Same build, but only odd-numbered files 1, 3, …, 91 are probed, at most 46 frames. With
        /// i stepping by 2 and i*40 ms timing, shown frames are 80 ms apart and the last lands at
        /// 3640 ms.
        /// </summary>
        public void LoadMedia3()
        {
            if (_media3_Storyboard != null) return;
            _media3_Storyboard = new Storyboard();
            for (int i = 1; i < 92; i += 2)
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\realistic1\realistic (" + i.ToString() + ").jpg";
                if (File.Exists(filepath))
                {
                    ImageBrush imageBrush = new ImageBrush();

                    ObjectAnimationUsingKeyFrames pictureAni = new ObjectAnimationUsingKeyFrames();
                    Storyboard.SetTargetProperty(pictureAni, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(pictureAni, Media3);


                    BitmapImage bitmap = new BitmapImage(new Uri(filepath));//准备一个位图资源
                    imageBrush.ImageSource = bitmap;
                    DiscreteObjectKeyFrame key = new DiscreteObjectKeyFrame();
                    key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 40));//关键帧的时间点，换而言之，就是多少时间后切换成响应的画面
                    key.Value = imageBrush;
                    pictureAni.KeyFrames.Add(key);


                    _media3_Storyboard.Children.Add(pictureAni);

                }
            }
        }
        /// <summary>
        /// Same build for files 1 to 91, since the bound here is exclusive, unlike the 92 in
        /// LoadMedia1. Spacing is 25 ms, ending at 2275 ms.
        /// </summary>
        public void LoadMedia4()
        {
            if (_media4_Storyboard != null) return;
            _media4_Storyboard = new Storyboard();
            for (int i = 1; i < 92; i++)
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + @"Views\Res\eyecare1\eyecare (" + i.ToString() + ").jpg";
                if (File.Exists(filepath))
                {
                    ImageBrush imageBrush = new ImageBrush();

                    ObjectAnimationUsingKeyFrames pictureAni = new ObjectAnimationUsingKeyFrames();
                    Storyboard.SetTargetProperty(pictureAni, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(pictureAni, Media4);


                    BitmapImage bitmap = new BitmapImage(new Uri(filepath));//准备一个位图资源
                    imageBrush.ImageSource = bitmap;
                    DiscreteObjectKeyFrame key = new DiscreteObjectKeyFrame();
                    key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 25));//关键帧的时间点，换而言之，就是多少时间后切换成响应的画面
                    key.Value = imageBrush;
                    pictureAni.KeyFrames.Add(key);


                    _media4_Storyboard.Children.Add(pictureAni);

                }
            }
        }

        /// <summary>
        /// Begin is called on each enter, so every hover starts the sequence again from its first
        /// key time.
        /// </summary>
        private void Media1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia1();
            _media1_Storyboard.Begin();
        }

        /// <summary>
        /// Calling the loader here keeps Stop from hitting a null field when a leave arrives before
        /// any enter has been handled.
        /// </summary>
        private void Media1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia1();
            _media1_Storyboard.Stop();
        }

        /// <summary>
        /// The Media2 handlers follow the same load-then-Begin and load-then-Stop pattern as
        /// Media1.
        /// </summary>
        private void Media2_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia2();
            _media2_Storyboard.Begin();
        }

        private void Media2_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia2();
            _media2_Storyboard.Stop();
        }

        /// <summary>
        /// The Media3 handlers drive the odd-numbered, 40 ms sequence built by LoadMedia3.
        /// </summary>
        private void Media3_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia3();
            _media3_Storyboard.Begin();
        }

        private void Media3_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia3();
            _media3_Storyboard.Stop();
        }

        /// <summary>
        /// The Media4 handlers follow the same pattern, using the sequence that ends at frame 91.
        /// </summary>
        private void Media4_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia4();
            _media4_Storyboard.Begin();
        }

        /// <summary>
        /// As with the other leave handlers, loading first guarantees the storyboard exists before
        /// Stop is called.
        /// </summary>
        private void Media4_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoadMedia4();
            _media4_Storyboard.Stop();
        }
    }
}
