using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Agilent.B1500.Test.Bench.ServiceInterface;

namespace Agilent.B1500.Test.Operation
{
    /// <summary>
    /// The properties the data displays draw with.
    /// </summary>
    public class DataDisplayProperties
    {
        /// <summary>
        /// Builds the default properties.
        /// </summary>
        public DataDisplayProperties()
        {
            LineColor = Color.Blue;
            Grid = true;
        }

        /// <summary>
        /// The color of the line through the points.
        /// </summary>
        [Description("The color of the line through the measured points.")]
        public Color LineColor { get; set; }

        /// <summary>
        /// Whether grid lines are drawn.
        /// </summary>
        [Description("Draws grid lines in the plot.")]
        public bool Grid { get; set; }

        /// <summary>
        /// A copy to edit.
        /// </summary>
        public DataDisplayProperties Clone()
        {
            return (DataDisplayProperties)MemberwiseClone();
        }
    }

    /// <summary>
    /// A window showing a test result: a plot of I against V and the points.
    /// </summary>
    public class DataDisplay : Form
    {
        /// <summary>
        /// The points as text.
        /// </summary>
        private readonly ListView points;

        /// <summary>
        /// The result shown, or null.
        /// </summary>
        private ITestResult result;

        /// <summary>
        /// The properties drawn with.
        /// </summary>
        private DataDisplayProperties properties;

        /// <summary>
        /// Builds an empty display.
        /// </summary>
        /// <param name="caption">The window's caption.</param>
        /// <param name="properties">The properties to draw with.</param>
        /// <param name="relocatable">True for a sizable window, false for a fixed tool window.</param>
        public DataDisplay(string caption, DataDisplayProperties properties, bool relocatable)
        {
            Text = caption;
            this.properties = properties;
            FormBorderStyle = relocatable ? FormBorderStyle.Sizable : FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(640, 400);
            ResizeRedraw = true;
            DoubleBuffered = true;

            points = new ListView();
            points.View = View.Details;
            points.Dock = DockStyle.Right;
            points.Width = 220;
            points.Columns.Add("V", 100, HorizontalAlignment.Right);
            points.Columns.Add("I", 100, HorizontalAlignment.Right);
            Controls.Add(points);
        }

        /// <summary>
        /// True while the display waits for a running test's result.
        /// </summary>
        public bool Busy { get; set; }

        /// <summary>
        /// The properties to draw with; setting redraws.
        /// </summary>
        public DataDisplayProperties Properties
        {
            set
            {
                properties = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The result to show; setting shows it.
        /// </summary>
        public ITestResult Result
        {
            set
            {
                result = value;
                points.BeginUpdate();
                points.Items.Clear();
                if (value != null)
                {
                    for (int i = 0; i < value.Voltages.Length; i++)
                    {
                        points.Items.Add(new ListViewItem(new string[] {
                            value.Voltages[i].ToString("G6", CultureInfo.CurrentCulture),
                            value.Currents[i].ToString("G6", CultureInfo.CurrentCulture) }));
                    }
                }
                points.EndUpdate();
                Invalidate();
            }
        }

        /// <summary>
        /// Draws the plot left of the points.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, new Rectangle(0, 0, ClientSize.Width - points.Width, ClientSize.Height), result, properties);
        }

        /// <summary>
        /// Draws a plot of I against V of the result into the area.
        /// </summary>
        /// <param name="g">Where to draw.</param>
        /// <param name="area">The area of the plot with its labels.</param>
        /// <param name="data">The result, or null for none.</param>
        /// <param name="look">The properties to draw with.</param>
        public static void Draw(Graphics g, Rectangle area, ITestResult data, DataDisplayProperties look)
        {
            g.FillRectangle(Brushes.White, area);
            Rectangle plot = new Rectangle(area.X + 70, area.Y + 20, area.Width - 90, area.Height - 50);
            if (plot.Width <= 0 || plot.Height <= 0) return;

            Font font = Control.DefaultFont;
            if (look.Grid)
            {
                for (int i = 1; i < 10; i++)
                {
                    g.DrawLine(Pens.LightGray, plot.Left + plot.Width * i / 10, plot.Top, plot.Left + plot.Width * i / 10, plot.Bottom);
                    g.DrawLine(Pens.LightGray, plot.Left, plot.Top + plot.Height * i / 10, plot.Right, plot.Top + plot.Height * i / 10);
                }
            }
            g.DrawRectangle(Pens.Black, plot);

            int count = (data == null) ? 0 : Math.Min(data.Voltages.Length, data.Currents.Length);
            if (count == 0)
            {
                g.DrawString("No data", font, Brushes.Black, plot.Left + 8, plot.Top + 8);
                return;
            }

            double vMin, vMax, iMin, iMax;
            Range(data.Voltages, count, out vMin, out vMax);
            Range(data.Currents, count, out iMin, out iMax);
            PointF[] line = new PointF[count];
            for (int i = 0; i < count; i++)
            {
                line[i] = new PointF(
                    (float)(plot.Left + (data.Voltages[i] - vMin) / (vMax - vMin) * plot.Width),
                    (float)(plot.Bottom - (data.Currents[i] - iMin) / (iMax - iMin) * plot.Height));
            }
            using (Pen pen = new Pen(look.LineColor, 2))
            {
                if (count > 1)
                    g.DrawLines(pen, line);
                else
                    g.DrawEllipse(pen, line[0].X - 2, line[0].Y - 2, 4, 4);
            }

            g.DrawString(vMin.ToString("G4") + " V", font, Brushes.Black, plot.Left, plot.Bottom + 4);
            g.DrawString(vMax.ToString("G4") + " V", font, Brushes.Black, plot.Right - 60, plot.Bottom + 4);
            g.DrawString(iMax.ToString("G3") + " A", font, Brushes.Black, area.X + 2, plot.Top);
            g.DrawString(iMin.ToString("G3") + " A", font, Brushes.Black, area.X + 2, plot.Bottom - 14);
        }

        /// <summary>
        /// The smallest and largest of the first count values, widened when they are equal.
        /// </summary>
        private static void Range(double[] values, int count, out double min, out double max)
        {
            min = max = values[0];
            for (int i = 1; i < count; i++)
            {
                min = Math.Min(min, values[i]);
                max = Math.Max(max, values[i]);
            }
            if (max == min)
            {
                double half = (min == 0) ? 1 : Math.Abs(min) / 2;
                min -= half;
                max += half;
            }
        }
    }
}
