/*
 * Plan window that lets the user drag measure-point pins across the plan panel. On request over
 * the default Messenger, it also saves a PNG snapshot of that panel. A drag runs through three
 * mouse handlers: the press captures the mouse and stores _grabOffset, each move sets the point's
 * pin coordinates clamped to the panel, and the release frees the capture. The pin's own capture
 * state is what tells the move handler that a drag is under way.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using PelnoDor.Models;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    public partial class PlanimetryView : Window
    {
        // Distanza fra il punto afferrato e la posizione del segnaposto, durante il trascinamento.
        private Vector _grabOffset;

        public PlanimetryView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "PrintPanelShot" (PlanimetryViewModel): il Sender è il percorso del PNG da scrivere.
        private void OnNotification(NotificationMessage message)
        {
            // The type check guards the cast below; a Sender that is not a string is ignored
            // silently.
            if (message.Notification == "PrintPanelShot" && IsVisible && message.Sender is string)
            {
                SavePanelShot((string)message.Sender);
            }
        }

        // Disegna la planimetria con i segnaposto, senza zoom né spostamento, nel file PNG indicato.
        private void SavePanelShot(string fileName)
        {
            try
            {
                // Forces a layout pass so ActualWidth and ActualHeight are current before they
                // size the image.
                PlanPanel.UpdateLayout();
                var size = new Size(PlanPanel.ActualWidth, PlanPanel.ActualHeight);
                var visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    // The viewbox is in absolute units and equals the panel size, so the brush
                    // maps the panel one-to-one onto the rectangle drawn below.
                    var brush = new VisualBrush(PlanPanel) { ViewboxUnits = BrushMappingMode.Absolute, Viewbox = new Rect(size) };
                    context.DrawRectangle(brush, null, new Rect(size));
                }

                // Each side is rounded up with a minimum of 1 pixel. At 96 DPI one
                // device-independent unit is one pixel, so an 800.4 x 600 panel gives an 801 x 600
                // bitmap.
                var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height)), 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (FileStream stream = File.Create(fileName))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from rendering to writing the file, is shown through the view
                // model's dialog coordinator. With no PlanimetryViewModel as DataContext, the
                // failure is dropped.
                var vm = DataContext as PlanimetryViewModel;
                if (vm != null)
                {
                    vm.DialCoord.ShowMessageAsync(vm, "Errore", "Impossibile salvare l'immagine della planimetria: " + ex.Message);
                }
            }
        }

        private void Pin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var pin = (FrameworkElement)sender;
            var point = pin.DataContext as MeasurePointBase;
            // A drag starts only on a left press, on a pin bound to a MeasurePointBase, when the
            // capture succeeds; otherwise the event is left to other handlers.
            if (e.ChangedButton != MouseButton.Left || point == null || !pin.CaptureMouse())
            {
                return;
            }

            // The offset keeps the pin from jumping under the cursor. Pressing at (105, 52) on a
            // pin stored at (100, 50) stores (5, 2).
            _grabOffset = e.GetPosition(PlanPanel) - new Point(point.XPinPlanPosition, point.YPinPlanPosition);
            e.Handled = true;
        }

        private void Pin_MouseMove(object sender, MouseEventArgs e)
        {
            var pin = (FrameworkElement)sender;
            var point = pin.DataContext as MeasurePointBase;
            // Without the capture taken in Pin_MouseDown, this is a plain hover and does nothing.
            if (!pin.IsMouseCaptured || point == null)
            {
                return;
            }

            Point position = e.GetPosition(PlanPanel) - _grabOffset;
            // Clamped to [0, ActualWidth] and [0, ActualHeight]. On a 500 x 400 panel with offset
            // (5, 2), a cursor at (-30, 700) gives (-35, 698), so the pin lands at (0, 400).
            point.XPinPlanPosition = Math.Max(0, Math.Min(PlanPanel.ActualWidth, position.X));
            point.YPinPlanPosition = Math.Max(0, Math.Min(PlanPanel.ActualHeight, position.Y));
            e.Handled = true;
        }

        private void Pin_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var pin = (FrameworkElement)sender;
            // Only a pin that holds the capture releases it and marks the event handled, so a
            // release after a refused press passes on.
            if (pin.IsMouseCaptured)
            {
                pin.ReleaseMouseCapture();
                e.Handled = true;
            }
        }
    }
}
