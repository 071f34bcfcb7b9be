// Stand-in for ZoomAndPan (ZoomAndPan.ZoomAndPanControl): only what PelnoDor uses.
// A content control whose content the user zooms with the mouse wheel (around the pointer)
// and pans by dragging with the left or middle button. The content keeps its own size; a
// ScaleTransform and a TranslateTransform place it, and the control clips what falls outside.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZoomAndPan
{
    public class ZoomAndPanControl : ContentControl
    {
        private const double MinScale = 0.1;
        private const double MaxScale = 10.0;
        private const double WheelStep = 1.1;

        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TranslateTransform _translate = new TranslateTransform();
        private Point _dragOrigin;
        private bool _dragging;

        public ZoomAndPanControl()
        {
            var transform = new TransformGroup();
            transform.Children.Add(_scale);
            transform.Children.Add(_translate);

            // Border (clips, takes mouse input on its transparent background)
            //   Canvas (lets the content keep its own size)
            //     ContentPresenter (scaled, then moved)
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(RenderTransformProperty, transform);

            var canvas = new FrameworkElementFactory(typeof(Canvas));
            canvas.AppendChild(presenter);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(ClipToBoundsProperty, true);
            border.AppendChild(canvas);

            Template = new ControlTemplate(typeof(ZoomAndPanControl)) { VisualTree = border };
            Background = Brushes.Transparent;
            Focusable = false;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled || e.Delta == 0)
            {
                return;
            }

            double oldScale = _scale.ScaleX;
            double newScale = e.Delta > 0 ? oldScale * WheelStep : oldScale / WheelStep;
            newScale = Math.Max(MinScale, Math.Min(MaxScale, newScale));

            // Keep the content point under the pointer where it is.
            Point pointer = e.GetPosition(this);
            double contentX = (pointer.X - _translate.X) / oldScale;
            double contentY = (pointer.Y - _translate.Y) / oldScale;
            _scale.ScaleX = newScale;
            _scale.ScaleY = newScale;
            _translate.X = pointer.X - contentX * newScale;
            _translate.Y = pointer.Y - contentY * newScale;
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled || (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Middle))
            {
                return;
            }

            if (CaptureMouse())
            {
                _dragging = true;
                _dragOrigin = e.GetPosition(this);
                Cursor = Cursors.SizeAll;
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_dragging)
            {
                return;
            }

            Point position = e.GetPosition(this);
            _translate.X += position.X - _dragOrigin.X;
            _translate.Y += position.Y - _dragOrigin.Y;
            _dragOrigin = position;
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (_dragging)
            {
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            _dragging = false;
            ClearValue(CursorProperty);
        }
    }
}
