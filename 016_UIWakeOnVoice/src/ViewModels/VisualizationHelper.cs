/*
 * Captures audio from the default WASAPI device, writes each raw buffer to a WAV file while
 * recording, and drives a bar-style spectrum display in a StackPanel. The capture thread replaces
 * Samples with each new buffer. A 15 ms DispatcherTimer on the UI thread then splits and averages
 * the channels, runs an FFT, and smooths the magnitudes into DftData. RenderPanel maps the bins
 * below curveFrequencyEnd to rectangle heights. SamplesLock and DftDataLock guard the two arrays
 * that are shared between threads, and BeginRecord and StopRecord bracket one recording.
 */
using NAudio.CoreAudioApi;
using NAudio.Dsp;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using PointF = System.Drawing.PointF;

namespace UIWakeOnVoice.ViewModels
{
    public class VisualizationHelper
    {
        private float curveMultiple = 1;

        private double curveFrequencyEnd = 2500;

        private int bitsPerSample;

        private int sampleRate;

        private int channelCount;

        private double frequencyPerIndex;

        private object SamplesLock = new object();

        private object DftDataLock = new object();

        private float[] Samples;

        private double[] DftData;

        private List<Rectangle> _rectangleList;

        private WaveFormArgs _waveFormArgs;

        private WasapiCapture _capture;

        private WaveFileWriter _writer;

        private string savefilepath;

        public class WaveFormArgs
        {
            public int RecNum { get; set; }
            public int RecWidth { get; set; }
            public int RecHeight { get; set; }
            public int RecMargin { get; set; }
        }

        /// <summary>
        /// Builds the bars before capture starts, so the timer handlers always find _rectangleList
        /// and _waveFormArgs already set.
        /// </summary>
        public VisualizationHelper(StackPanel parentPanel, WaveFormArgs args, string savefilepath)
        {
            this.savefilepath = savefilepath;

            InitializeAudioWaveForm(parentPanel, args);

            InitializeCapture();
        }

        private void InitializeCapture()
        {
            // Releases any earlier capture if this is called again.
            _capture?.Dispose();

            _capture = new WasapiCapture();

            _capture.DataAvailable += RecordAudio_DataAvailable;

            _capture.DataAvailable += Capture_DataAvailable;

            // The format fields are read once here, and the timer handlers rely on them to split
            // channels and size frequency bins.
            this.bitsPerSample = _capture.WaveFormat.BitsPerSample;

            this.sampleRate = _capture.WaveFormat.SampleRate;

            this.channelCount = _capture.WaveFormat.Channels;

            // The two handlers run in the order added, on the UI thread: the spectrum is computed,
            // then drawn in the same tick.
            DispatcherTimer realTimeHandlerTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(15) };

            realTimeHandlerTimer.Tick += RealTimeHandler_Tick;

            realTimeHandlerTimer.Tick += RenderPanel;

            realTimeHandlerTimer.Start();
        }

        private void InitializeAudioWaveForm(StackPanel stackPanel, WaveFormArgs args)
        {
            _waveFormArgs = args;

            stackPanel.Children.Clear();

            _rectangleList = new List<Rectangle>();

            for (int i = 0; i < _waveFormArgs.RecNum; i++)
            {
                Rectangle rectangle = new Rectangle()
                {
                    Name = "wave" + i.ToString(),
                    Margin = new Thickness(0, 0, _waveFormArgs.RecMargin, 0),
                    Fill = new SolidColorBrush(Color.FromRgb(0, 0, 0)),
                    Width = args.RecWidth,
                    Height = args.RecHeight
                };

                _rectangleList.Add(rectangle);

                stackPanel.Children.Add(rectangle);
            }

            // Removes the gap after the last bar so the row ends flush.
            _rectangleList.Last().Margin = new Thickness(0, 0, 0, 0);
        }

        public void BeginRecord()
        {
            try
            {
                // The writer takes the capture's own WaveFormat, so the raw bytes written in
                // RecordAudio_DataAvailable match the file header.
                _writer = new WaveFileWriter(savefilepath, _capture.WaveFormat);
                _capture.StartRecording();
            }
            catch (Exception)
            {
                // Nothing is recorded: the file is released and the caller is told.
                _writer?.Dispose();
                _writer = null;
                throw;
            }
        }
        public void StopRecord()
        {
            _capture.StopRecording();
            // Flushes buffered data before disposing so the header sizes are finalized.
            _writer?.Flush();
            _writer?.Dispose();
            _writer = null;
        }

        //每次从缓存池获取的音频数据
        private void Capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (e.BytesRecorded == 0) return;

