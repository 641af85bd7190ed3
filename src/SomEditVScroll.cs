using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// A thin scroll bar drawn by hand. Its value runs from 0 to the total size less the viewable
    /// size, in whatever unit the owner uses (tile indices, pixels). Dragging the thumb, clicking
    /// the track or a Step call moves it, and every change is handed to the scrollable: to
    /// vScrollChanged, or to hScrollChanged once setHorizontal(true) was called. Values set by
    /// the mouse are rounded to the granularity; StepUp/StepDown without an argument move by the
    /// scroll amount, which is the granularity until setScrollAmount is called.
    /// </summary>
    public class SomEditVScroll : UserControl
    {
        private SomeditVScrollable scrollable;
        private int total;
        private int viewable;
        private int value;
        private int scrollAmount;
        private int granularity = 1;
        private bool horizontal;

        /// <summary>
        /// Distance from the thumb's start to the mouse while the thumb is dragged, else -1.
        /// </summary>
        private int dragOffset = -1;

        public SomEditVScroll()
        {
            this.DoubleBuffered = true;
        }

        public void setScrollable(SomeditVScrollable s)
        {
            this.scrollable = s;
        }

        public void setTotalHeight(int h)
        {
            this.total = h;
            this.value = Math.Min(this.value, this.getMaximum());
            this.Invalidate();
        }

        /// <summary>
        /// The size of the visible part; a horizontal bar receives a width here.
        /// </summary>
        public void setViewableHeight(int h)
        {
            this.viewable = h;
            this.value = Math.Min(this.value, this.getMaximum());
            this.Invalidate();
        }

        public void setScrollAmount(int amount)
        {
            this.scrollAmount = amount;
        }

        /// <summary>
        /// Calls back the scrollable even when the value stays, so that the owner draws its view.
        /// </summary>
        public void setValue(int v)
        {
            this.value = -1;
            this.changeValue(v);
        }

        public void setGranularity(int g)
        {
            this.granularity = g;
        }

        public void setHorizontal(bool horizontal)
        {
            this.horizontal = horizontal;
            this.Invalidate();
        }

        public void StepUp()
        {
            this.StepUp(this.scrollAmount > 0 ? this.scrollAmount : this.granularity);
        }

        public void StepDown()
        {
            this.StepDown(this.scrollAmount > 0 ? this.scrollAmount : this.granularity);
        }

        public void StepUp(int steps)
        {
            this.changeValue(this.value - steps);
        }

        public void StepDown(int steps)
        {
            this.changeValue(this.value + steps);
        }

        private int getMaximum()
        {
            return Math.Max(0, this.total - this.viewable);
        }

        private void changeValue(int v)
        {
            v = Math.Max(0, Math.Min(v, this.getMaximum()));
            if (v == this.value)
            {
                return;
            }
            this.value = v;
            this.Invalidate();
            if (this.scrollable != null)
            {
                if (this.horizontal)
                {
                    this.scrollable.hScrollChanged(this, v);
                }
                else
                {
                    this.scrollable.vScrollChanged(this, v);
                }
            }
        }

        private int trackLength()
        {
            return this.horizontal ? this.ClientSize.Width : this.ClientSize.Height;
        }

        private int thumbLength()
        {
            int len = this.trackLength();
            if (this.total <= this.viewable || this.total <= 0)
            {
                return len;
            }
            return Math.Max(8, (int)((long)len * this.viewable / this.total));
        }

        private int thumbStart()
        {
            int max = this.getMaximum();
            if (max == 0)
            {
                return 0;
            }
            return (int)((long)(this.trackLength() - this.thumbLength()) * this.value / max);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(Color.Gainsboro);
            int start = this.thumbStart();
            int len = this.thumbLength();
            Rectangle thumb = this.horizontal
                ? new Rectangle(start, 0, len, this.ClientSize.Height)
                : new Rectangle(0, start, this.ClientSize.Width, len);
            e.Graphics.FillRectangle(Brushes.DimGray, thumb);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int pos = this.horizontal ? e.X : e.Y;
            int start = this.thumbStart();
            if (pos >= start && pos < start + this.thumbLength())
            {
                this.dragOffset = pos - start;
            }
            else if (pos < start)
            {
                this.StepUp(this.viewable);
            }
            else
            {
                this.StepDown(this.viewable);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int room = this.trackLength() - this.thumbLength();
            if (this.dragOffset < 0 || room <= 0)
            {
                return;
            }
            int pos = (this.horizontal ? e.X : e.Y) - this.dragOffset;
            int v = (int)((long)pos * this.getMaximum() / room);
            if (this.granularity > 1)
            {
                v = (v + this.granularity / 2) / this.granularity * this.granularity;
            }
            this.changeValue(v);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.dragOffset = -1;
        }
    }
}
