// Stand-in for the outside Owf.Controls.OwfProgressControl, which no registry serves: a small
// working replacement with only the members that client_patcher uses. It draws NoOfCircles
// circles in a ring that turn while the animation runs.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Owf.Controls
{
    public class OwfProgressControl : Control
    {
        private readonly Timer timer;
        private int step;

        public OwfProgressControl(IContainer container)
        {
            container.Add(this);
            // The designer sets a transparent BackColor; Mono refuses it without this style.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            timer = new Timer(container);
            timer.Tick += (sender, e) => { step++; Invalidate(); };
        }

        /// <summary>Milliseconds between two steps of the ring.</summary>
        public int AnimationSpeed { get { return timer.Interval; } set { timer.Interval = value; } }

        public Color CirclesColor { get; set; } = Color.Black;

        /// <summary>Alpha of the circles, 0 to 255.</summary>
        public int CirclesTransparency { get; set; } = 255;

        public float CircleThickness { get; set; } = 1F;

        public int NoOfCircles { get; set; } = 8;

        /// <summary>Starts the animation when it is stopped, stops it when it runs.</summary>
        public void toggleAnimation()
        {
            timer.Enabled = !timer.Enabled;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float ring = Math.Min(Width, Height) / 2F - CircleThickness * 4;
            if (ring <= 0)
                return;
            float radius = Math.Min(ring / 3, CircleThickness * 3);
            PointF centre = new PointF(Width / 2F, Height / 2F);
            for (int i = 0; i < NoOfCircles; i++)
            {
                // Circles fade along the ring, so that its turning shows.
                int alpha = CirclesTransparency * (i + 1) / NoOfCircles;
                double angle = 2 * Math.PI * (i + step) / NoOfCircles;
                float x = centre.X + (float)(ring * Math.Cos(angle)) - radius;
                float y = centre.Y + (float)(ring * Math.Sin(angle)) - radius;
                using (Pen pen = new Pen(Color.FromArgb(alpha, CirclesColor), CircleThickness))
                {
                    e.Graphics.DrawEllipse(pen, x, y, 2 * radius, 2 * radius);
                }
            }
        }
    }
}
