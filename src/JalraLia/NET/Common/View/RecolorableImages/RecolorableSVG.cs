using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.RecolorableImages
{
    /// <summary>
    /// Shows a Drawing, sized by Stretch like an Image but never above the drawing's own size (an
    /// icon in a row bounded only in width stays an icon). With IsColorShift and a
    /// ColorShiftBrush the drawing is painted in that brush: the drawing's shape masks a fill of
    /// the brush. Content is kept for callers that tag the element with it; it is never shown.
    /// </summary>
    public class RecolorableSVG : ContentControl
    {
        public static readonly DependencyProperty DrawingProperty =
            DependencyProperty.Register(nameof(Drawing), typeof(Drawing), typeof(RecolorableSVG), new PropertyMetadata(null, OnImageChanged));

        public static readonly DependencyProperty IsColorShiftProperty =
            DependencyProperty.Register(nameof(IsColorShift), typeof(bool), typeof(RecolorableSVG), new PropertyMetadata(false, OnImageChanged));

        public static readonly DependencyProperty ColorShiftBrushProperty =
            DependencyProperty.Register(nameof(ColorShiftBrush), typeof(Brush), typeof(RecolorableSVG), new PropertyMetadata(null, OnImageChanged));

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(RecolorableSVG), new PropertyMetadata(Stretch.Uniform, OnStretchChanged));

        private readonly Image _image = new Image();

        static RecolorableSVG()
        {
            // No theme style and so no template: the image below is the only visual child, which
            // Control's measure and arrange size.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RecolorableSVG), new FrameworkPropertyMetadata(typeof(RecolorableSVG)));
        }

        public RecolorableSVG()
        {
            _image.Stretch = Stretch;
            _image.StretchDirection = StretchDirection.DownOnly;
            AddVisualChild(_image);
        }

        public Drawing Drawing
        {
            get { return (Drawing)GetValue(DrawingProperty); }
            set { SetValue(DrawingProperty, value); }
        }

        public bool IsColorShift
        {
            get { return (bool)GetValue(IsColorShiftProperty); }
            set { SetValue(IsColorShiftProperty, value); }
        }

        public Brush ColorShiftBrush
        {
            get { return (Brush)GetValue(ColorShiftBrushProperty); }
            set { SetValue(ColorShiftBrushProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _image;

        private static void OnStretchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RecolorableSVG)d)._image.Stretch = (Stretch)e.NewValue;
        }

        private static void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RecolorableSVG)d).UpdateImage();
        }

        private void UpdateImage()
        {
            Drawing drawing = Drawing;
            if (drawing != null && IsColorShift && ColorShiftBrush != null && !drawing.Bounds.IsEmpty)
            {
                // The mask's drawing is stretched over the group's bounds, which are its own.
                DrawingGroup recolored = new DrawingGroup { OpacityMask = new DrawingBrush(drawing) };
                recolored.Children.Add(new GeometryDrawing(ColorShiftBrush, null, new RectangleGeometry(drawing.Bounds)));
                drawing = recolored;
            }
            _image.Source = drawing != null ? new DrawingImage(drawing) : null;
        }
    }
}
