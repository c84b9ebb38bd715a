/*
 * Records microphone audio to a WAV file while drawing a live bar spectrum in a WPF StackPanel.
 * BeginRecord starts two captures: a WaveIn whose buffers are written to the file unless paused,
 * and a WasapiCapture whose buffers replace the shared Samples array. A 15 ms timer started by the
 * constructor first mixes Samples to mono, runs an FFT and smooths the magnitudes into DftData,
 * then maps the low-frequency bins to rectangle heights. Samples and DftData are each guarded by
 * their own lock, because capture callbacks and timer ticks both touch them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NAudio.Dsp;
using NAudio.CoreAudioApi;
using Point = System.Drawing.Point;
using Color = System.Windows.Media.Color;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace UISmartNoiseCancelling
{
    public class VisualizationHelper
    {
        /// <summary>
        /// Format of the WasapiCapture, read in BeginRecord; channelCount drives de-interleaving on
        /// each tick.
        /// </summary>
        private int bitsPerSample;
        private int sampleRate;
        private int channelCount;

        /// <summary>
        /// Holds only the latest WASAPI buffer, replaced whole on each callback rather than
        /// appended.
        /// </summary>
        private float[] Samples = null;
        private object SamplesLock = new object();

        /// <summary>
        /// Hz covered by one FFT bin; stays zero until the first tick, and RenderPanel draws
        /// nothing while it is zero.
        /// </summary>
        private double frequencyPerIndex;
        private double[] DftData = null;
        private object DftDataLock = new object();
        private float curveMultiple = 1;
        /// <summary>
        /// Only bins below this frequency are drawn.
        /// </summary>
        private double curveFrequencyEnd = 2500;

        private List<Rectangle> _rectangleList = null;
        private WaveFormArgs _waveFormArgs;

        private WaveIn _capture;
        private WasapiCapture _capture1;
        private WaveFileWriter _writer;
        private string savefilepath;

        public bool MicrophoneMute { get; private set; }

        /// <summary>
        /// True until BeginRecord and again after StopRecord; rendering and the bar reset check it.
        /// </summary>
        private bool _isStop = true;
        /// <summary>
        /// Pausing stops file writes and bar updates, but both captures keep running.
        /// </summary>
        private bool paused = false;


        public VisualizationHelper(StackPanel parentPanel, WaveFormArgs args, string savefilepath)
        {
            this.savefilepath = savefilepath;
            InitializeAudioWaveForm(parentPanel, args);
            InitializeCapture();
        }

        private void InitializeCapture()
        {
            DeleteRecordFile();

            _capture1?.Dispose();
            // Tick runs on the thread that created the timer, so the handlers may set WPF
            // rectangle heights. The spectrum handler is added first so each tick renders freshly
            // smoothed data.
            var task_timer = new System.Windows.Forms.Timer();
            task_timer.Interval = 15;
            task_timer.Tick += RealTimeHandler_Tick;
            task_timer.Tick += RenderPanel;
            task_timer.Start();
        }

        private void InitializeAudioWaveForm(StackPanel stackPanel, WaveFormArgs args)
        {
            _waveFormArgs = args;

            stackPanel.Children.Clear();

            _rectangleList = new List<Rectangle>();

            // Every bar starts one unit tall with a right-hand gap; the last bar's gap is removed
            // so the row ends flush.
            for (int i = 0; i < _waveFormArgs.RecNum; i++)
            {
                Rectangle rectangle = new Rectangle
                {
                    Name = "wave" + i.ToString(),
                    Margin = new Thickness(0, 0, _waveFormArgs.RecMargin, 0),
                    Fill = new SolidColorBrush(Colors.White),
                    Width = args.RecWidth,
                    Height = 1
                };
                _rectangleList.Add(rectangle);
                stackPanel.Children.Add(rectangle);
            }
            _rectangleList.Last().Margin = new Thickness(0, 0, 0, 0);
        }
        /// <summary>
        /// Flattens the bars only when stopped and reports whether it did.
        /// </summary>
        public bool InitializeRectangle()
        {
            if (_isStop)
            {
                for (int i = 0; i < _rectangleList.Count; i++)
                {
                    _rectangleList[i].Height = 1;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Recording functions / events

        public void BeginRecord(int sample_rate = 48000, int channels = 2, int vendor_id = 1)
        {
            _isStop = false;

            // Assumed muted until UpdateUI sees a bar above the baseline.
            MicrophoneMute = true;

            //创建IWaveIn 话筒
            _capture?.Dispose();
            _capture = new WaveIn();

            // Vendor 3 records 16-bit PCM; any other value records IEEE float. Only WaveIn uses
            // these arguments.
            if (vendor_id == 3)
            {
                _capture.WaveFormat = new WaveFormat(sample_rate, channels);
            }
            else
            {
                _capture.WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sample_rate, channels);
            }

            // A recording still open keeps its file: it is closed before the file is replaced.
            _writer?.Dispose();
            DeleteRecordFile();

            // The writer takes the WaveIn format, so the file header describes the bytes written
            // to it.
            _writer = new WaveFileWriter(savefilepath, _capture.WaveFormat);

            _capture.DataAvailable += RecordAudio_DataAvailable;


            _capture.RecordingStopped += _capture_RecordingStopped;

            _capture.StartRecording();


            _capture1?.Dispose();
            // WasapiCapture uses the default device's own format, which is why the FFT reads its
            // sample rate and channel count instead of the arguments.
            _capture1 = new WasapiCapture();
            bitsPerSample = _capture1.WaveFormat.BitsPerSample;
            sampleRate = _capture1.WaveFormat.SampleRate;
            channelCount = _capture1.WaveFormat.Channels;

            _capture1.DataAvailable += Capture_DataAvailable;
            _capture1.RecordingStopped += _capture1_RecordingStopped;
            _capture1.StartRecording();
        }
        public void PauseRecord()
        {
            paused = true;
        }
        public void RestoreRecord()
        {
            paused = false;
        }
        public void StopRecord()
        {
            try
            {
                _isStop = true;
                // StopRecording leads to the RecordingStopped handlers, which dispose the captures
                // and close the file.
                _capture?.StopRecording();
                _capture1?.StopRecording();
            }
            catch
            {
            }
        }

        private void Capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (e.BytesRecorded == 0)
            {
                return;
            }

            lock (SamplesLock)
            {
                // Each four bytes are read as one float, and leftover bytes are dropped; for
                // example, 3840 bytes give 960 floats.
                Samples = Enumerable.Range(0, e.BytesRecorded / 4)
                    .Select(i =>
                        BitConverter.ToSingle(e.Buffer, i * 4)
                    ).ToArray();
            }
        }

        private void RecordAudio_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (!paused)
            {
               _writer?.Write(e.Buffer, 0, e.BytesRecorded);//这一步是关键
            }
        }
        private void _capture1_RecordingStopped(object sender, StoppedEventArgs e)
        {
            _capture1?.Dispose();
            _capture1 = null;
        }
        /// <summary>
        /// Flushing and disposing the writer finishes the WAV file, so it can be read after
        /// stopping.
        /// </summary>
        private void _capture_RecordingStopped(object sender, StoppedEventArgs e)
        {
            try
            {
                _capture?.Dispose();
                _capture = null;
                _writer?.Flush();
                _writer?.Dispose();
                _writer = null;
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        #endregion

        #region Real Time functions

        private void RealTimeHandler_Tick(object sender, EventArgs e)
        {
            if (this.Samples != null)
            {
                float[][] chanelSamples;
                lock (SamplesLock)
                {
                    // Interleaved data puts channel i of frame j at i + j*channelCount; 960
                    // samples over 2 channels give two arrays of 480.
                    chanelSamples = Enumerable.Range(0, channelCount).Select(i =>
                        Enumerable.Range(0, this.Samples.Length / channelCount).Select(j =>
                            this.Samples[i+j*channelCount]).ToArray()).ToArray();
                }
                // Averages the channels per frame into one mono signal.
                float[] data = Enumerable.Range(0, chanelSamples[0].Length).Select(i =>
                    Enumerable.Range(0, channelCount).Select(j => chanelSamples[j][i]).Average()).ToArray();

                // The FFT size is a power-of-two exponent rounded down: 480 samples give log2 of
                // about 8.9, so the exponent is 8 and 256 points, with the extra samples cut off.
                var fftLength = (int)Math.Floor(Math.Log(data.Length, 2));
                var paddedData = new float[(int)Math.Pow(2,fftLength)];
                Array.Copy(data, paddedData,Math.Min(data.Length, paddedData.Length));

                var complexData = paddedData.Select((v, i) => { return new NAudio.Dsp.Complex{X=v}; }).ToArray();
                FastFourierTransform.FFT(false, fftLength, complexData);

                double[] absData = complexData.Select(v => Math.Sqrt(v.X*v.X + v.Y*v.Y)).ToArray();
                // Real input yields a mirrored spectrum, so only the lower half is kept.
                double[] halfAbsData = absData.Take(absData.Length/2).ToArray();

                // For example, 48000 Hz over 256 points gives 187.5 Hz per bin.
                frequencyPerIndex = (double)sampleRate / paddedData.Length;

                // Rising values move 80% of the way to the new magnitude and falling ones 50%, so
                // peaks rise fast and decay slowly.
                this.UpdateDftData(halfAbsData, 0.8, 0.5);
            }
        }

        private void RenderPanel(object s, EventArgs args)
        {
            if (_isStop)
            {
                return;
            }

            if (DftData == null || DftData.Length == 0 || frequencyPerIndex == 0)
            {
                return;
            }

            lock (DftDataLock)
            {
                // With 187.5 Hz per bin, 2500 / 187.5 leaves 13 bins to draw.
                var renderUntilIndex = (int)(curveFrequencyEnd / frequencyPerIndex);
                var resultPaint = DftData.Take(renderUntilIndex).ToArray();

                float dataRight = resultPaint.Length;
                float panelRight = _waveFormArgs.RecWidth;
                float panelHeight = _waveFormArgs.RecHeight;

                // Y is the baseline minus the scaled magnitude; UpdateUI reads only Y.
                var points = Enumerable.Range(0, resultPaint.Length).Select(i =>
                 new System.Drawing.PointF((int)(i / dataRight * panelRight), panelHeight - (float)resultPaint[i] * curveMultiple)).ToArray();

                UpdateUI(points);
            }
        }

        private void UpdateUI(System.Drawing.PointF[] points)
        {

            // Bins beyond the number of bars are ignored.
            var limitedPoints = points.Take(_waveFormArgs.RecNum).ToArray();
            for (int i = 0; i < limitedPoints.Length; i++)
            {
                if (!paused)
                {
                    // Height works out to four times the scaled magnitude, capped at RecHeight;
                    // with RecHeight 40, a magnitude of 3 gives 12, and 15 gives 40.
                    var h = ((_waveFormArgs.RecHeight - limitedPoints[i].Y) * 4);
                    _rectangleList[i].Height = h >= _waveFormArgs.RecHeight ? _waveFormArgs.RecHeight : h;
                }
            }
            // Any bin off the baseline clears the mute flag, and only BeginRecord sets it again.
            var count = limitedPoints.Where(p => p.Y != _waveFormArgs.RecHeight).Count();
            if (count > 0)
            {
                MicrophoneMute = false;
            }
        }


        #endregion    

        #region Tool Function
        private void DeleteRecordFile()
        {
            if (File.Exists(savefilepath))
            {
                try
                {
                    File.Delete(savefilepath);
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
        }

        /// <summary>
        /// The first call only scales by upParam. Later calls sample the old curve at each new
        /// bin's relative position, interpolating if the lengths differ, and move toward the new
        /// value. For example, old 10 and new 20 with upParam 0.8 give 18, while new 5 with
        /// downParam 0.5 gives 7.5.
        /// </summary>
        private double[] UpdateDftData(double[] newData, double upParam = 1, double downParam = 1)
        {
            if (DftData == null || DftData.Length == 0)
            {
                return DftData = newData.Select(v => v * upParam).ToArray();
            }
            lock (DftDataLock)
            {

                try
                {
                    return DftData = newData.Select((v, i) =>
                    {
                        var beforPoint = GetCurvePoint(DftData, (double)i / newData.Length);
                        var delta = v - beforPoint;
                        return beforPoint + delta * (delta > 0 ? upParam : downParam);
                    }).ToArray();
                }
                catch (IndexOutOfRangeException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Maps a fraction of the length to a fractional index.
        /// </summary>
        private double GetCurvePoint(double[] sequence, double percent)
        {
            return IndexCurvePoint(sequence, percent * sequence.Length);
        }

        /// <summary>
        /// Linear interpolation with both neighbours clamped to the last element; index 2.25
        /// returns curve[2] plus a quarter of the step to curve[3].
        /// </summary>
        private double IndexCurvePoint(double[] curve, double index)
        {
            var floor = (int)Math.Min(Math.Floor(index), curve.Length - 1);
            var ceil = (int)Math.Min(Math.Ceiling(index), curve.Length - 1);

            if (floor == ceil) return curve[floor];

            var floorValue = curve[floor];
            var ceilValue = curve[ceil];

            var result = (floorValue + (ceilValue - floorValue) * (index - floor));

            return result;
        }
        #endregion

        /// <summary>
        /// RecNum is the bar count, RecHeight the largest bar height, and RecWidth both the bar
        /// width and the panel width used in RenderPanel.
        /// </summary>
        public class WaveFormArgs
        {
            public int RecNum { get; set; }
            public int RecWidth { get; set; }
            public int RecHeight { get; set; }
            public int RecMargin { get; set; }
        }
    }
}
