/*
 * Holds the four offsets that LaunchingView computes from its scaled size for the icon and title.
 * Each setter raises OnPropertyChanged so bindings pick up the values.
 */
namespace SmartAssist.ViewModels
{
    public class LauchingViewModel : ViewModelBase
    {
        #region Private Member
        /// <summary>
        /// All four start at 0 until the LaunchingView constructor assigns them, e.g.
        /// MoveIconXPoint -300 for a scaled width of 600.
        /// </summary>
        double _moveIconXPoint;
        double _moveIconYPoint;
        double _moveTitleXPoint;
        double _moveTitleYPoint;
        #endregion

        #region Public Member

        public double MoveIconXPoint
        {
            get { return _moveIconXPoint; }
            set
            {
                _moveIconXPoint = value;
                OnPropertyChanged("MoveIconXPoint");
            }
        }

        public double MoveIconYPoint
        {
            get { return _moveIconYPoint; }
            set
            {
                _moveIconYPoint = value;
                OnPropertyChanged("MoveIconYPoint");
            }
        }

        public double MoveTitleXPoint
        {
            get { return _moveTitleXPoint; }
            set
            {
                _moveTitleXPoint = value;
                OnPropertyChanged("MoveTitleXPoint");
            }
        }

        public double MoveTitleYPoint
        {
            get { return _moveTitleYPoint; }
            set
            {
                _moveTitleYPoint = value;
                OnPropertyChanged("MoveTitleYPoint");
            }
        }

        #endregion
    }
}
