// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the Pocket PC's soft keyboard, which no
// desktop has. The program only switches it on and off; here that switch is only remembered.
namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
