/*
 * Captures microphone audio in two ways at once. A WaveIn source at 16 kHz, 16-bit mono writes the
 * recording to a WAV file in the temp folder, while a WasapiCapture stream in the device's own
 * format feeds a live spectrum display. Capture_DataAvailable keeps the latest buffer as floats,
 * and a 15 ms timer runs RealTimeHandler_Tick, which averages channels, runs an FFT and smooths
 * the magnitudes into DftData. The same timer then runs RenderPanel, which maps the low-frequency
 * bins onto the bars built by InitializeAudioWaveForm. InitializeAudioWaveForm must be called
 * before StartRec, because rendering and the stop handler both use _rectangleList and
 * _waveFormArgs.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Control = System.Windows.Controls.Control;
using TextBox = System.Windows.Controls.TextBox;
using System.IO;
using NAudio.Dsp;
using Complex = NAudio.Dsp.Complex;
using System.Windows.Controls;
using System.Windows.Shapes;
using Rectangle = System.Windows.Shapes.Rectangle;
using PointF = System.Drawing.PointF;
using System.Windows.Media;
using PluginAPI;
using Brushes = System.Windows.Media.Brushes;

namespace UIWakeOnVoice.ViewModels
{
    public class NAudioRecorder
    {
        public WaveIn waveSource;
        public WaveFileWriter waveFile;
        /// <summary>
        /// Set only by InitializeAudioWaveForm and read by the render path and the RecordingStopped
        /// handler.
        /// </summary>
        WaveFormArgs _waveFormArgs;
        List<Rectangle> _rectangleList;
        string outputFilePath = "";
        int bitsPerSample;
        int sampleRate;
        int channelCount;
        /// <summary>
        /// Hz covered by one FFT bin, set on each analysis tick; it stays zero until then, which
        /// RenderPanel uses to skip drawing.
        /// </summary>
        double frequencyPerIndex;
        /// <summary>
        /// Magnitudes are multiplied by curveMultiple to become bar heights, and only bins below
        /// curveFrequencyEnd Hz are drawn.
        /// </summary>
        float curveMultiple = 1f;
        double curveFrequencyEnd = 2500;
        /// <summary>
        /// Samples holds only the newest WASAPI buffer as interleaved floats, and DftData holds the
        /// smoothed spectrum between ticks. Each has its own lock because the capture callback and
        /// the timer run on different threads.
        /// </summary>
        float[] Samples;
        double[] DftData;
        object SamplesLock = new object();
        object DftDataLock = new object();
        WasapiCapture _capture; //实时捕获
        public NAudioRecorder()
        {
            _capture?.Dispose();
            _capture = new WasapiCapture();
            _capture.DataAvailable += Capture_DataAvailable;
            // The live view interprets samples in the device's mix format, which is separate from
            // the 16 kHz format used for the file.
            bitsPerSample = _capture.WaveFormat.BitsPerSample;
            sampleRate = _capture.WaveFormat.SampleRate;
            channelCount = _capture.WaveFormat.Channels;

            // Both handlers run on every tick in the order they are attached, so analysis updates
            // DftData before rendering reads it.
            Timer timer = new Timer() { Interval = 15 };
            timer.Tick += RealTimeHandler_Tick;
            timer.Tick += RenderPanel;
            timer.Start();
        }
        
        /// <summary>
        /// The file each recording is written to, %TEMP%\se_record\wov.wav.
        /// </summary>
        public string GetOutFile()
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "se_record", "wov.wav");
        }

        public void StartRec()
        {
            // stp records the last step reached, so the logged error shows how far setup got.
            int stp = 0;
            try
            {
                stp = 1;
                waveSource = new WaveIn();
                stp = 2;
                waveSource.WaveFormat = new WaveFormat(16000, 16, 1); // 采样率: 16 khz，16 位，单通道
                stp = 3;
                waveSource.DataAvailable += WaveSource_DataAvailable;
                stp = 4;
                waveSource.RecordingStopped += waveSource_RecordingStopped;
                stp = 5;
                using WasapiLoopbackCapture loopbackCapture = new WasapiLoopbackCapture();
                stp = 6;
                var tepFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "se_record");
                // The temp subfolder is created on demand, and an old wov.wav is deleted so each
                // recording starts fresh; a failed delete is only logged before the writer opens
                // the same path.
                if (!Directory.Exists(tepFolder))
                {
                    Directory.CreateDirectory(tepFolder);
                }
                outputFilePath = GetOutFile();
                stp = 7;
                if (File.Exists(outputFilePath))
                {
                    stp = 8;
                    try
                    {
                        File.Delete(outputFilePath);
                        stp = 9;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        stp = 10;
                    }
                }
                // The writer uses the WaveIn format, so the file header matches the bytes that
                // WaveSource_DataAvailable appends.
                waveFile = new WaveFileWriter(outputFilePath, waveSource.WaveFormat);
                
                waveSource.StartRecording();
                _capture.StartRecording();
            }
            catch (Exception exception)
            {
                // Failures are only logged, and the caller gets no signal. The file is released.
                Console.WriteLine(stp.ToString() + " start rec error " + exception.Message);
                waveFile?.Dispose();
                waveFile = null;
            }

        }

        public void StopRec()
        {
            // Calling StopRecording on the WaveIn source raises RecordingStopped, whose handler
            // resets the bars and nulls waveSource and waveFile.
            waveSource?.StopRecording();
            _capture?.StopRecording();
            waveSource?.Dispose(); 
            waveFile?.Dispose();   
        }

        void WaveSource_DataAvailable(object sender, NAudio.Wave.WaveInEventArgs e)
        {
            try
            {
                // Each buffer is flushed as soon as it is written, so the file on disk keeps up
                // with the recording; write errors are swallowed.
                waveFile?.Write(e.Buffer, 0, e.BytesRecorded);
                waveFile?.Flush();
            }
            catch
            {
            }
        }


        void waveSource_RecordingStopped(object sender, NAudio.Wave.StoppedEventArgs e)
        {
            // Drops every bar to height 1; this needs InitializeAudioWaveForm to have run, because
            // otherwise _rectangleList is null.
            foreach (var rect in _rectangleList)
            {
                rect.Height = 1;
            }
            
            if (waveSource != null)
            {
                waveSource.Dispose();
                waveSource = null;
            }

            if (waveFile != null)
            {
                waveFile.Dispose();
                waveFile = null;
            }
        }

        public void InitializeAudioWaveForm(StackPanel stackPanel, WaveFormArgs args)
        {
            // Rebuilds the bar row from scratch as RecNum white rectangles, each starting at
            // height 1 with RecMargin to its right. The last bar gets no margin, so there is no
            // trailing gap. Example: RecNum 3, RecWidth 4 and RecMargin 2 give a row 16 wide.
            // RecNum must be at least 1, since Last() throws on an empty list.
            _waveFormArgs = args;
            stackPanel.Children.Clear();
            _rectangleList = new List<Rectangle>();
            for (var i = 0; i < _waveFormArgs.RecNum; i++)
            {
                var rectangle = new Rectangle
                {
                    Name = $@"wave{i}",
                    Margin = new Thickness(0, 0, _waveFormArgs.RecMargin, 0),
                    Fill = new SolidColorBrush(Colors.White),
                    Width = args.RecWidth,
                    Height = 1,
                };
                _rectangleList.Add(rectangle);
                stackPanel.Children.Add(rectangle);
            }

            _rectangleList.Last().Margin = new Thickness(0, 0, 0, 0);
        }
        

        private void Capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            // Empty buffers are ignored, so the previous samples stay in place.
            if (e.BytesRecorded == 0) return;
            lock (SamplesLock)
            {
                // Reads the buffer as 32-bit floats, 4 bytes each, so 3840 bytes give 960
                // interleaved samples; only the newest buffer is kept.
                Samples = Enumerable.Range(0, e.BytesRecorded / 4).Select(i => BitConverter.ToSingle(e.Buffer, i * 4)).ToArray();
            }
        }

        private void RealTimeHandler_Tick(object sender, EventArgs e)
        {
            // Returns until the first capture buffer has arrived.
            if (Samples == null)
                return;

            float[][] chanelSamples;
            lock (SamplesLock)
            {
                // De-interleaves the samples: with 2 channels and samples L0 R0 L1 R1, channel 0
                // gets L0 L1 and channel 1 gets R0 R1. Integer division drops any trailing partial
                // frame.
                chanelSamples = Enumerable.Range(0, channelCount)
                    .Select(i => Enumerable.Range(0, Samples.Length / channelCount)
                    .Select(j => Samples[i + j * channelCount]).ToArray()).ToArray();
            }

            // Averages the channels into one mono series, one value per frame.
            var data = Enumerable.Range(0, chanelSamples[0].Length)
                      .Select(i => Enumerable.Range(0, channelCount).Select(j => chanelSamples[j][i]).Average())
                      .ToArray();

            //实例化并自动扩充数据至二的N次方
            int exponent = (int)Math.Floor(Math.Log(data.Length, 2));
            // Floor of log2 picks the largest power of two not above the length. For example, 960
            // frames give exponent 9 and a 512-value array, and only the first 512 frames are
            // copied.
            float[] dataToTransform = new float[(int)Math.Pow(2, exponent)];
            Array.Copy(data, dataToTransform, Math.Min(data.Length, dataToTransform.Length));

            //将时间序列数据转换为复数并进行傅里叶变换
            var dataFFT = dataToTransform.Select((v, i) => new Complex() { X = v }).ToArray();
            FastFourierTransform.FFT(false, exponent, dataFFT);
            // Computes the magnitude of each bin. Only the first half is kept, because for real
            // input the upper half mirrors it.
            var dataCM = dataFFT.Select(v => Math.Sqrt(v.X * v.X + v.Y * v.Y)).ToArray();
            var dataHalf = dataCM.Take(dataCM.Length / 2).ToArray();
            // Example: 48000 Hz over 512 points gives 93.75 Hz per bin.
            frequencyPerIndex = (double)sampleRate / dataToTransform.Length;

            //仅保留傅里叶变换后数组的前半段
            UpdateDftData(dataHalf, 0.8, 0.5);
        }
        /// <summary>
        /// 更新傅里叶变换数据
        /// </summary>
        /// <param name="newData">数据</param>
        /// <param name="upParam">向上的增速参数 越大升的越快</param>
        /// <param name="downParam">向下的增速参数 越大降的越快</param>
        private double[] UpdateDftData(double[] newData, double upParam = 1, double downParam = 1)
        {
            // The first call seeds DftData with the new magnitudes scaled by upParam. Later calls
            // move each old point toward the new value, using upParam for rises and downParam for
            // falls. Example with 0.8 and 0.5: old 10 and new 20 give 10 + 10 * 0.8 = 18, while
            // old 20 and new 10 give 20 - 10 * 0.5 = 15.
            if (DftData == null || DftData.Length == 0)
            {
                DftData = newData.Select(v => v * upParam).ToArray();
                return DftData;
            }

            lock (DftDataLock)
            {
                try
                {
                    return DftData = newData.Select((v, i) =>
                    {
                        // The old curve is sampled at the same relative position, so a bin count
                        // that changes between ticks is interpolated rather than indexed directly.
                        double item = GetCurvePoint(DftData, (double)i / newData.Length);
                        double gap = v - item;
                        //上升和下降的速度调节
                        return item + gap * (gap > 0 ? upParam : downParam);
                    })
                    .ToArray();
                }
                catch(IndexOutOfRangeException)
                { 
                    // DftData keeps its previous contents here, because the assignment never
                    // happens when the projection throws.
                    return null; 
                }
                
                
            }
        }

        /// <summary>
        /// 通过序列百分比坐标获取当前曲线的坐标点
        /// </summary>
        /// <param name="percent">序列百分比坐标 0~1</param>
        /// <returns>当前曲线的坐标点</returns>
        private double GetCurvePoint(double[] sequence,double percent)
        {
            return IndexCurvePoint(sequence, percent * sequence.Length);
        }

        /// <summary>
        /// 通过序列精准坐标获取当前曲线的坐标点
        /// </summary>
        /// <param name="index">序列精准坐标</param>
        /// <returns>当前曲线的坐标点</returns>
        private double IndexCurvePoint(double[] curve, double index)
        {
            // Interpolates linearly between the neighbouring entries, with both indices clamped to
            // the last entry. Example: index 2.25 with curve[2] = 4 and curve[3] = 8 gives 4 + 4 *
            // 0.25 = 5; an index past the end returns the last value.
            int lowerIndex = (int)Math.Min(Math.Floor(index), curve.Length - 1);
            int upperIndex = (int)Math.Min(Math.Ceiling(index), curve.Length - 1);
            if (lowerIndex == upperIndex)
                return curve[lowerIndex];
            double lowerPoint = curve[lowerIndex];
            double upperPoint = curve[upperIndex];
            return lowerPoint + (upperPoint - lowerPoint) * (index - lowerIndex);
        }
        /// <summary>
        /// 重绘回调
        /// </summary>
        private void RenderPanel(object s, EventArgs args)
        {
            //做个标记 防止调用的时候DftData被更新
            if (DftData == null || DftData.Length == 0 || frequencyPerIndex == 0)
                return;
            double[] resultPaint;
            lock (DftDataLock)
            {
                // Keeps only the bins below curveFrequencyEnd: at 93.75 Hz per bin, 2500 / 93.75
                // truncates to 26 bins.
                int frequencyEnd = (int)(curveFrequencyEnd / frequencyPerIndex);
                resultPaint = DftData.Take(frequencyEnd).ToArray();

                float dataRight = resultPaint.Length, panelRight = _waveFormArgs.RecWidth, panelHeight = _waveFormArgs.RecHeight;
                // X spreads the bins across RecWidth, and Y is measured down from RecHeight, so a
                // louder bin gives a smaller Y.
                PointF[] points = Enumerable.Range(0, resultPaint.Length).Select(i => new PointF()
                {
                    X = (int)(i / dataRight * panelRight),
                    //这边清晰的可以看到  canvas的颜色区域要从panelHeihgt开始   也就是这个方法的命名
                    Y = panelHeight - (float)resultPaint[i] * curveMultiple
                }).ToArray();
                UpdateUI(points);
            }
        }
        private void UpdateUI(PointF[] points)
        {
            // Takes one point per bar and only the first RecNum bins; when there are fewer bins
            // than bars, the remaining bars keep their last height.
            PointF[] pointsTake = points.Take(_waveFormArgs.RecNum).ToArray();
            for (var i = 0; i < pointsTake.Length; i++)
            {
                // RecHeight minus Y recovers magnitude times curveMultiple, which is multiplied by
                // 4 and capped at RecHeight. Example: with RecHeight 40, magnitude 3 gives a
                // height of 12, and magnitude 15 gives 60, drawn as 40.
                var pointY = (_waveFormArgs.RecHeight - pointsTake[i].Y) * 4;

                if (pointY >= _waveFormArgs.RecHeight)
                {
                    _rectangleList[i].Height = _waveFormArgs.RecHeight;
                }
                else
                {
                    _rectangleList[i].Height = pointY;
                }
            }
        }
    }
}
