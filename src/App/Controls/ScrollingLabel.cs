using System;
using System.Windows.Forms;
using System.Drawing;

namespace App.Controls
{
    // This class provides a horizontal scrolling text control.
    //
    public class ScrollingLabel : System.Windows.Forms.Control
    {
        private Color _backColor = Color.Black;     // Background/backcolor (Black).
        private Color _fontColor = Color.Silver;    // Foreground/forecolor (Silver).

        // Animation.
        protected System.Windows.Forms.Timer scrollTimer;
        /// <summary>
        /// Null marks that the scroll text must be rebuilt from Text on the next tick.
        /// </summary>
        protected string scrollText = null;
        private string _lastchar = "";
        private int _lastcharcount = 1;

        // Constructor.
        //
        public ScrollingLabel()
        {
            // Set the interval to 1/4 second and attach the tick event.
            scrollTimer = new Timer();
            scrollTimer.Interval = 250;
            scrollTimer.Enabled = true;
            scrollTimer.Tick += new EventHandler(this.animateText);

            base.BackColor = Color.Black;
        }// Constructor.


        // Sets/gets the foreground color of the text.
        //
        public Color FontColor
        {
            get { return _fontColor; }
            set
            {
                _fontColor = value;
                Invalidate();
            }

        }// Sets/gets the foreground color of the text.


        // Sets/gets the background color of the animated text.
        //
        public Color BackgroundColor
        {
            get { return _backColor; }
            set
            {
                _backColor = value;
                base.BackColor = value;
                Invalidate();
            }

        }// Sets/gets the background color of the animated text.

        // This method animates the Text value of the ctrl.
        private void animateText(object o, System.EventArgs ea)
        {
            // Create the scroller if it doesn't exist.
            if (scrollText == null)
            {
                // Four trailing spaces separate the end of the text from its start as it wraps
                // around, and the first frame is held for one second.
                scrollText = Text + "    ";
                scrollTimer.Interval = 1000;

                // Repaint.
                Invalidate();
                return;
            }

            // Only the leading character is examined; on an empty Text it is the first of the four
            // spaces.
            string currentchar = scrollText.Substring(0, 1);
            // Count the last char.
            if (currentchar == " ")
            {
                // The count of consecutive spaces is capped so it can reach 4 and trigger a pause,
                // then restarts at 1.
                if (currentchar.Equals(_lastchar) && _lastcharcount <= 4)
                {
                    _lastcharcount += 1;
                }
                else
                {
                    _lastcharcount = 1;
                }
            }

            // Analyze the last char.
            if (currentchar == "-" || _lastcharcount == 4)
            {
                _lastcharcount = 1;
                scrollTimer.Interval = 1000;
            }
            else
            {
                scrollTimer.Interval = 250;
            }
            _lastchar = currentchar;

            // Scroll from right => left.
            scrollText = scrollText.Substring(1, scrollText.Length - 1) + scrollText.Substring(0, 1);

            // Repaint.
            Invalidate();
        }

        // Turns the timer on or off.
        //
        public void SetScrolling(bool enabled)
        {
            scrollTimer.Enabled = enabled;
        }// Turns the timer on or off.

        // Stops the timer with the control.
        //
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                scrollTimer.Dispose();
            }
            base.Dispose(disposing);
        }// Stops the timer with the control.

        // Resets the scrolling text when the value of the ctrl text changes.
        //
        protected override void OnTextChanged(EventArgs e)
        {
            // Clearing the scroll text and calling the animation at once redraws the new text
            // without waiting for a tick.
            scrollText = null;
            object sender = new object();
            animateText(sender, e);
            base.OnTextChanged(e);
        }// Resets the scrolling text when the value of the ctrl text changes.

        // Paint the label.
        //
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Format the text.
            SolidBrush fontBrush = new SolidBrush(FontColor);
            // The size is fixed at 11 points whatever size the Font property holds; only its name
            // and style are used.
            Font f = new Font(this.Font.Name, 11, this.Font.Style);
            pe.Graphics.DrawString(scrollText, f, fontBrush, 0, 0);

            base.OnPaint(pe);

            fontBrush.Dispose();
            f.Dispose();
        }// Paint the label.
    }// This class provides a horizontal scrolling text control.
    //
}
