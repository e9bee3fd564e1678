/*
 * Draws its Text in a font set by name, size and style, left-aligned and vertically centered,
 * followed by one of two images chosen by the pressed state. Mouse-down and mouse-up change that
 * state, and setting Pressed repaints at once, so the image follows the mouse. After its own
 * drawing, OnPaint raises labelPaint so subscribers can paint over the result. Clicks are
 * forwarded through ImageClicked before Control.Click.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace App.Controls
{
    public class ImageLabel : System.Windows.Forms.Control
    {

        /// <summary>
        /// Toggle flips the pressed state on each mouse-down; Momentary sets it on mouse-down and
        /// clears it on mouse-up.
        /// </summary>
        public enum ButtonMode { Momentary = 0, Toggle = 1 };
        private ButtonMode _buttonType = ButtonMode.Momentary;
        private Image _imageButtonUp = null;
        private Image _imageButtonDown = null;
        private Boolean _down = false;
        private event EventHandler _Click;
        public event EventHandler ImageClicked
        {
            add { _Click += value; }
            remove { _Click -= value; }
        }
        private event PaintEventHandler _labelPaint;
        public event PaintEventHandler labelPaint
        {
            add { _labelPaint += value; }
            remove { _labelPaint -= value; }
        }
        private BorderStyle _borderStyle = BorderStyle.None;
        /// <summary>
        /// OnPaint creates a new Font from these three fields on every paint; their setters do not
        /// repaint, so changes appear only at the next paint.
        /// </summary>
        private String _fontName = "Tahoma";
        private int _fontSize = 10;
        private FontStyle _fontStyle = FontStyle.Bold;

        public ImageLabel()
        {
            base.BackColor = Color.LightGray;
            base.ForeColor = Color.Black;
        }

        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; }
        }
        public String FontName
        {
            get { return _fontName; }
            set { _fontName = value; }
        }
        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }
        public Image ImageButtonUp
        {
            get { return _imageButtonUp; }
            set { _imageButtonUp = value; }
        }
        public Image ImageButtonDown
        {
            get { return _imageButtonDown; }
            set { _imageButtonDown = value; }
        }

        public Boolean Pressed
        {
            get { return _down; }
            set
            {
                _down = value;
                // Refresh paints synchronously rather than queueing a paint like Invalidate, so
                // the matching image shows while the button is still held.
                this.Refresh();
            }
        }

        protected override void OnMouseDown(MouseEventArgs me)
        {
            if (_buttonType == ButtonMode.Toggle)
                Pressed = !Pressed;

            if (_buttonType == ButtonMode.Momentary)
                Pressed = true;

        }
        protected override void OnMouseUp(MouseEventArgs me)
        {
            if (_buttonType == ButtonMode.Momentary)
                Pressed = false;
        }
        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Border.
            Graphics g = pe.Graphics;
            Pen p = new Pen(Color.Black);
            SolidBrush fontBrush = new SolidBrush(base.ForeColor);
            Font f = new Font(_fontName, _fontSize, _fontStyle);

            if (this.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
                g.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
            else if (BorderStyle == System.Windows.Forms.BorderStyle.Fixed3D)
                g.DrawRectangle(p, base.ClientRectangle);

            // Value
            SizeF sz = g.MeasureString(Text, f);
            // Text starts 2 pixels in and is centered vertically: with Height 30 and a measured
            // text height of 16, y is (30 - 16) / 2 = 7.
            g.DrawString(Text, f, fontBrush, 2, (this.Height - sz.Height) / 2);

            // Only the down image is checked. When it is set, the image is drawn 2 pixels right of
            // the text at y = 2: a text width of 40.6 rounds to 41, giving x = 43.
            if (_imageButtonDown != null)
            // if there are images
            {
                if (_down)
                { g.DrawImage(_imageButtonDown, Convert.ToInt16(sz.Width) + 2, 2); }
                else
                { g.DrawImage(_imageButtonUp, Convert.ToInt16(sz.Width) + 2, 2); }
            }

            p.Dispose();
            fontBrush.Dispose();
            f.Dispose();

            // Handlers get the same PaintEventArgs, so they draw on top of the text and image.
            if (this._labelPaint != null)
                _labelPaint(this, pe);           

            base.OnPaint(pe);
        }
        protected override void OnClick(EventArgs e)
        {
            if (this._Click != null)
                _Click(this, e);
            base.OnClick(e);
        }
    }
}
