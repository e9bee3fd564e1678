// Stand-in for the InTheHand registration library, a licence check that is not to be had here.
// Check refuses every key, and the registration dialog never reports a registration: the program
// stays unregistered.
using System.Drawing;
using System.Windows.Forms;

namespace InTheHand
{
    public static class Registration
    {
        public static bool Check(byte[] data, string key)
        {
            return false;
        }
    }
}

namespace InTheHand.Windows.Forms
{
    /// <summary>
    /// A small dialog in which a key can be typed, with OK and Cancel.
    /// </summary>
    public class RegistrationForm : Form
    {
        private TextBox keyTextBox = new TextBox();
        private byte[] data;

        public RegistrationForm(byte[] data)
        {
            this.data = data;
            Text = "Registration";
            ClientSize = new Size(220, 80);
            Label label = new Label();
            label.Text = "Registration key:";
            label.Bounds = new Rectangle(8, 8, 200, 16);
            keyTextBox.Bounds = new Rectangle(8, 26, 204, 20);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Bounds = new Rectangle(56, 52, 75, 22);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Bounds = new Rectangle(137, 52, 75, 22);
            Controls.AddRange(new Control[] { label, keyTextBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Key
        {
            get { return keyTextBox.Text; }
        }

        public bool IsRegistered
        {
            get { return Registration.Check(data, Key); }
        }
    }
}
