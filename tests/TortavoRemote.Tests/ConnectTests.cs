/*
 * Checks how the remote connects to and disconnects from the server in stubs/MediaServer: what it
 * sends first on connecting, how it resets on disconnecting, the error boxes for a bad port,
 * connecting at start-up from saved settings, and the log being handed over. Each test first calls
 * RemoteApp.Files() and then starts a remote, plus a server where it needs one. Most assertions
 * read the server's Received list. Servers started with StartServer are outside the using blocks,
 * so those tests stop them at the end themselves.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace TortavoRemote.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectListsTheServersPlaylistAndDisconnectGoesBack()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                // The server sends its current playlist's titles as add@ lines in answer to
                // connect-syncplaylist, so both lists must match.
                Assert.Equal(server.Titles, app.Playlist());
                RemoteApp.WaitFor(() => server.Received.Contains("loop@False"));
                // File-transfer commands are left out of this order check. The rest must begin
                // with the sync request (sent with an empty argument after the @), then shuffle
                // and loop.
                Assert.Equal(new[] { "connect-syncplaylist@", "shuffle@False", "loop@False" }, server.Received.Where(c => !c.StartsWith("sendfile")).Take(3));
                // The label shows the name from the server's syncPlaylist@ line. The server starts
                // on the first playlist in its catalogue.
                Assert.Equal("Default", app.Invoke(() => app.Get<App.Controls.ImageLabel>("playlistLabel").Text));

                app.Click("pictureBoxDisconnect");
                RemoteApp.WaitFor(() => !app.Connected());
                Assert.True(app.Invoke(() => app.Get<PictureBox>("pictureBoxConnect").Enabled));
                Assert.Empty(app.Settle());
            }
        }

        [Fact]
        public void APortThatIsNoNumberOrNoServerThereGivesAnErrorBox()
        {
            RemoteApp.Files();
            // Port 0 gets a free port from the system. Stopping the listener at once leaves a port
            // where nothing listens, so the second connect attempt below is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Invoke(() =>
                {
                    app.Get<TextBox>("serverTextBox").Text = "127.0.0.1";
                    // 44x can't be read as a port number, so this attempt must bring up an error
                    // box and leave the remote unconnected.
                    app.Get<TextBox>("portTextBox").Text = "44x";
                });
                app.Click("pictureBoxConnect");
                Assert.NotEmpty(app.MessageBox());
                Assert.False(app.Connected());

                app.Connect(port);
                Assert.Contains("Connect", app.MessageBox());
                Assert.False(app.Connected());
            }
        }

        [Fact]
        public void ConnectOnStartupIsSavedAndConnectsAtTheNextStart()
        {
            RemoteApp.Files();
            MediaServer.Server server = RemoteApp.StartServer(out int port);
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Invoke(() =>
                {
                    app.Get<TextBox>("serverTextBox").Text = "127.0.0.1";
                    app.Get<TextBox>("portTextBox").Text = port.ToString();
                });
                app.Click("checkBoxConnectOnStartup");
                RemoteApp.WaitFor(() => app.Invoke(() => app.Get<CheckBox>("checkBoxConnectOnStartup").Checked));
            }
            Assert.Contains("Connect=\"True\"", File.ReadAllText(Path.Combine(RemoteApp.Dir, "Tortavo.xml")));
            using (RemoteApp app = RemoteApp.Start())
            {
                // No click is made this time: the saved Connect flag alone must make the new
                // remote connect, fetch the three titles and put the now-playing panel first among
                // its controls.
                RemoteApp.WaitFor(() => app.Connected() && app.Playlist().Length == 3);
                Assert.Same(app.Get<Panel>("nowPlayingPanel"), app.Invoke(() => app.Form.Controls[0]));
            }
            server.Stop();
        }

        [Fact]
        public void FailuresAreLoggedAndTheLogGoesToTheServerOnConnecting()
        {
            RemoteApp.Files();
            MediaServer.Server server = RemoteApp.StartServer(out int port);
            string log = Path.Combine(RemoteApp.Dir, "TortavoLog.txt");
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Invoke(() => app.Get<TextBox>("portTextBox").Text = "44x");
                app.Click("pictureBoxConnect");
                app.MessageBox();
                // Single needs the log to hold exactly one line, written by the failed attempt
                // above.
                string line = File.ReadAllLines(log).Single();
                Assert.StartsWith("Remote ", line);

                app.Connect(port);
                RemoteApp.WaitFor(() => app.Connected() && app.Playlist().Length == 3);
                // Connecting must send that line to the server as log@ followed by its text, and
                // the log file must be gone afterwards.
                Assert.Contains("log@" + line, server.Received);
                Assert.False(File.Exists(log));
            }
            server.Stop();
        }
    }
}