            lock (SamplesLock)
            {
                // Reads the buffer as consecutive 4-byte floats, interleaved by channel; for
                // example, 3840 bytes become 960 floats, which is 480 frames at two channels.
                Samples = Enumerable.Range(0, e.BytesRecorded / 4).Select(i => BitConverter.ToSingle(e.Buffer, i * 4)).ToArray();
            }
        }

        private void RecordAudio_DataAvailable(object sender, WaveInEventArgs e)
        {
            // Null-conditional, so buffers that arrive after StopRecord has cleared the writer are
            // dropped.
            _writer?.Write(e.Buffer, 0, e.BytesRecorded);
        }


        //定时取样
        private void RealTimeHandler_Tick(object sender, EventArgs e)
        {
            if (Samples == null) return;

            float[][] chanelSamples;

            //为保证数据干净, 线程锁定必要代码块外, 需要快速执行
            lock (SamplesLock)
            {
                // Deinterleaves the samples: channel i takes Samples[i + j * channelCount], so
                // with two channels, 960 samples give two arrays of 480.
                chanelSamples = Enumerable.Range(0, channelCount).Select(i => Enumerable.Range(0, Samples.Length / channelCount).Select(j => Samples[i + j * channelCount]).ToArray()).ToArray();
            }

            // Averages the channels frame by frame into a single mono signal.
            float[] calibrationSamples = Enumerable.Range(0, chanelSamples[0].Length).Select(i => Enumerable.Range(0, channelCount).Select(j => chanelSamples[j][i]).Average()).ToArray();

            // Largest power of two not above the length; 480 gives log2 of about 8.9, floored to
            // 8, so 256 points are used and the remaining samples are dropped.
            int dftExp = (int)Math.Floor(Math.Log(calibrationSamples.Length, 2));

            float[] dftInput = new float[((int)Math.Pow(2, dftExp))];

            Array.Copy(calibrationSamples, dftInput, Math.Min(calibrationSamples.Length, dftInput.Length));

            var complexSignal = dftInput.Select((v, i) => new Complex() { X = v }).ToArray();

            FastFourierTransform.FFT(false, dftExp, complexSignal);

            double[] magnitudeGraph = complexSignal.Select(v => Math.Sqrt(v.X * v.X + v.Y * v.Y)).ToArray();

            // The FFT of a real signal is mirrored, so only the first half of the bins is kept.
            double[] magnitudeGraphHalf = magnitudeGraph.Take(magnitudeGraph.Length / 2).ToArray();

            // Width of each bin in Hz; at 48000 Hz with 256 points, each bin spans 187.5 Hz.
            frequencyPerIndex = (double)sampleRate / dftInput.Length;

            UpdateDftData(magnitudeGraphHalf, 0.8, 0.5);
        }


        //定时UI重绘
        private void RenderPanel(object s, EventArgs args)
        {
            if (DftData == null || DftData.Length == 0 || frequencyPerIndex == 0) return;

            PointF[] renderPoints;

            float dataRight, panelRight, panelHeight;

            double[] resultPaint;

            lock (DftDataLock)
            {
                // Number of bins up to curveFrequencyEnd; 2500 / 187.5 = 13.3, which truncates to
                // 13 bins.
                int DFTdataEndIndex = (int)(curveFrequencyEnd / frequencyPerIndex);
                resultPaint = DftData.Take(DFTdataEndIndex).ToArray();
                dataRight = resultPaint.Length;

                panelRight = _waveFormArgs.RecWidth;
                panelHeight = _waveFormArgs.RecHeight;

                // X is scaled across the bar width and Y is measured down from the panel height,
                // so RecHeight minus Y recovers the magnitude times curveMultiple.
                renderPoints = Enumerable.Range(0, resultPaint.Length).Select(i => new PointF((int)(i / dataRight * panelRight), panelHeight - (float)resultPaint[i] * curveMultiple)).ToArray();
                UpdateUI(renderPoints);
            }
        }

        //更新绘图
        private void UpdateUI(PointF[] points)
        {
            // Only the first RecNum points are used; if there are fewer bins than bars, the extra
            // bars keep their previous heights.
            PointF[] pointsResult = points.Take(_waveFormArgs.RecNum).ToArray();
            for (int i = 0; i < pointsResult.Length; i++)
            {
                // The height is the magnitude times curveMultiple, scaled by 4 and capped at
                // RecHeight.
                float tempHeight = (_waveFormArgs.RecHeight - pointsResult[i].Y) * 4;
                _rectangleList[i].Height = tempHeight >= _waveFormArgs.RecHeight ? _waveFormArgs.RecHeight : tempHeight;
                // 倍数
            }
        }


        //更新FFT频域数据, 上下降速比例还可以调
        private double[] UpdateDftData(double[] newData, double upParam = 1, double downParam = 1)
        {
            if (DftData == null || DftData.Length == 0)
            {
                // The first frame seeds the curve directly, scaled by upParam.
                return DftData = newData.Select(v => v * upParam).ToArray();
            }

            lock (DftDataLock)
            {
                try
                {
                    return DftData = newData.Select((v, i) =>
                    {
                        // Samples the old curve at the same relative position, so frames of
                        // different lengths still line up; for example, new index 10 of 256 reads
                        // old position 5 of 128.
                        double existsV = GetCurvePoint(DftData, (double)i / newData.Length);
                        double diff = v - existsV;
                        // Moves each point part of the way toward the new value; rising from 2 to
                        // 4 with 0.8 gives 3.6, and falling from 4 to 2 with 0.5 gives 3.
                        return existsV + diff * (diff > 0 ? upParam : downParam);
                    }).ToArray();
                }
                catch (IndexOutOfRangeException) { return null; }
            }
        }

        //获取曲线(变速数列)上的点
        private double GetCurvePoint(double[] sequence, double percent)
        {
            return IndexCurvePoint(sequence, percent * sequence.Length);
        }

        //同上, 下标版本
        private double IndexCurvePoint(double[] curve, double index)
        {
            // Both neighbours are clamped to the last element, so a position at or past the end
            // returns the final value.
            int lowerIndex = (int)Math.Min(Math.Floor(index), curve.Length - 1);
            int upperIndex = (int)Math.Min(Math.Ceiling(index), curve.Length - 1);

            if (lowerIndex == upperIndex) return curve[lowerIndex];

            double lowerValue = curve[lowerIndex];
            double upperValue = curve[upperIndex];

            // Linear interpolation; index 2.25 returns the value at 2 plus a quarter of the step
            // to the value at 3.
            return lowerValue + (upperValue - lowerValue) * (index - lowerIndex);
        }
    }
}
