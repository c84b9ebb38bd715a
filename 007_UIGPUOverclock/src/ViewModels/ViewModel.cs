/*
 * Bindable state for the overclock page; every setter stores its value and calls OnPropertyChanged
 * with the property's name. Setting GPUOverValue or VramOverValue also recomputes that side's UI
 * value and maximum frequency from the current base value and overclock coefficient. The base
 * value and the over maximum therefore need to be set first for those results to use them. The
 * over maximum setters keep each coefficient at 3334 divided by the maximum, so a full overclock
 * always adds 3334 UI units.
 */
using PluginAPI;
using System;
using UIGPUOverclock.Common;
using UIGPUOverclock.Properties;

namespace UIGPUOverclock.ViewModels
{
    public class ViewModel : ViewModelBase
    {
        /// <summary>
        /// Recomputed on each over-value assignment as 6666 divided by the base value; not read
        /// anywhere else in this class.
        /// </summary>
        double gpubaseCoefficient = 0;
        double vrambaseCoefficient = 0;
        /// <summary>
        /// 6.668 is 3334/500, matching the default maximum of 500 until a maximum is assigned.
        /// </summary>
        double gpuOverCoefficient = 6.668;//3334/maxoc
        double vramOverCoefficient = 6.668;
        double gpuOverMaxValue = 500;
        public double GPUOverMaxValue
        {
            get { return gpuOverMaxValue; }
            set
            {
                gpuOverMaxValue = value;
                // Example: a maximum of 200 gives 16.67, so an over value of 200 adds 3334; a
                // maximum of 0 makes the coefficient infinite.
                gpuOverCoefficient = 3334 / gpuOverMaxValue;
                OnPropertyChanged("GPUOverMaxValue");
            }
        }
        double vramOverMaxValue = 500;
        public double VramOverMaxValue
        {
            get { return vramOverMaxValue; }
            set
            {
                vramOverMaxValue = value;
                vramOverCoefficient = 3334 / vramOverMaxValue;
                OnPropertyChanged("VramOverMaxValue");
            }
        }

        private bool _status;
        public bool Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        private OCMode _btnStatus;
        public OCMode BtnStatus
        {
            get { return _btnStatus; }
            set
            {
                _btnStatus = value;
                OnPropertyChanged("BtnStatus");
            }
        }
        private TipsStatus _tipsStatu;
        public TipsStatus TipsStatu
        {
            get { return _tipsStatu; }
            set
            {
                _tipsStatu = value;
                OnPropertyChanged("TipsStatu");
            }
        }

        private int _gpuOverValue;
        public int GPUOverValue
        {
            get { return _gpuOverValue; }
            set
            {
                _gpuOverValue = value;
                // A zero base is replaced by 6666 and written back through BaseGPUValue, which
                // also notifies that property.
                if(BaseGPUValue == 0) { BaseGPUValue = 6666; }//GPU 基频 防止除0
                gpubaseCoefficient = (double)6666 / BaseGPUValue;//GPU 6666 满值
                // The base term is 6666 (up to rounding) for any nonzero base, so the UI value
                // runs from 6666 to 10000 as the over value goes from 0 to its maximum. For
                // example, base 1500, over 250 and max 500 give 6666 + 1667 = 8333.
                GPUUIValue = Convert.ToInt32(BaseGPUValue * gpubaseCoefficient + GPUOverValue * gpuOverCoefficient);
                // Real maximum frequency, for example 1500 + 250 = 1750.
                GPUMaxValue = BaseGPUValue + GPUOverValue;
                OnPropertyChanged("GPUOverValue");
            }
        }

        private int _baseGPUValue;
        public int BaseGPUValue
        {
            get { return _baseGPUValue; }
            set
            {
                _baseGPUValue = value;
                OnPropertyChanged("BaseGPUValue");
            }
        }
        private int _baseVramValue;
        public int BaseVramValue
        {
            get { return _baseVramValue; }
            set
            {
                _baseVramValue = value;
                OnPropertyChanged("BaseVramValue");
            }
        }

        private int _gpuMaxValue;
        public int GPUMaxValue
        {
            get { return _gpuMaxValue; }
            set
            {
                _gpuMaxValue = value;
                OnPropertyChanged("GPUMaxValue");
            }
        }
        private int _vramMaxValue;
        public int VramMaxValue
        {
            get { return _vramMaxValue; }
            set
            {
                _vramMaxValue = value;
                OnPropertyChanged("VramMaxValue");
            }
        }

        private int _vramOverValue;
        public int VramOverValue
        {
            get { return _vramOverValue; }
            set
            {
                _vramOverValue = value;
                // Same rule as the GPU side: a zero Vram base becomes 6666 before the division.
                if(BaseVramValue == 0) { BaseVramValue = 6666; }//防止除0
                vrambaseCoefficient = (double)6666 / BaseVramValue;
                // Mirrors GPUUIValue with the Vram coefficient; for example, base 7000, over 500
                // and max 500 give 6666 + 3334 = 10000.
                VramUIValue = Convert.ToInt32(BaseVramValue * vrambaseCoefficient + VramOverValue * vramOverCoefficient);
                VramMaxValue = BaseVramValue + VramOverValue;
                OnPropertyChanged("VramOverValue");
            }
        }

        private double _gpuUIValue;
        public double GPUUIValue
        {
            get { return _gpuUIValue; }
            set
            {
                _gpuUIValue = value;
                OnPropertyChanged("GPUUIValue");
            }
        }
        /// <summary>
        /// Unlike GPUUIValue this is an int, produced by the rounding in VramOverValue's setter.
        /// </summary>
        private int _vramUIValue;
        public int VramUIValue
        {
            get { return _vramUIValue; }
            set
            {
                _vramUIValue = value;
                OnPropertyChanged("VramUIValue");
            }
        }

        private bool _showError;
        public bool ShowError
        {
            get { return _showError; }
            set
            {
                _showError = value;
                OnPropertyChanged("ShowError");
            }
        }

        private string _displayName;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        private DGPUMode _dgpuStatus;
        /// <summary>
        /// DGPUMode has no member with value 0, so before the first assignment this holds a value
        /// outside the named modes.
        /// </summary>
        public DGPUMode DGPStatus
        {
            get { return _dgpuStatus; }
            set
            {
                _dgpuStatus = value;
                OnPropertyChanged("DGPStatus");
            }
        }

        private int _dgpu_tip;
        public int DGPUTip
        {
            get { return _dgpu_tip; }
            set
            {
                _dgpu_tip = value;
                OnPropertyChanged("DGPUTip");
            }
        }

        private ITSText _ist_text;
        public ITSText ItsText
        {
            get { return _ist_text; }
            set {
                _ist_text = value;
                OnPropertyChanged("ItsText");
            }
        }
    }
}
