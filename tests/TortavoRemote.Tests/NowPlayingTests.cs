/*
 * Tests the now-playing screen: the transport buttons, the nag box on every second track started,
 * playlist edits kept in step with the server, the shuffle, loop and marquee options, and full
 * screen. Each test connects a remote to a server from stubs/MediaServer whose playlist starts as
 * Morning Tide, Bellows, Needles. It then clicks or drags controls and waits on the server's
 * Received list or on control state read through app.Invoke. Several tests check the exact order
 * of commands, so one extra or missing command from the remote makes them fail.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace TortavoRemote.Tests
{
    public class NowPlayingTests
    {
        /// <summary>
        /// Compares images by the colour of the pixel at (1, 1) only. The cast needs a Bitmap, and
        /// two images sharing that pixel count as equal.
        /// </summary>
        private static Color Shade(Image image)
        {
            return ((Bitmap)image).GetPixel(1, 1);
        }

        [Fact]
        public void TransportSendsItsCommandsAndFollowsTheServer()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                ScrollingLabel marquee = app.Get<ScrollingLabel>("marqueeLabel");
                ListBox playlist = app.Get<ListBox>("playlistBox");
                app.Select(0);
                // playNow@0 makes the server answer playstate@wmppsPlaying@duration@title, and the
                // marquee takes that title.
                app.Click("pictureBoxPlay");
                RemoteApp.WaitFor(() => app.Invoke(() => marquee.Text) == "Morning Tide");
                app.Click("pictureBoxNext");
                // Next starts a second track, so the nag box comes up and is closed here. The
                // remote then sends resume, which the wait below looks for.
                app.MessageBox();
                // Next moved the server to row 1 and it sent currentMedia1@1@2, so the selection
                // follows to Bellows.
                RemoteApp.WaitFor(() => server.Received.Contains("resume") && app.Invoke(() => marquee.Text == "Bellows" && playlist.SelectedIndex == 1));
                app.Click("pictureBoxPrev");
                RemoteApp.WaitFor(() => app.Invoke(() => marquee.Text == "Morning Tide" && playlist.SelectedIndex == 0));
                // A second Prev at the first row must send nothing, since the expected list below
                // holds only one prev@.
                app.Click("pictureBoxPrev");
                app.Click("pictureBoxPause");
                app.Click("pictureBoxStop");
                app.Click("pictureBoxMute");
                // The server flips its mute flag and answers mute@True. The button must then show
                // image 10 of controlImages, compared through Shade.
                RemoteApp.WaitFor(() => app.Invoke(() => Shade(app.Get<PictureBox>("pictureBoxMute").Image) == Shade(app.Get<ImageList>("controlImages").Images[10])));
                app.Drag("pictureBoxVolume", 40, 60);
                app.Drag("pictureBoxSliderBackground", 10, 100);
                RemoteApp.WaitFor(() => server.Received.Contains("volume@66"));
                // Some commands carry a trailing @ and some don't. The server splits on @ and
                // switches on the first field, so both forms reach the same case.
                Assert.Equal(new[] { "playNow@0", "next@", "resume", "prev@", "pause", "stop", "mute", "volume@66" },
                    server.Received.SkipWhile(c => c != "playNow@0"));
                Assert.Equal(100, app.Invoke(() => app.Get<PictureBox>("pictureBoxSlider").Width));
            }
        }

        [Fact]
        public void EverySecondTrackStartedBringsTheNagAndThenResume()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                app.Select(2);
                app.Click("pictureBoxPlay");
                RemoteApp.WaitFor(() => server.Received.Contains("playNow@2") && app.Invoke(() => app.Get<ScrollingLabel>("marqueeLabel").Text) == "Needles");
                // The first start brought no box. This second playNow@2 is the second track
                // started, so the nag appears, and resume follows once it is closed.
                app.Click("pictureBoxPlay");
                Assert.Equal(app.Form.nagMessage, app.MessageBox());
                RemoteApp.WaitFor(() => server.Received.Last() == "resume");
                // The third start is odd, so no box opens: resume stays just before the last
                // playNow@2 and no message box form is left.
                app.Click("pictureBoxPlay");
                RemoteApp.WaitFor(() => server.Received.Count(c => c == "playNow@2") == 3);
                Assert.Equal("resume", server.Received[server.Received.Count - 2]);
                Assert.DoesNotContain(Application.OpenForms.Cast<System.Windows.Forms.Form>(), f => f.GetType().Name == "MessageBoxForm");
            }
        }

        [Fact]
        public void PlaylistEditsChangeTheListAndTheServerAlike()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                // Loop lets Next go on from the last row, but Move Down has nowhere to go.
                app.Menu("menuItemLoop");
                RemoteApp.WaitFor(() => app.Invoke(() => app.Get<MenuItem>("menuItemLoop").Checked));
                // Row 2 is the last row, and Move Down must stay disabled there even with loop on.
                app.Select(2);
                Assert.False(app.Invoke(() => app.Get<ToolBarButton>("buttonMoveDown").Enabled));

                app.Select(1);
                // For up@1 the server calls Swap(list, 0), which exchanges rows 0 and 1, and the
                // selection follows the moved title to row 0. down@0 then swaps them back.
                app.ToolBarButton("buttonMoveUp");
                RemoteApp.WaitFor(() => server.Received.Contains("up@1"));
                Assert.Equal(new[] { "Bellows", "Morning Tide", "Needles" }, app.Playlist());
                Assert.Equal(0, app.Invoke(() => app.Get<ListBox>("playlistBox").SelectedIndex));
                app.ToolBarButton("buttonMoveDown");
                RemoteApp.WaitFor(() => server.Received.Contains("down@0"));
                // Another remote takes the last row off, and only the server's answer to Refresh can show that.
                app.Tell("remove@2");
                // Refresh must bring in the server's two remaining titles, Morning Tide and
                // Bellows.
                app.Menu("menuItemRefresh");
                RemoteApp.WaitFor(() => app.Playlist().SequenceEqual(new[] { "Morning Tide", "Bellows" }));
                Assert.Equal(server.Titles, app.Playlist());

                app.Select(1);
                app.ToolBarButton("buttonDelete");
                RemoteApp.WaitFor(() => server.Titles.Count == 1);
                Assert.Equal(server.Titles, app.Playlist());
                app.Menu("menuItemClearAll");
                RemoteApp.WaitFor(() => server.Titles.Count == 0);
                Assert.Empty(app.Playlist());
            }
        }

        [Fact]
        public void AnEditTheServerCannotMakeAsksToResync()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                // Another remote takes the last row off, so this one's second row is the server's last.
                app.Tell("remove@2");
                app.Select(1);
                // The remote still shows three rows and sends down@1, but the server holds two.
                // The check 1 < Count - 1 fails, so it answers pl_reset. That brings up the
                // out-of-sync question, and Yes makes the remote send syncplaylist@ and take the
                // two titles.
                app.ToolBarButton("buttonMoveDown");
                Assert.Contains("out of sync", app.MessageBox(DialogResult.Yes));
                RemoteApp.WaitFor(() => server.Received.Contains("syncplaylist@") && app.Playlist().Length == 2);
                Assert.Equal(server.Titles, app.Playlist());
            }
        }

        [Fact]
        public void ShuffleLoopAndMarqueeAreSentKeptInStepAndSaved()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                string settings = Path.Combine(RemoteApp.Dir, "Tortavo.xml");
                // Main-menu Shuffle and tools-menu Loop are clicked, and each must also check its
                // twin item in the other menu.
                app.Menu("menuItemShuffle");
                RemoteApp.WaitFor(() => server.Received.Contains("shuffle@True"));
                app.Menu("menuItemToolsLoop");
                RemoteApp.WaitFor(() => server.Received.Contains("loop@True"));
                app.Menu("menuItemMarqueeOff");
                RemoteApp.WaitFor(() => app.Invoke(() => app.Get<MenuItem>("menuItemMarqueeOff").Checked));
                app.Invoke(() =>
                {
                    Assert.True(app.Get<MenuItem>("menuItemShuffle").Checked && app.Get<MenuItem>("menuItemToolsShuffle").Checked);
                    Assert.True(app.Get<MenuItem>("menuItemLoop").Checked && app.Get<MenuItem>("menuItemToolsLoop").Checked);
                    Assert.False(app.Get<MenuItem>("menuItemMarqueeOn").Checked);
                });
                // Marquee off is checked through the label's private scrollTimer, read by
                // reflection, which must be stopped.
                Assert.False(app.Invoke(() => ((Timer)typeof(ScrollingLabel).GetField("scrollTimer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(app.Get<ScrollingLabel>("marqueeLabel"))).Enabled));
                // The settings file must already hold all three choices while the remote is still
                // open.
                string saved = File.ReadAllText(settings);
                Assert.Contains("Shuffle=\"True\"", saved);
                Assert.Contains("Loop=\"True\"", saved);
                Assert.Contains("Marquee=\"False\"", saved);
            }
        }

        [Fact]
        public void FullScreenSendsTheEmptyCommand()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                app.Menu("menuItemFullScreen");
                // The server records every line ended by "\r", so an empty command shows up as an
                // empty string. Its switch has no case for it.
                RemoteApp.WaitFor(() => server.Received.Contains(""));
            }
        }
    }
}
