// Stand-in for the Arc shape of Blend's Microsoft.Expression.Drawing, which is not served: the
// ring segment between two angles (0° at the top, clockwise), as RoundProgress draws its gauge.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public enum UnitType
    {
        Pixel,
        Percent
    }

    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register("ArcThicknessUnit", typeof(UnitType), typeof(Arc),
            new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        /// <summary>
        /// The arc takes the room its layout slot gives it.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double radius = Math.Min(RenderSize.Width, RenderSize.Height) / 2;
                double thickness = ArcThicknessUnit == UnitType.Percent ? ArcThickness * radius : ArcThickness;
                double inner = Math.Max(0, radius - thickness);
                double sweep = EndAngle - StartAngle;
                if (radius <= 0 || sweep == 0)
                {
                    return Geometry.Empty;
                }
                Point center = new Point(RenderSize.Width / 2, RenderSize.Height / 2);
                if (Math.Abs(sweep) >= 360)
                {
                    return new CombinedGeometry(GeometryCombineMode.Exclude, new EllipseGeometry(center, radius, radius), new EllipseGeometry(center, inner, inner));
                }
                bool isLarge = Math.Abs(sweep) > 180;
                SweepDirection outward = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection backward = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(PointAt(center, radius, StartAngle), true, true);
                    context.ArcTo(PointAt(center, radius, EndAngle), new Size(radius, radius), 0, isLarge, outward, true, false);
                    context.LineTo(PointAt(center, inner, EndAngle), true, false);
                    context.ArcTo(PointAt(center, inner, StartAngle), new Size(inner, inner), 0, isLarge, backward, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // This stub builds a plain pen from only Stroke and StrokeThickness, so
            // StrokeDashArray, line caps and joins are ignored, unlike the usual WPF Shape
            // rendering, which applies them.
            Pen pen = Stroke == null ? null : new Pen(Stroke, StrokeThickness);
            drawingContext.DrawGeometry(Fill, pen, DefiningGeometry);
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
        }
    }
}
