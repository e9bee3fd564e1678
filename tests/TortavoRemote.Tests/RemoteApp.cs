using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private Thread thread;

        /// <summary>Removes every file the program keeps beside itself, then writes the given ones.</summary>
        public static void Files(params string[] nameAndText)
        {
            foreach (string name in new[] { "Tortavo.xml", "TortavoLog.txt", "playlist.xml", "music.xml", "video.xml", "radio.xml" })
                File.Delete(Path.Combine(Dir, name));
            for (int i = 0; i < nameAndText.Length; i += 2)
                File.WriteAllText(Path.Combine(Dir, nameAndText[i]), nameAndText[i + 1]);
        }

        public static string Settings(string server, string port, bool connect = false)
        {
            return "<Config><Tortavo ServerName=\"" + server + "\" Port=\"" + port + "\" RegCode=\"\" Loop=\"False\" Shuffle=\"False\" Marquee=\"True\" Connect=\"" + connect + "\" /></Config>";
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
            return (T)typeof(RemoteForm).GetField(field, Members).GetValue(Form);
        }

        public void Set(string field, object value)
        {
            typeof(RemoteForm).GetField(field, Members).SetValue(Form, value);
        }

        /// <summary>Raises a control's Click as a tap would, on the UI thread, without waiting.</summary>
        public void Click(string control)
        {
            Form.BeginInvoke((Action)(() => Raise(Get<object>(control), "OnClick", EventArgs.Empty)));
        }

        public void Menu(string item)
        {
            Form.BeginInvoke((Action)(() => Get<MenuItem>(item).PerformClick()));
        }

        public void ToolBarButton(string button)
        {
            Form.BeginInvoke((Action)(() =>
            {
                ToolBar toolBar = Get<ToolBar>("toolBar");
                Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(Get<ToolBarButton>(button)));
            }));
        }

        public static void Raise(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, Members, null, args.Select(a => a.GetType() == typeof(EventArgs) ? typeof(EventArgs) : a.GetType()).ToArray(), null)
                .Invoke(target, args);
        }

        /// <summary>Waits for a modal form of type T, hands it to the check on the UI thread and closes it with the result.</summary>
        public void Modal<T>(Action<T> check, DialogResult result = DialogResult.OK) where T : System.Windows.Forms.Form
        {
            Modal(f => f is T, f => check((T)f), result);
        }

        /// <summary>Waits for a message box, closes it with the result and returns its text.</summary>
        public string MessageBox(DialogResult result = DialogResult.OK)
        {
            string text = null;
            Modal(f => f.GetType().Name == "MessageBoxForm", box => text = (string)box.GetType().GetField("msgbox_text", Members).GetValue(box), result);
            return text;
        }

        private void Modal(Func<System.Windows.Forms.Form, bool> match, Action<System.Windows.Forms.Form> check, DialogResult result)
        {
            System.Windows.Forms.Form dialog = null;
            WaitFor(() => (dialog = Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && match(f))) != null);
            Invoke(() =>
            {
                check(dialog);
                dialog.DialogResult = result;
            });
            WaitFor(() => !Application.OpenForms.Cast<System.Windows.Forms.Form>().Contains(dialog));
        }

        public void Dispose()
        {
            Form.BeginInvoke((Action)Form.Close);
            thread.Join(10000);
        }
    }
}
