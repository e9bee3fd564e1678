/*
 * Tests the library view: creating the library on the server and downloading its files, loading
 * them into the tree, adding tree entries to the playlist, and jumping by letter. LoadLibrary
 * chains the create, download and load steps that three of the four tests begin with. Node and
 * Select find nodes by FullPath, so paths use the tree's backslash separator, as in Music\Abbey
 * Lane. The server answers createlibrary by writing music.xml, video.xml and radio.xml and
 * reporting progress as percent@ lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TortavoRemote.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Hooks TextChanged on the UI thread and returns a list that the handler fills, in order,
        /// with each later text of the label. The text the label already has is not included, and
        /// the handler stays attached for the rest of the test.
        /// </summary>
        private static List<string> Record(RemoteApp app, string label)
        {
            List<string> texts = new List<string>();
            app.Invoke(() =>
            {
                Label l = app.Get<Label>(label);
                l.TextChanged += (s, e) => texts.Add(l.Text);
            });
            return texts;
        }

        /// <summary>Waits until the library is downloaded: Load enabled and every file connection closed.</summary>
        private static void WaitForDownload(RemoteApp app)
        {
            // Both checks run in a single Invoke, so they are read at the same moment on the UI
            // thread.
            RemoteApp.WaitFor(() => app.Invoke(() => app.Get<PictureBox>("pictureBoxLoad").Enabled && app.Get<ListView>("connectionList").Items.Count == 1));
        }

        private static TreeView LoadLibrary(RemoteApp app)
        {
            // The library view must be open before Create is clicked. The wait comes between the
            // two clicks because Load is only enabled once the download is over.
            app.ToolBarButton("buttonLibrary");
            app.Click("pictureBoxCreate");
            WaitForDownload(app);
            app.Click("pictureBoxLoad");
            TreeView tree = app.Get<TreeView>("libraryTree");
            RemoteApp.WaitFor(() => app.Invoke(() => tree.Nodes.Count == 3));
            return tree;
        }

        private static TreeNode Node(RemoteApp app, TreeView tree, string path)
        {
            // All yields every node before its children. Single throws when a path matches no node
            // or several, so a wrong path fails the test at once.
            return app.Invoke(() => tree.Nodes.Cast<TreeNode>().SelectMany(All).Single(n => n.FullPath == path));
        }

        private static IEnumerable<TreeNode> All(TreeNode node)
        {
            return new[] { node }.Concat(node.Nodes.Cast<TreeNode>().SelectMany(All));
        }

        private static void Select(RemoteApp app, TreeView tree, string path)
        {
            TreeNode node = Node(app, tree, path);
            app.Invoke(() => tree.SelectedNode = node);
        }

        [Fact]
        public void CreateLibraryShowsProgressAndDownloadsTheLibraryBesideTheProgram()
        {
            RemoteApp.Files();
            // Every answer comes in two reads, the file headers too.
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server, RemoteApp.Splitter))
            {
                // Recording starts before the menu click so that the very first status text is
                // caught.
                List<string> status = Record(app, "createStatusLabel");
                Assert.False(app.Invoke(() => app.Get<PictureBox>("pictureBoxLoad").Enabled));
                app.Menu("menuItemCreateLibrary");
                WaitForDownload(app);
                Assert.True(server.Received.Contains("createlibrary"));
                Assert.Equal("Creating Library: 0%", status.First());
                // After each artist the server sends (a + 1) * 100 / (artists + 2) percent. With
                // five artists that is 14, 28, 42, 57 and 71, then a final percent@100; only the
                // 100 step is checked.
                Assert.Contains("Creating Library: 100 %", status);
                Assert.Contains("Downloading Library: 100 %", status);
                Assert.Equal("Downloading Library: Completed", status.Last());
                // The server writes each name into an n attribute, so these strings show that all
                // three files reached the remote's folder with catalogue content.
                Assert.Contains("n=\"Lantern Fields\"", File.ReadAllText(Path.Combine(RemoteApp.Dir, "music.xml")));
                Assert.Contains("n=\"River Delta\"", File.ReadAllText(Path.Combine(RemoteApp.Dir, "video.xml")));
                Assert.Contains("n=\"City Jazz\"", File.ReadAllText(Path.Combine(RemoteApp.Dir, "radio.xml")));
                Assert.True(app.Invoke(() => app.Get<MenuItem>("menuItemReloadLibrary").Enabled));
            }
        }

        [Fact]
        public void LoadFillsTheTreeAndAMissingLibraryFileIsReported()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                List<string> status = Record(app, "loadStatusLabel");
                TreeView tree = LoadLibrary(app);
                app.Invoke(() =>
                {
                    Assert.Equal(new[] { "Music", "Video", "Radio" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    Assert.Equal(new[] { 5, 3, 2 }, tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Count));
                });
                Assert.Contains("Loading Music: 100 %", status);
                Assert.Contains("Loading Video: 100 %", status);
                Assert.Contains("Loading Radio: 100 %", status);
                Assert.Equal("Radio: Completed", status.Last());

                // Reload must read the files again, so removing one after a good load makes it
                // fail.
                File.Delete(Path.Combine(RemoteApp.Dir, "radio.xml"));
                app.Menu("menuItemReloadLibrary");
                Assert.Equal("Music library not found, re-create library and try again", app.MessageBox());
                Assert.Equal("Library not found!", app.Invoke(() => app.Get<Label>("loadStatusLabel").Text));
            }
        }

        [Fact]
        public void BrowseOpensArtistsAndAlbumsAndTheAddStripAddsToThePlaylist()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                TreeView tree = LoadLibrary(app);
                // Selecting an artist fills in its albums, which are checked here by title.
                Select(app, tree, "Music\\Abbey Lane");
                Assert.Equal(new[] { "First Light", "Night Roads" }, app.Invoke(() => Node(app, tree, "Music\\Abbey Lane").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Select(app, tree, "Music\\Abbey Lane\\First Light\\Harbour Walls");
                // The server appends the media for a known id to its current playlist, so one
                // track takes it from three titles to four.
                app.Click("pictureBoxAddTo");
                RemoteApp.WaitFor(() => server.Titles.Count == 4);
                Select(app, tree, "Music\\Abbey Lane\\Night Roads");
                app.Click("pictureBoxAddTo");
                Select(app, tree, "Music\\Brass Orchard");
                app.Click("pictureBoxAddTo");
                RemoteApp.WaitFor(() => server.Titles.Count == 7);
                // The album and the artist together add three more titles. The four add@ commands,
                // one per track by catalogue id, account for all seven titles.
                Assert.Equal(new[] { "add@2", "add@3", "add@4", "add@5" }, server.Received.Where(c => c.StartsWith("add@")));
                Assert.Equal(server.Titles, app.Playlist());
                // New titles go to the end, so the first added track follows the three starting
                // rows.
                Assert.Equal("Harbour Walls", app.Playlist()[3]);

                // Video and radio entries are turned down on the remote's side with this box, and
                // nothing is sent, as the unchanged counts below confirm.
                Select(app, tree, "Video\\Coastline");
                app.Click("pictureBoxAddTo");
                Assert.Equal(app.Form.radioNagMessage, app.MessageBox());
                Select(app, tree, "Radio");
                app.Click("pictureBoxAddTo");
                Assert.Equal(app.Form.radioNagMessage, app.MessageBox());
                Assert.Equal(7, app.Playlist().Length);
                Assert.Equal(4, server.Received.Count(c => c.StartsWith("add@")));

                // A track whose id is a file path is a track all the same, not an album to open.
                Select(app, tree, "Music\\Marble Hall");
                // Marble Hall is selected first so that its album and track nodes exist when Node
                // looks for Colonnade.
                TreeNode colonnade = Node(app, tree, "Music\\Marble Hall\\Echoes\\Colonnade");
                app.Post(() => tree.SelectedNode = colonnade);
                Assert.Empty(app.Settle());
                app.Click("pictureBoxAddTo");
                RemoteApp.WaitFor(() => server.Titles.Count == 8);
                // The server uses the path as a key like any other id. Had the catalogue not used
                // this path as an id, it would answer pl_reset and the count would stay at seven.
                Assert.Equal("add@D:\\Media\\Marble Hall\\Colonnade.mp3", server.Received.Last());
            }
        }

        [Fact]
        public void AlphabetJumpsToTheLettersInTheCategoryInUse()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                TreeView tree = LoadLibrary(app);
                Panel letters = app.Get<Panel>("alphabetPanel");
                app.Menu("menuItemShowAlphabet");
                RemoteApp.WaitFor(() => app.Invoke(() => letters.Visible));
                Select(app, tree, "Music");
                // With Music selected, each LMN click moves on to the next artist in that range:
                // Lantern Fields first, then Marble Hall.
                app.Click("pictureBoxLmn");
                RemoteApp.WaitFor(() => app.Invoke(() => tree.SelectedNode.FullPath) == "Music\\Lantern Fields");
                app.Click("pictureBoxLmn");
                RemoteApp.WaitFor(() => app.Invoke(() => tree.SelectedNode.FullPath) == "Music\\Marble Hall");
                // Selecting Video changes the category that the letters search.
                Select(app, tree, "Video");
                app.Click("pictureBoxRst");
                RemoteApp.WaitFor(() => app.Invoke(() => tree.SelectedNode.FullPath) == "Video\\River Delta");
                app.Menu("menuItemHideAlphabet");
                RemoteApp.WaitFor(() => app.Invoke(() => !letters.Visible));
            }
        }
    }
}
