/*
 * Draws how much of a DVD an image of a given size fills, as a ring slice plus a text of the free
 * gigabytes. Setting ImageSize or DVDType runs a static callback that updates this control's
 * gigabyte field and then CalcPercentage, whose Percentage setter calls RenderProgress. Each
 * render builds the path geometry anew, centred on the path's current actual size.
 */
namespace MultiGameISOCreator.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for SizePreviewer.xaml
    /// </summary>
    public partial class SizePreviewer : UserControl
    {
        /// <summary>
        /// Image size in decimal gigabytes (bytes divided by 1,000,000,000), rounded to two places;
        /// used only for the free-space text.
        /// </summary>
        private double imageSizeinGB;

        public static readonly DependencyProperty ImageSizeProperty =
            DependencyProperty.Register("ImageSize", typeof(double),
            typeof(SizePreviewer), new UIPropertyMetadata(0.0, new PropertyChangedCallback(ImageSizeChangedCallback)));

        /// <summary>
        /// Disc capacities in bytes; CalcPercentage casts the selected member to long and divides
        /// the image size by it.
        /// </summary>
        public enum DVDTypes:long
        {
            DVD5 = 4706074624,
            DVD9 = 8547991552

        }

        /// <summary>
        /// Defaults to DVD5; the change callback does not run for a default value, so the
        /// constructor sets sizeDVDinGB to match.
        /// </summary>
        public static readonly DependencyProperty DVDTypeProperty =
            DependencyProperty.Register("DVDType", typeof(DVDTypes),
            typeof(SizePreviewer),
            new UIPropertyMetadata(DVDTypes.DVD5, new PropertyChangedCallback(DVDTypeChangedCallback)));


        /// <summary>
        /// Used only for the label: 4.7 for DVD5 and 8.5 for any other type, while the fill angle
        /// uses the byte values of DVDTypes.
        /// </summary>
        private double sizeDVDinGB;

        public SizePreviewer()
        {
            InitializeComponent();
            sizeDVDinGB = 4.7;
        }

        private void RenderProgress()
        {
            double size = this.sizeDVDinGB - this.imageSizeinGB;
            size = size > 0 ? size : 0;
            this.lblProgressText.Text = String.Format("{0:F2} of {1:F2} GB free", size, this.sizeDVDinGB);

            PathGeometry pathGeometry = new PathGeometry();
            this.fPath.Data = pathGeometry;

            double progressAngle = this.CalcAngle(this.Percentage);

            // At 0 percent nothing is drawn; this also covers images under one percent of the
            // disc, since CalcPercentage truncates.
            if (progressAngle == 0)
            {
                pathGeometry.Figures.Clear();
                return;
            }

            double midX = this.fPath.ActualWidth / 2;
            double midY = this.fPath.ActualHeight / 2;
            double outerCircleRadiusX = 22;
            double outerCircleRadiusY = 22;
            double innerCircleRadius = 6.5;
            Point mid = new Point(midX, midY);

            PathFigure innerCirclePathFigure = new PathFigure();
            innerCirclePathFigure.StartPoint = new Point(midX, midY - outerCircleRadiusX);

            pathGeometry.Figures.Add(innerCirclePathFigure);

            // Below a full turn the slice is one closed figure: a clockwise outer arc from the top
            // to the progress angle, a line inward at that angle, and a counterclockwise inner arc
            // back to angle 0.
            if (progressAngle < 360)
            {
                this.fPath.Fill = new SolidColorBrush(Color.FromArgb(70, 7, 161, 18));
                this.fPath.Stroke = new SolidColorBrush(Color.FromArgb(10, 7, 161, 18));

                innerCirclePathFigure.IsClosed = true;

                ArcSegment outerArcSegment = new ArcSegment();
                outerArcSegment.SweepDirection = SweepDirection.Clockwise;

                LineSegment toInnerCircleLineSegment = new LineSegment();

                ArcSegment innerArcSegment = new ArcSegment();
                innerArcSegment.SweepDirection = SweepDirection.Counterclockwise;

                innerCirclePathFigure.Segments.Add(outerArcSegment);
                innerCirclePathFigure.Segments.Add(toInnerCircleLineSegment);
                innerCirclePathFigure.Segments.Add(innerArcSegment);

                outerArcSegment.Size = new Size(outerCircleRadiusX, outerCircleRadiusY);
                outerArcSegment.Point = GetPointOnCircle(
                    progressAngle, outerCircleRadiusX,
                    outerCircleRadiusY, mid);
                toInnerCircleLineSegment.Point = GetPointOnCircle(
                    progressAngle, innerCircleRadius,
                    innerCircleRadius, mid);
                innerArcSegment.Size = new Size(innerCircleRadius, innerCircleRadius);
                innerArcSegment.Point = GetPointOnCircle(0,
                    innerCircleRadius, innerCircleRadius, mid);

                // Two endpoints and a radius fit both a short and a long arc, so IsLargeArc picks
                // the long one from 180 degrees; 50 percent gives 180 degrees and both arcs span
                // half the circle.
                if (progressAngle >= 180)
                {
                    outerArcSegment.IsLargeArc = true;
                    innerArcSegment.IsLargeArc = true;
                }
                else
                {
                    outerArcSegment.IsLargeArc = false;
                    innerArcSegment.IsLargeArc = false;
                }
            }
            else
            {
                // At 360 degrees or more, images above 100 percent included, an arc would start
                // and end at one point, so two whole circles are added; under the default even-odd
                // fill the inner one stays empty, and the red brush marks a full disc.
                EllipseGeometry outerCircle = new EllipseGeometry(mid, outerCircleRadiusX, outerCircleRadiusY);
                pathGeometry.AddGeometry(outerCircle);
                EllipseGeometry innerCircle = new EllipseGeometry(mid, innerCircleRadius, innerCircleRadius);
                pathGeometry.AddGeometry(innerCircle);

                this.fPath.Fill = new SolidColorBrush(Color.FromArgb(70, 255, 34, 0));
                this.fPath.Stroke = new SolidColorBrush(Color.FromArgb(10, 255, 34, 0));
            }
        }

        /// <summary>
        /// Angle in degrees, clockwise from the top; the cosine term is negated because screen y
        /// grows downward. Example: 90 degrees with radius 22 gives (midPoint.X + 22, midPoint.Y).
        /// </summary>
        private Point GetPointOnCircle(double angle,
            double radiusX, double radiusY, Point midPoint)
        {
            return new Point(
                midPoint.X + Math.Sin(angle * Math.PI / 180) * radiusX,
                midPoint.Y + (-Math.Cos(angle * Math.PI / 180)) * radiusY);
        }

        private double CalcAngle(double percentage)
        {
            return 3.6 * percentage;
        }

        private void CalcPercentage()
        {
            // Both operands are bytes and the int cast truncates: 2,353,037,312 bytes on DVD5 is
            // half the disc and gives 50. Results above 100 are kept.
            this.Percentage = (int)(ImageSize / (long)DVDType * 100);
        }

        private int _percentage;

        private int Percentage
        {
            get { return _percentage; }
            set
            {
                _percentage = value;
                OnPercentageChanged();
            }
        }

        private void OnPercentageChanged()
        {
            this.RenderProgress();
        }


        public double ImageSize
        {
            get { return (double)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        public DVDTypes DVDType
        {
            get { return (DVDTypes)GetValue(DVDTypeProperty); }
            set { SetValue(DVDTypeProperty, value); }
        }

        private static void DVDTypeChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SizePreviewer control = (SizePreviewer)d;
            DVDTypes val = (DVDTypes)e.NewValue;
            if (val == DVDTypes.DVD5)
                control.sizeDVDinGB = 4.7;
            else
                control.sizeDVDinGB = 8.5;

            control.CalcPercentage();
        }

        private static void ImageSizeChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SizePreviewer control = (SizePreviewer)d;
            // Bytes to decimal gigabytes, rounded to two places, before the percentage and drawing
            // are recomputed.
            control.imageSizeinGB = (double)e.NewValue / 1000000000;
            control.imageSizeinGB = Math.Round(control.imageSizeinGB, 2);
            control.CalcPercentage();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// The ring's centre comes from fPath's actual size, so it is redrawn whenever the control
        /// is resized.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RenderProgress();
        }
    }
}
