namespace SyriFen.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using SyriFen.Controls.Library;

    /// <summary>
    /// Owner-drawn horizontal volume slider: a groove and a thumb that the mouse drags or clicks
    /// to a place, and the arrow, Page and Home/End keys move. ValueChanged is raised on every
    /// change of Value, whether by the user or by code.
    /// </summary>
    public class VolumeControl : Control
    {
        public delegate void ValueChangedHandler(object sender, ValueChangedArgs args);

        public event ValueChangedHandler ValueChanged;

        private const int ThumbWidth = 8;
        private const int GrooveHeight = 4;

        private int minimum = 0;
        private int maximum = 100;
        private int value = 0;
        private bool dragging = false;

        public VolumeControl()
        {
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.Selectable, true);
            BackColor = Color.Transparent;
            Size = new Size(100, 20);
        }

        public int Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                if (maximum < minimum)
                    maximum = minimum;
                Value = this.value;
                Invalidate();
            }
        }

        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                if (minimum > maximum)
                    minimum = maximum;
                Value = this.value;
                Invalidate();
            }
        }

        public int Value
        {
            get { return value; }
            set
            {
                int newValue = Math.Max(minimum, Math.Min(maximum, value));
                if (newValue == this.value)
                    return;
                this.value = newValue;
                Invalidate();
                OnValueChanged(new ValueChangedArgs());
            }
        }

        protected virtual void OnValueChanged(ValueChangedArgs args)
        {
            if (ValueChanged != null)
                ValueChanged(this, args);
        }

        private int TrackWidth
        {
            get { return Math.Max(1, ClientSize.Width - ThumbWidth); }
        }

        private int ThumbLeft
        {
            get
            {
                if (maximum == minimum)
                    return 0;
                return (int)((long)(value - minimum) * TrackWidth / (maximum - minimum));
            }
        }

        private void SetValueFromX(int x)
        {
            int position = Math.Max(0, Math.Min(TrackWidth, x - ThumbWidth / 2));
            Value = minimum + (int)Math.Round((double)position * (maximum - minimum) / TrackWidth);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics graphics = pe.Graphics;

            int grooveTop = (ClientSize.Height - GrooveHeight) / 2;
            Rectangle groove = new Rectangle(ThumbWidth / 2, grooveTop, TrackWidth, GrooveHeight);
            ControlPaint.DrawBorder3D(graphics, groove, Border3DStyle.SunkenOuter);

            Rectangle thumb = new Rectangle(ThumbLeft, 2, ThumbWidth, Math.Max(4, ClientSize.Height - 4));
            if (Enabled)
                graphics.FillRectangle(AppColors.Surface.Text.SolidBrush, thumb);
            else
                graphics.FillRectangle(SystemBrushes.ControlDark, thumb);

            if (Focused)
                ControlPaint.DrawFocusRectangle(graphics, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button != MouseButtons.Left)
                return;
            Focus();
            dragging = true;
            SetValueFromX(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (dragging)
                SetValueFromX(e.X);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            dragging = false;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            int largeChange = Math.Max(1, (maximum - minimum) / 10);
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Down:
                    Value = value - 1;
                    break;
                case Keys.Right:
                case Keys.Up:
                    Value = value + 1;
                    break;
                case Keys.PageDown:
                    Value = value - largeChange;
                    break;
                case Keys.PageUp:
                    Value = value + largeChange;
                    break;
                case Keys.Home:
                    Value = minimum;
                    break;
                case Keys.End:
                    Value = maximum;
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }
    }

    /// <summary>
    /// Argument of VolumeControl.ValueChanged; the new value is read from the control's Value.
    /// </summary>
    public class ValueChangedArgs : EventArgs
    {
    }
}
