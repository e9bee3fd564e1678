using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using App.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TortavoRemote.Tests
{
    /// <summary>
    /// Starts the remote as its Main does, on a UI thread of its own, and drives it from the test
    /// thread: controls and handlers are reached by their names in RemoteForm.
    /// </summary>
    internal sealed class RemoteApp : IDisposable
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        public static readonly string Dir = Path.GetDirectoryName(typeof(RemoteForm).Assembly.Location);
        public RemoteForm Form;
        private MediaServer.Server server;
        private int port;
        private Thread thread;

        /// <summary>Removes every file the program keeps beside itself, then writes the given ones.</summary>
        public static void Files(params string[] nameAndText)
        {
            foreach (string name in new[] { "Tortavo.xml", "TortavoLog.txt", "playlist.xml", "music.xml", "video.xml", "radio.xml" })
                File.Delete(Path.Combine(Dir, name));
            for (int i = 0; i < nameAndText.Length; i += 2)
                File.WriteAllText(Path.Combine(Dir, nameAndText[i]), nameAndText[i + 1]);
        }

        public static string Settings(string server, string port)
        {
            return "<Config><Tortavo ServerName=\"" + server + "\" Port=\"" + port + "\" RegCode=\"\" Loop=\"False\" Shuffle=\"False\" Marquee=\"True\" Connect=\"False\" /></Config>";
        }

        /// <summary>Starts the media-server stand-in on a free loopback port, with a folder of its own.</summary>
        public static MediaServer.Server StartServer(out int port)
        {
            string folder = Path.Combine(Path.GetTempPath(), "mediaserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            MediaServer.Server server = new MediaServer.Server(Path.Combine(Dir, "catalogue.xml"), folder);
            port = server.Start(0);
            return server;
        }

        /// <summary>Types the server's address and port on the connect screen and taps Connect.</summary>
        public void Connect(int port)
        {
            Invoke(() =>
            {
                Get<TextBox>("serverTextBox").Text = "127.0.0.1";
                Get<TextBox>("portTextBox").Text = port.ToString();
            });
            Click("pictureBoxConnect");
        }

        public bool Connected()
        {
            return Invoke(() => Get<ToolBarButton>("buttonConnected").Visible && !Get<ToolBarButton>("buttonDisconnected").Visible);
        }

        public string[] Playlist()
        {
            return Invoke(() => Get<ListBox>("playlistBox").Items.Cast<object>().Select(o => o.ToString()).ToArray());
        }

        public static RemoteApp StartConnected(out MediaServer.Server server, params string[] commands)
        {
            return StartConnected(out server, port => port, commands);
        }

        /// <summary>Starts the stand-in and the remote, tells the stand-in the commands, then connects to the port route gives for the stand-in's and opens Now Playing with the stand-in's playlist.</summary>
        public static RemoteApp StartConnected(out MediaServer.Server server, Func<int, int> route, params string[] commands)
        {
            server = StartServer(out int port);
            RemoteApp app = Start();
            app.server = server;
            app.port = port;
            app.Tell(commands);
            app.Connect(route(port));
            WaitFor(() => app.Connected() && app.Playlist().Length == 3);
            app.ToolBarButton("buttonNowPlaying");
            return app;
        }

        /// <summary>Gives the stand-in the commands on a connection of its own, as another remote would.</summary>
        public void Tell(params string[] commands)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(string.Concat(commands.Select(c => c + "\r")));
                client.GetStream().Write(bytes, 0, bytes.Length);
                WaitFor(() => commands.All(server.Received.Contains));
            }
        }

        /// <summary>Passes every connection on to the port, the answers in two pieces a read as a slow network can bring them, and returns the port it listens on.</summary>
        public static int Splitter(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient remote = listener.AcceptTcpClient();
                    TcpClient server = new TcpClient("127.0.0.1", port);
                    Pass(remote.GetStream(), server.GetStream(), false);
                    Pass(server.GetStream(), remote.GetStream(), true);
                }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void Pass(NetworkStream from, NetworkStream to, bool split)
        {
            Thread pass = new Thread(() =>
            {
                byte[] buffer = new byte[4096];
                int read;
                try
                {
                    while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        int half = split ? read / 2 : read;
                        to.Write(buffer, 0, half);
                        if (split) Thread.Sleep(50);
                        to.Write(buffer, half, read - half);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                to.Close();
            });
            pass.IsBackground = true;
            pass.Start();
        }

        public static RemoteApp Start()
        {
            RemoteApp app = new RemoteApp();
            MethodInfo main = typeof(RemoteForm).GetMethod("Main", Members);
            app.thread = new Thread(() => main.Invoke(null, null));
            app.thread.SetApartmentState(ApartmentState.STA);
            app.thread.IsBackground = true;
            app.thread.Start();
            WaitFor(() => (app.Form = Application.OpenForms.OfType<RemoteForm>().FirstOrDefault()) != null && app.Form.IsHandleCreated);
            WaitFor(() => app.Invoke(() => app.Get<object>("uiDispatcher") != null && !app.Get<Panel>("splashPanel").Visible));
            return app;
        }

        public static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public T Invoke<T>(Func<T> call)
        {
            return (T)Form.Invoke(call);
        }

        public void Invoke(Action call)
        {
            Form.Invoke(call);
        }

        public T Get<T>(string field)
        {
            return Field<T>(Form, field);
        }

        public void Set(string field, object value)
        {
            typeof(RemoteForm).GetField(field, Members).SetValue(Form, value);
        }

        /// <summary>Raises a control's Click as a tap would, on the UI thread, without waiting.</summary>
        public void Click(string control)
        {
            Click(Get<Control>(control), control);
        }

        public void Click(Control control, string name = "the control")
        {
            Assert.True(Invoke(() => control.Enabled), name + " is enabled");
            Post(() => Raise(control, "OnClick", EventArgs.Empty));
        }

        /// <summary>Runs the call on the UI thread without waiting, for calls that open a modal box.</summary>
        public void Post(Action call)
        {
            Form.BeginInvoke(call);
        }

        /// <summary>Presses a control at x, drags to toX and lets go.</summary>
        public void Drag(string control, int x, int toX)
        {
            Invoke(() =>
            {
                Control c = Get<Control>(control);
                Raise(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0));
                Raise(c, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, toX, 5, 0));
                Raise(c, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, toX, 5, 0));
            });
        }

        public void Select(int row)
        {
            Invoke(() => Get<ListBox>("playlistBox").SelectedIndex = row);
        }

        public void Menu(string item)
        {
            Form.BeginInvoke((Action)(() => Get<MenuItem>(item).PerformClick()));
        }

        public void ToolBarButton(string button)
        {
            Assert.True(Invoke(() => Get<ToolBarButton>(button).Visible && Get<ToolBarButton>(button).Enabled), button + " can be pressed");
            Form.BeginInvoke((Action)(() => Raise(Get<ToolBar>("toolBar"), "OnButtonClick", new ToolBarButtonClickEventArgs(Get<ToolBarButton>(button)))));
        }

        public static void Raise(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, Members, null, args.Select(a => a.GetType()).ToArray(), null)
                .Invoke(target, args);
        }

        /// <summary>Waits for a modal form of type T, hands it to the check on the UI thread and closes it with the result.</summary>
        public void Modal<T>(Action<T> check, DialogResult result = DialogResult.OK) where T : System.Windows.Forms.Form
        {
            T dialog = Dialog<T>();
            Invoke(() => check(dialog));
            Close(dialog, result);
        }

        /// <summary>Waits for a message box, closes it with the result and returns its text.</summary>
        public string MessageBox(DialogResult result = DialogResult.OK)
        {
            System.Windows.Forms.Form box = Dialog<System.Windows.Forms.Form>(IsMessageBox);
            string text = Invoke(() => (string)box.GetType().GetField("msgbox_text", Members).GetValue(box));
            Close(box, result);
            return text;
        }

        /// <summary>Closes every message box that comes up until none has for half a second, and returns their texts.</summary>
        public List<string> Settle()
        {
            List<string> texts = new List<string>();
            DateTime quiet = DateTime.Now.AddMilliseconds(500);
            while (DateTime.Now < quiet)
            {
                if (Application.OpenForms.Cast<System.Windows.Forms.Form>().Any(f => f.Visible && IsMessageBox(f)))
                {
                    texts.Add(MessageBox());
                    quiet = DateTime.Now.AddMilliseconds(500);
                }
                Thread.Sleep(50);
            }
            return texts;
        }

        private static bool IsMessageBox(System.Windows.Forms.Form form)
        {
            return form.GetType().Name == "MessageBoxForm";
        }

        public T Dialog<T>(Func<T, bool> match = null) where T : System.Windows.Forms.Form
        {
            T dialog = null;
            WaitFor(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f != Form && (match == null || match(f)))) != null);
            return dialog;
        }

        /// <summary>Closes a dialog with the result; boxes its closing raises are closed and their texts returned.</summary>
        public List<string> Close(System.Windows.Forms.Form dialog, DialogResult result = DialogResult.OK)
        {
            List<string> texts = new List<string>();
            DateTime end = DateTime.Now.AddSeconds(10);
            while (Application.OpenForms.Cast<System.Windows.Forms.Form>().Contains(dialog))
            {
                Assert.True(DateTime.Now < end, "the dialog closed");
                dialog.BeginInvoke((Action)(() => dialog.DialogResult = result));
                if (!IsMessageBox(dialog))
                    texts.AddRange(Settle());
                Thread.Sleep(50);
            }
            return texts;
        }

        /// <summary>A private field of any object: a control on a dialog, say.</summary>
        public static T Field<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, Members).GetValue(owner);
        }

        public void Dispose()
        {
            Form.BeginInvoke((Action)Form.Close);
            // A box the closing raises, or a dialog a failed test left open, keeps the remote from
            // closing: they are closed, and the remote again. Once it has closed, Mono can leave the message loop of a remote that had opened the
            // playlist manager running; that thread is left to end with the run.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!thread.Join(200) && !Form.IsDisposed)
            {
                List<System.Windows.Forms.Form> dialogs = Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != Form && f.Visible).ToList();
                foreach (System.Windows.Forms.Form dialog in dialogs)
                    dialog.BeginInvoke((Action)(() => dialog.DialogResult = DialogResult.Cancel));
                if (dialogs.Count == 0)
                    Form.BeginInvoke((Action)Form.Close);
                Assert.True(DateTime.Now < end, "the remote closed; open: " + string.Join(", ", Application.OpenForms.Cast<System.Windows.Forms.Form>().Select(f => f.GetType().Name + " " + f.Text)));
            }
            server?.Stop();
        }
    }
}
