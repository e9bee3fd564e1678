/*
 * Starts the remote, as its Main does, from different settings files and checks the first screen
 * and its menus. The saved server, port and options show in the text boxes and checked items, and
 * a missing file gives an empty server and port 4462. Refresh writes the local address and leaves
 * the progress bar hidden. Registration takes a key without changing the state or the file, and
 * About shows the demo and assembly version labels.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace TortavoRemote.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheConnectScreenWithTheSavedSettingsAndTheToolbarBelow()
        {
            // Loop and Shuffle are True and Marquee is False, so each option can be seen carried
            // into its menu item.
            RemoteApp.Files("Tortavo.xml", "<Config><Tortavo ServerName=\"127.0.0.1\" Port=\"4999\" RegCode=\"\" Loop=\"True\" Shuffle=\"True\" Marquee=\"False\" Connect=\"False\" /></Config>");
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Invoke(() =>
                {
                    Assert.Equal("127.0.0.1", app.Get<TextBox>("serverTextBox").Text);
                    Assert.Equal("4999", app.Get<TextBox>("portTextBox").Text);
                    Assert.False(app.Get<CheckBox>("checkBoxConnectOnStartup").Checked);
                    // Both the main and the Tools menu copies must show the saved option.
                    Assert.True(app.Get<MenuItem>("menuItemShuffle").Checked && app.Get<MenuItem>("menuItemToolsShuffle").Checked);
                    Assert.True(app.Get<MenuItem>("menuItemLoop").Checked && app.Get<MenuItem>("menuItemToolsLoop").Checked);
                    Assert.True(app.Get<MenuItem>("menuItemMarqueeOff").Checked);
                    Assert.Same(app.Get<Panel>("connectPanel"), app.Form.Controls[0]);
                    ToolBar toolBar = app.Get<ToolBar>("toolBar");
                    // The toolbar must sit below the connect panel and still fit inside the client
                    // area.
                    Assert.True(toolBar.Top >= app.Get<Panel>("connectPanel").Bottom);
                    Assert.True(toolBar.Bottom <= app.Form.ClientSize.Height);
                    Assert.True(app.Get<ToolBarButton>("buttonLibrary").Visible && app.Get<ToolBarButton>("buttonPlaylist").Visible);
                });
            }
        }

        [Fact]
        public void StartWithoutSettingsFileHasNoServerAndTheDefaultPort()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Invoke(() =>
                {
                    Assert.Equal("", app.Get<TextBox>("serverTextBox").Text);
                    // With no settings file, the port box shows 4462 and the server box stays
                    // empty.
                    Assert.Equal("4462", app.Get<TextBox>("portTextBox").Text);
                    Assert.True(app.Get<MenuItem>("menuItemMarqueeOn").Checked);
                });
            }
        }

        [Fact]
        public void RefreshShowsProgressThenTheLocalAddress()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.Start())
            {
                // The label is cleared first, so the wait below sees only text that the refresh
                // writes.
                app.Invoke(() => app.Get<Label>("localAddressLabel").Text = "");
                app.Click("refreshLink");
                // Both the cleared text and XXX.XXX.XXX.XXX are passed over; any other text counts
                // as the finished refresh.
                RemoteApp.WaitFor(() => app.Invoke(() => app.Get<Label>("localAddressLabel").Text != ""
                    && app.Get<Label>("localAddressLabel").Text != "XXX.XXX.XXX.XXX"));
                app.Invoke(() =>
                {
                    // The shown address must be the first address the DNS lookup gives for this
                    // host.
                    Assert.Equal(Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString(), app.Get<Label>("localAddressLabel").Text);
                    // At the end of a refresh, the bar is left at 40 and hidden.
                    Assert.Equal(40, app.Get<ProgressBar>("progressBar").Value);
                    Assert.False(app.Get<ProgressBar>("progressBar").Visible);
                });
            }
        }

        [Fact]
        public void RegistrationTakesAKeyButTheProgramStaysUnregistered()
        {
            RemoteApp.Files("Tortavo.xml", RemoteApp.Settings("127.0.0.1", "4462"));
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Menu("menuItemRegistration");
                app.Modal<InTheHand.Windows.Forms.RegistrationForm>(form =>
                {
                    // The key is typed into the dialog's first text box, and the form's Key must
                    // read it back.
                    form.Controls.OfType<TextBox>().First().Text = "ABCD-1234";
                    Assert.Equal("ABCD-1234", form.Key);
                });
                app.Invoke(() =>
                {
                    byte[] marker = app.Get<byte[]>("registeredMarker");
                    // Entering a key does not set registrationState to the marker text that the
                    // registered test sets by hand.
                    Assert.NotEqual(Encoding.ASCII.GetString(marker, 0, marker.Length), app.Get<string>("registrationState"));
                    Assert.True(app.Form.Visible);
                });
                // The typed key is not written into Tortavo.xml.
                Assert.DoesNotContain("ABCD-1234", File.ReadAllText(Path.Combine(RemoteApp.Dir, "Tortavo.xml")));
            }
        }

        [Fact]
        public void AboutShowsDemoVersionAndTheAssemblyVersion()
        {
            RemoteApp.Files();
            using (RemoteApp app = RemoteApp.Start())
            {
                app.Menu("menuItemAbout");
                app.Modal<AboutForm>(form =>
                {
                    Assert.NotNull(form.Controls.OfType<Label>().FirstOrDefault(l => l.Text == "Demo Version"));
                    Assert.NotNull(form.Controls.OfType<Label>().FirstOrDefault(l => l.Text == typeof(RemoteForm).Assembly.GetName().Version.ToString()));
                });
            }
        }
    }
}
