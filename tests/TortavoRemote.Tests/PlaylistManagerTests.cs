/*
 * Drives the remote's playlist manager against a media server on loopback and checks two cases.
 * When unregistered, the manager still switches playlists, but New, Rename and Delete each bring
 * only the unregistered message. When registered, each action reaches the server as a pl_ command
 * and changes playlist.xml. The two helpers post anything that can open a modal box, because a
 * blocking Invoke would wait on that box forever. SelectPlaylist first moves the focus to the list
 * and collects any boxes this brings, and only then sets the selected node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace TortavoRemote.Tests
{
    public class PlaylistManagerTests
    {
        /// <summary>
        /// Reads playlist.xml, which the remote keeps beside its assembly; tests match playlist
        /// names against its raw text.
        /// </summary>
        private static string PlaylistFile()
        {
            return File.ReadAllText(Path.Combine(RemoteApp.Dir, "playlist.xml"));
        }

        /// <summary>Taps a playlist in the manager's list; returns the boxes that the text box losing focus brings.</summary>
        private static List<string> SelectPlaylist(RemoteApp app, PlaylistForm form, string name)
        {
            TreeView tree = RemoteApp.Field<TreeView>(form, "DataTreeView");
            // Moving the focus can end an edit in the text box and raise a box, so Focus is
            // posted. Settle then closes such boxes for as long as they keep coming, with 500 ms
            // of quiet ending the wait.
            app.Post(() => tree.Focus());
            List<string> boxes = app.Settle();
            // Single throws when no node or more than one node has the name, so a missing or
            // doubled playlist fails here.
            app.Invoke(() => tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == name));
            return boxes;
        }

        /// <summary>Types a name into the manager's text box and leaves it.</summary>
        private static void Enter(RemoteApp app, PlaylistForm form, string name)
        {
            TextBox box = RemoteApp.Field<TextBox>(form, "EntryLocationTextbox");
            app.Invoke(() => box.Text = name);
            // The tests wait on the server after this, so the name is only committed when focus is
            // lost. The event is posted because its handler may show a box.
            app.Post(() => RemoteApp.Raise(box, "OnLostFocus", EventArgs.Empty));
        }

        [Fact]
        public void UnregisteredTheManagerSelectsAPlaylistButRefusesToEditThem()
        {
            // With no arguments, Files only deletes the remote's files, so the remote starts with
            // no settings or playlist file.
            RemoteApp.Files();
            // The server is told pl_add@Party on a connection of its own before the remote
            // connects, so it already lists Default and Party.
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server, "pl_add@Party"))
            {
                // playlist.xml is written only once the connection is up; checking before it
                // exists would race the remote.
                RemoteApp.WaitFor(() => File.Exists(Path.Combine(RemoteApp.Dir, "playlist.xml")));
                app.Invoke(() =>
                {
                    Assert.Same(app.Get<ContextMenu>("playlistSelectMenu"), app.Get<ImageLabel>("playlistLabel").ContextMenu);
                    Assert.Same(app.Get<ContextMenu>("playlistSelectMenu"), app.Get<ImageLabel>("libraryPlaylistLabel").ContextMenu);
                });
                // The menu click is posted because it first shows a box and then the modal
                // manager; the box text is read before the dialog is looked up.
                app.Menu("menuItemManagePlaylist");
                Assert.StartsWith("To select a different playlist", app.MessageBox());
                PlaylistForm form = app.Dialog<PlaylistForm>();
                Assert.Equal(new[] { "Default", "Party" }, app.Invoke(() => RemoteApp.Field<TreeView>(form, "DataTreeView").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                app.Click(RemoteApp.Field<Button>(form, "NewButton"));
                // Exactly one box, holding the form's unregisteredMessage, may come from New; a
                // second box within the quiet period would fail the Equal.
                Assert.Equal(new[] { form.unregisteredMessage }, app.Settle());
                // The manager opens with the focus on its list, so moving to it brings no box.
                Assert.Empty(SelectPlaylist(app, form, "Default"));
                app.Click(RemoteApp.Field<Button>(form, "RenameButton"));
                Assert.Equal(new[] { form.unregisteredMessage }, app.Settle());
                app.Click(RemoteApp.Field<Button>(form, "DeleteButton"));
                Assert.Equal(new[] { form.unregisteredMessage }, app.Settle());
                Assert.Empty(SelectPlaylist(app, form, "Party"));
                Assert.Empty(app.Close(form));
                // Closing the manager selects the last chosen playlist. The remote's list empties
                // because Party has no tracks, while Default gave three at connect.
                RemoteApp.WaitFor(() => server.CurrentPlaylist == "Party" && app.Playlist().Length == 0);
                // Only the told add and the closing select are pl_ commands, which shows that the
                // refused New, Rename and Delete sent nothing.
                Assert.Equal(new[] { "pl_add@Party", "pl_select@Party" }, server.Received.Where(c => c.StartsWith("pl_")));
                app.Invoke(() =>
                {
                    Assert.Equal("Party", app.Get<ImageLabel>("playlistLabel").Text);
                    Assert.Equal("Party", app.Get<ImageLabel>("libraryPlaylistLabel").Text);
                });

                // After the manager has closed, the menus still bring the library and Now Playing
                // panels to the front (Controls[0]).
                app.Menu("menuItemAddMusic");
                RemoteApp.WaitFor(() => app.Invoke(() => app.Form.Controls[0] == app.Get<Panel>("libraryPanel")));
                app.Menu("menuItemNowPlaying");
                RemoteApp.WaitFor(() => app.Invoke(() => app.Form.Controls[0] == app.Get<Panel>("nowPlayingPanel")));
            }
        }

        [Fact]
        public void RegisteredNewRenameDeleteAndSelectReachTheServerAndPlaylistFile()
        {
            RemoteApp.Files();
            // No commands are told, so the server starts with Default alone; the check after
            // Delete relies on that.
            using (RemoteApp app = RemoteApp.StartConnected(out MediaServer.Server server))
            {
                RemoteApp.WaitFor(() => File.Exists(Path.Combine(RemoteApp.Dir, "playlist.xml")));
                // As RemoteForm sets it after a passing registration check.
                app.Invoke(() =>
                {
                    byte[] marker = app.Get<byte[]>("registeredMarker");
                    // registrationState holds a string, so the marker bytes are turned into ASCII
                    // text over their full length.
                    app.Set("registrationState", Encoding.ASCII.GetString(marker, 0, marker.Length));
                });
                app.Menu("menuItemManagePlaylist");
                PlaylistForm form = app.Dialog<PlaylistForm>();
                SelectPlaylist(app, form, "Default");
                app.Click(RemoteApp.Field<Button>(form, "NewButton"));
                Enter(app, form, "Party");
                // The wait targets the server's list before the file is read, because the command
                // must arrive first.
                RemoteApp.WaitFor(() => server.PlaylistNames.Contains("Party"));
                Assert.Contains("pl_add@Party", server.Received);
                Assert.Contains("name=\"Party\"", PlaylistFile());
                SelectPlaylist(app, form, "Party");
                app.Close(form);
                RemoteApp.WaitFor(() => server.CurrentPlaylist == "Party" && app.Playlist().Length == 0);
                app.Invoke(() =>
                {
                    Assert.Equal("Party", app.Get<ImageLabel>("playlistLabel").Text);
                    Assert.Equal("Party", app.Get<ImageLabel>("libraryPlaylistLabel").Text);
                    // Choosing a new playlist leaves the library panel in front rather than Now
                    // Playing.
                    Assert.Same(app.Get<Panel>("libraryPanel"), app.Form.Controls[0]);
                });

                app.Menu("menuItemManagePlaylist");
                form = app.Dialog<PlaylistForm>();
                SelectPlaylist(app, form, "Party");
                app.Click(RemoteApp.Field<Button>(form, "RenameButton"));
                Enter(app, form, "Dance");
                RemoteApp.WaitFor(() => server.Received.Contains("pl_rename@Party@Dance"));
                // The renamed playlist stays selected, so Delete waits for it to be chosen anew.
                SelectPlaylist(app, form, "Default");
                SelectPlaylist(app, form, "Dance");
                app.Click(RemoteApp.Field<Button>(form, "DeleteButton"));
                // Delete asks for confirmation; Yes lets it go on to the server.
                app.MessageBox(DialogResult.Yes);
                RemoteApp.WaitFor(() => server.Received.Contains("pl_delete@Dance"));
                Assert.Equal(new[] { "Default" }, server.PlaylistNames);
                Assert.DoesNotContain("Dance", PlaylistFile());
                SelectPlaylist(app, form, "Default");
                app.Close(form);
                // Going back to Default brings its three tracks again, the same count
                // StartConnected waited for at the start.
                RemoteApp.WaitFor(() => server.Received.Contains("pl_select@Default") && app.Playlist().Length == 3);
            }
        }
    }
}
