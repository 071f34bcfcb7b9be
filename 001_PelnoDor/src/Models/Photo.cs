/*
 * One photo of a measurement: it stores the image path, starts empty, and announces every change
 * for bindings.
 */
namespace PelnoDor.Models
{
    /*
     * Classe inerente ad una foto della misurazione
     */
    public class Photo : ModelBase
    {
        private string _location = "";

        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }
    }
}
