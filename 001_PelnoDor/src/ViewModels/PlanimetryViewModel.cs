/*
 * Supports a floor plan panel for a host view model. It loads the host's PlanImageStr into a
 * frozen BitmapImage and publishes its width and height, and it lets the user choose another
 * image. It also adds placeholder measure points to an ROA or CEM host, and passes a chosen PNG
 * path on through a "PrintPanelShot" message to the code that renders the snapshot. All of this
 * goes through ViewModel, which only the one-argument constructor sets, so it must be assigned
 * before BuildImagePanel or any command runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Commands;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;

namespace PelnoDor.ViewModels
{
    public class PlanimetryViewModel : ViewModelBase
    {
        private DialogCoordinator _dialCoord;
        private ZoomAndPan.ZoomAndPanControl Panel { get; set; }
        /// <summary>
        /// Replaced on each BuildImagePanel call; until then it is an empty, uninitialised image.
        /// </summary>
        private BitmapImage _planImage = new BitmapImage();
        private double _imageWidth;
        private double _imageHeight;
        /// <summary>
        /// Host whose PlanImageStr, FinalPlanImageStr and plan flags are read and written;
        /// AddMeasurePoint also casts it to ROAViewModel or CEMViewModel.
        /// </summary>
        private ViewModelBase _viewModel;
        public PlanimetryViewModel(ViewModelBase vm)
        {
            _dialCoord = new DialogCoordinator();
            ViewModel = vm;
            LoadImage = new DelegateCommand( LoadImageCommandAction, CanLoadImage );
            AddMeasurePoint = new DelegateCommand( AddMeasurePointCommandAction, CanAddMeasurePoint );
            PrintPanelShot = new DelegateCommand( PrintPanelShotCommandAction, CanPrintPanelShot );
        }
        public PlanimetryViewModel()
        {
            _dialCoord = new DialogCoordinator();
            LoadImage = new DelegateCommand( LoadImageCommandAction, CanLoadImage );
            AddMeasurePoint = new DelegateCommand( AddMeasurePointCommandAction, CanAddMeasurePoint );
            PrintPanelShot = new DelegateCommand( PrintPanelShotCommandAction, CanPrintPanelShot );
        }

        #region Methods

        /// <summary>
        /// Needs ViewModel.PlanImageStr to be an absolute URI, such as a full file path or a pack
        /// URI. On any failure it points the host at the bundled logo and rebuilds from that.
        /// </summary>
        public void BuildImagePanel()
        {
            try
            {
                PlanImage = new BitmapImage();
                PlanImage.BeginInit();
                // OnLoad reads the whole image at EndInit, so the file is not kept open after
                // loading.
                PlanImage.CacheOption = BitmapCacheOption.OnLoad;
                PlanImage.UriSource = new Uri(ViewModel.PlanImageStr);
                PlanImage.EndInit();
                // Freezing makes the bitmap read-only, so it can be shared with other threads.
                PlanImage.Freeze();

                // Width and Height are in device-independent units, so they depend on the image's
                // DPI as well as its pixel size.
                ImageWidth = PlanImage.Width;                
                ImageHeight = PlanImage.Height;            
            }
            catch (Exception)
            {
                // The host keeps this logo path as its PlanImageStr in place of the one that
                // failed.
                ViewModel.PlanImageStr = "pack://application:,,,/logo.png";
                BuildImagePanel();
            }
        }

        #endregion

        #region Properties

        public DialogCoordinator DialCoord { get => _dialCoord; set => _dialCoord = value; }

        public ViewModelBase ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
                OnPropertyChanged("ViewModel");
            }
        }

        /// <summary>
        /// Its setter raises no change notification.
        /// </summary>
        public BitmapImage PlanImage { get => _planImage; set => _planImage = value; }

        public double ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            set
            {
                _imageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }

        public double ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            set
            {
                _imageHeight = value;
                OnPropertyChanged("ImageHeight");
            }
        }

        #endregion

        #region Commands

        public DelegateCommand LoadImage { get; set; }
        public DelegateCommand AddMeasurePoint { get; set; }
        public DelegateCommand PrintPanelShot { get; set; }
        public DelegateCommand ViewFinalPlanImage { get; set; }

        #endregion

        #region Methods
        private bool CanLoadImage()
        {
            return true;
        }
        private void LoadImageCommandAction()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            openFileDialog1.Filter = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png";

            openFileDialog1.ShowDialog();

            string filename = openFileDialog1.FileName;

            // A cancelled dialog leaves FileName empty, which is treated as no choice.
            if (openFileDialog1.FileName != "")
            {
                ViewModel.PlanImageStr = filename;
                BuildImagePanel();

                // Needed because BuildImagePanel only notifies for ImageWidth and ImageHeight.
                OnPropertyChanged("PlanImage");
            }
        }
        private bool CanAddMeasurePoint()
        {
            return true;
        }
        /// <summary>
        /// Adds one placeholder point at plan position (10, 10) with every text field set to
        /// "n.d.". ROA points also carry Temperature and CEM points carry PowerMaxMean, while a
        /// host of any other type gets nothing.
        /// </summary>
        private void AddMeasurePointCommandAction()
        {
            if (ViewModel is ROAViewModel)
            {
                ((ROAViewModel)ViewModel).List.Add(new Models.MeasurePointROA()
                {
                    XPinPlanPosition = 10,
                    YPinPlanPosition = 10,
                    Place = "n.d.",
                    Type = "n.d.",
                    BrandModel = "n.d.",
                    Sn = "n.d.",
                    Matricola = "n.d.",
                    Year = "n.d.",
                    High = "n.d.",
                    Distance = "n.d.",
                    Note = "n.d.",
                    CurrentMax = "n.d.",
                    Role = "n.d.",
                    Temperature = "n.d.",
                    Tension = "n.d.",
                    WorkingFrequence = "n.d.",
                });
            }
            else if (ViewModel is CEMViewModel)
            {
                ((CEMViewModel)ViewModel).List.Add(new Models.MeasurePointCEM()
                {
                    XPinPlanPosition = 10,
                    YPinPlanPosition = 10,
                    Place = "n.d.",
                    Type = "n.d.",
                    BrandModel = "n.d.",
                    Sn = "n.d.",
                    Matricola = "n.d.",
                    PowerMaxMean = "n.d.",
                    Year = "n.d.",
                    High = "n.d.",
                    Distance = "n.d.",
                    Note = "n.d.",
                    CurrentMax = "n.d.",
                    Role = "n.d.",
                    Tension = "n.d.",
                    WorkingFrequence = "n.d.",
                });
            }
        }
        private bool CanPrintPanelShot()
        {
            return true;
        }
        /// <summary>
        /// Only records the target path and sets the host's IsPlanImageActive and IsPlanImageReady
        /// flags. Writing the image is left to the recipient of the "PrintPanelShot" message, which
        /// gets the file name as content; an empty name from a cancelled dialog does nothing.
        /// </summary>
        private void PrintPanelShotCommandAction()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            saveFileDialog1.Filter = "Image files (*.png) | *.png";

            saveFileDialog1.ShowDialog();

            string filename = saveFileDialog1.FileName;

            if (filename != "")
            {
                ViewModel.FinalPlanImageStr = filename;
                ViewModel.IsPlanImageActive = true;
                ViewModel.IsPlanImageReady = true;
                NotificationMessage msg = new NotificationMessage(filename, "PrintPanelShot");
                Messenger.Default.Send(msg);
            }
        }
        #endregion
    }
}
