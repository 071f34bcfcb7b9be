/*
 * Base for measurement points that stores where the point's pin sits on the floor plan image and
 * announces each coordinate change.
 */
namespace PelnoDor.Models
{
    public abstract class MeasurePointBase : ModelBase
    {
        private double _xPinPlanPosition;
        private double _yPinPlanPosition;

        /// <summary>
        /// Posizione del segnaposto del punto sulla planimetria (pixel dell'immagine).
        /// </summary>
        public double XPinPlanPosition
        {
            get { return _xPinPlanPosition; }
            set { _xPinPlanPosition = value; OnPropertyChanged("XPinPlanPosition"); }
        }

        /// <summary>
        /// Vertical counterpart of XPinPlanPosition, in the same image pixel units.
        /// </summary>
        public double YPinPlanPosition
        {
            get { return _yPinPlanPosition; }
            set { _yPinPlanPosition = value; OnPropertyChanged("YPinPlanPosition"); }
        }
    }
}
