/*
 * Checks two rules without the window. ServerConfig takes each attribute of Tortavo.xml on its
 * own, so a missing or unreadable value falls back to its default while the rest are kept; Load
 * reports false when there is no file. SocketClient refuses an incoming file header whose name
 * holds a folder part, reports it through OnSocketError and writes nothing.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using App.Controls;
using Client.Networking;
using Xunit;

namespace TortavoRemote.Tests
{
    /// <summary>Rules the jobs rest on, tried without the window.</summary>
    public class RuleTests
    {
        [Fact]
        public void SettingsFallBackFieldByField()
        {
            // Port is missing, while Shuffle "maybe" and Marquee "off" are not booleans. The
            // asserts show each of these taking its own default (Port "", Shuffle false, Marquee
            // true) while ServerName and Loop keep the file's values.
            RemoteApp.Files("Tortavo.xml", "<Config><Tortavo ServerName=\"media-pc\" Shuffle=\"maybe\" Loop=\"True\" Marquee=\"off\" /></Config>");
            ServerConfig settings = new ServerConfig();
            Assert.Equal("media-pc", settings.ServerName);
            Assert.Equal("", settings.Port);
            Assert.False(settings.Shuffle);
            Assert.True(settings.Loop);
            Assert.True(settings.Marquee);
            Assert.False(settings.Connect);

            RemoteApp.Files();
            Assert.False(new ServerConfig().Load());
        }

        [Fact]
        public void AFileNameWithAFolderInItIsRefusedAndNothingIsWritten()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // SocketClient is reached by reflection, through its name in the remote's assembly.
            Type type = typeof(RemoteForm).Assembly.GetType("Client.Networking.SocketClient");
            object client = Activator.CreateInstance(type, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string error = null;
            ManualResetEvent failed = new ManualResetEvent(false);
            // Only the first error message is kept, and the event frees the wait below.
            type.GetEvent("OnSocketError").AddEventHandler(client, new SocketErrorHandler((s, e) => { error = error ?? e.Message; failed.Set(); }));
            type.GetMethod("Connect").Invoke(client, new object[] { listener.LocalEndpoint });
            type.GetMethod("StartReceive").Invoke(client, null);
            using (TcpClient server = listener.AcceptTcpClient())
            {
                // The header's fields are separated by @ and end with a carriage return; the name
                // points one folder above the receive folder.
                byte[] header = Encoding.ASCII.GetBytes("incomingheader@4@..\\escaped.txt\r");
                server.GetStream().Write(header, 0, header.Length);
                Assert.True(failed.WaitOne(5000));
            }
            listener.Stop();
            Assert.Contains("Invalid file name", error);
            // The parent of the test folder is checked, because that is where ..\ would have put
            // the file.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(RemoteApp.Dir), "escaped.txt")));
        }
    }
}
