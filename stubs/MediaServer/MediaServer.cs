// Stand-in for the media server on the PC, a host program that can't be had here. It listens on
// 127.0.0.1, speaks the remote's wire protocol (commands and answers end in "\r", fields are joined
// with "@"), prints every command it receives and answers from its own state: its playlists, the row
// playing, the tracks started, mute, volume, shuffle and loop. Its media come from catalogue.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace MediaServer
{
    public class Server
    {
        private class Media
        {
            public string Title;
            public int Duration;
        }

        private readonly string folder;
        private readonly XmlDocument catalogue = new XmlDocument();
        private readonly Dictionary<string, Media> media = new Dictionary<string, Media>();
        private readonly List<string> playlistNames = new List<string>();
        private readonly Dictionary<string, List<Media>> playlists = new Dictionary<string, List<Media>>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly Random random = new Random();
        private TcpListener listener;
        private string current;
        private int row = -1;
        private int started;
        private bool mute, shuffle, loop;
        private int volume = 50;

        /// <summary>Every command received, in order.</summary>
        public readonly List<string> Received = new List<string>();

        /// <summary>Reads the catalogue; the library files and playlist.xml are written into folder.</summary>
        public Server(string catalogueFile, string folder)
        {
            this.folder = folder;
            catalogue.Load(catalogueFile);
            foreach (XmlElement e in catalogue.SelectNodes("//track|//video|//radio"))
                media[e.GetAttribute("id")] = new Media { Title = e.GetAttribute("name"), Duration = int.Parse(e.GetAttribute("duration")) };
            foreach (XmlElement list in catalogue.SelectNodes("/catalogue/playlist"))
            {
                string name = list.GetAttribute("name");
                playlistNames.Add(name);
                playlists[name] = list.SelectNodes("entry").Cast<XmlElement>().Select(e => media[e.GetAttribute("id")]).ToList();
            }
            current = playlistNames[0];
        }

        public string CurrentPlaylist
        {
            get { lock (this) return current; }
        }

        /// <summary>The titles of the current playlist.</summary>
        public List<string> Titles
        {
            get { lock (this) return playlists[current].Select(m => m.Title).ToList(); }
        }

        public List<string> PlaylistNames
        {
            get { lock (this) return new List<string>(playlistNames); }
        }

        /// <summary>Listens on 127.0.0.1 at the port (0: any free one) and returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        lock (clients) clients.Add(client);
                        Thread serve = new Thread(() => Serve(client));
                        serve.IsBackground = true;
                        serve.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) clients.ForEach(c => c.Close());
        }

        private void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[4096];
            string file = null;
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        if (buffer[i] == '\r')
                        {
                            Handle(line.ToString(), stream, ref file);
                            line.Length = 0;
                        }
                        else
                        {
                            line.Append((char)buffer[i]);
                        }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            client.Close();
        }

        private void Handle(string command, NetworkStream stream, ref string file)
        {
            Console.WriteLine(command);
            string[] f = command.Split('@');
            string arg = f.Length > 1 ? f[1] : "";
            lock (this)
            {
                Received.Add(command);
                List<Media> list = playlists[current];
                int i;
                switch (f[0])
                {
                    case "connect-syncplaylist":
                    case "syncplaylist":
                        Sync(stream);
                        break;
                    case "add":
                        if (media.ContainsKey(arg)) list.Add(media[arg]);
                        else Send(stream, "pl_reset");
                        break;
                    case "remove":
                        if (int.TryParse(arg, out i) && i >= 0 && i < list.Count)
                        {
                            list.RemoveAt(i);
                            if (row >= i) row--;
                        }
                        else Send(stream, "pl_reset");
                        break;
                    case "up":
                        if (int.TryParse(arg, out i) && i >= 1 && i < list.Count) Swap(list, i - 1);
                        else Send(stream, "pl_reset");
                        break;
                    case "down":
                        if (int.TryParse(arg, out i) && i >= 0 && i < list.Count - 1) Swap(list, i);
                        else Send(stream, "pl_reset");
                        break;
                    case "removeall":
                        list.Clear();
                        row = -1;
                        break;
                    case "playNow":
                        Play(stream, list, int.TryParse(arg, out i) ? i : -1);
                        break;
                    case "next":
                        if (shuffle && list.Count > 1)
                        {
                            do i = random.Next(list.Count); while (i == row);
                        }
                        else
                        {
                            i = row + 1;
                            if (i >= list.Count && loop) i = 0;
                        }
                        Play(stream, list, i);
                        break;
                    case "prev":
                        i = row - 1;
                        if (i < 0 && loop) i = list.Count - 1;
                        Play(stream, list, i);
                        break;
                    case "pause":
                        Send(stream, "playstate@wmppsPaused");
                        break;
                    case "stop":
                        Send(stream, "playstate@wmppsStopped");
                        break;
                    case "resume":
                        if (row >= 0 && row < list.Count) Send(stream, "playstate@wmppsPlaying@" + list[row].Duration + "@" + list[row].Title);
                        break;
                    case "mute":
                        mute = !mute;
                        Send(stream, "mute@" + mute);
                        break;
                    case "volume":
                        int.TryParse(arg, out volume);
                        break;
                    case "shuffle":
                        shuffle = arg == "True";
                        break;
                    case "loop":
                        loop = arg == "True";
                        break;
                    case "createlibrary":
                        WriteLibrary(stream);
                        break;
                    case "pl_select":
                        if (playlists.ContainsKey(arg))
                        {
                            current = arg;
                            row = -1;
                            Sync(stream);
                        }
                        break;
                    case "pl_add":
                        if (!playlists.ContainsKey(arg))
                        {
                            playlistNames.Add(arg);
                            playlists[arg] = new List<Media>();
                        }
                        break;
                    case "pl_rename":
                        if (f.Length > 2 && playlists.ContainsKey(arg) && !playlists.ContainsKey(f[2]))
                        {
                            playlistNames[playlistNames.IndexOf(arg)] = f[2];
                            playlists[f[2]] = playlists[arg];
                            playlists.Remove(arg);
                            if (current == arg) current = f[2];
                        }
                        break;
                    case "pl_delete":
                        if (playlists.Remove(arg))
                        {
                            playlistNames.Remove(arg);
                            if (playlistNames.Count == 0)
                            {
                                playlistNames.Add(arg);
                                playlists[arg] = new List<Media>();
                            }
                            if (current == arg)
                            {
                                current = playlistNames[0];
                                row = -1;
                            }
                        }
                        break;
                    case "sendfileheader":
                        if (arg == "playlist.xml") WritePlaylists();
                        string path = Path.Combine(folder, arg);
                        if (Path.GetFileName(arg) == arg && File.Exists(path))
                        {
                            file = path;
                            Send(stream, "incomingheader@" + new FileInfo(path).Length + "@" + arg);
                        }
                        break;
                    case "sendfile":
                        if (file != null)
                        {
                            byte[] bytes = File.ReadAllBytes(file);
                            stream.Write(bytes, 0, bytes.Length);
                            file = null;
                        }
                        break;
                }
            }
        }

        private static void Swap(List<Media> list, int i)
        {
            Media m = list[i];
            list[i] = list[i + 1];
            list[i + 1] = m;
        }

        private void Play(NetworkStream stream, List<Media> list, int i)
        {
            if (i < 0 || i >= list.Count)
            {
                Send(stream, "pl_reset");
                return;
            }
            row = i;
            started++;
            Send(stream, "playstate@wmppsPlaying@" + list[i].Duration + "@" + list[i].Title, "currentMedia1@" + i + "@" + started);
        }

        private void Sync(NetworkStream stream)
        {
            Send(stream, "sendPlaylist-syncPlaylist", "syncPlaylist@" + current);
            Send(stream, playlists[current].Select(m => "add@" + m.Title).ToArray());
        }

        private static void Send(NetworkStream stream, params string[] lines)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(lines.Select(l => l + "\r")));
            stream.Write(bytes, 0, bytes.Length);
        }

        private void WritePlaylists()
        {
            using (XmlTextWriter w = Writer("playlist.xml"))
            {
                w.WriteStartElement("playlists");
                foreach (string name in playlistNames)
                {
                    w.WriteStartElement("playlist");
                    w.WriteAttributeString("name", name);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes music.xml (artist / album / track), video.xml and radio.xml from the catalogue: each
        /// element with its id first and its name (n) second, one element a line.
        /// </summary>
        private void WriteLibrary(NetworkStream stream)
        {
            XmlNodeList artists = catalogue.SelectNodes("/catalogue/artist");
            using (XmlTextWriter w = Writer("music.xml"))
            {
                w.WriteStartElement("music");
                w.WriteAttributeString("count", artists.Count.ToString());
                for (int a = 0; a < artists.Count; a++)
                {
                    WriteEntry(w, (XmlElement)artists[a], "artist", (a + 1).ToString());
                    Send(stream, "percent@" + (a + 1) * 100 / (artists.Count + 2));
                }
                w.WriteEndElement();
            }
            foreach (string kind in new[] { "video", "radio" })
            {
                XmlNodeList entries = catalogue.SelectNodes("/catalogue/" + kind);
                using (XmlTextWriter w = Writer(kind + ".xml"))
                {
                    w.WriteStartElement(kind);
                    w.WriteAttributeString("count", entries.Count.ToString());
                    foreach (XmlElement e in entries) WriteEntry(w, e, "item", e.GetAttribute("id"));
                    w.WriteEndElement();
                }
            }
            Send(stream, "percent@100", "librarycomplete");
        }

        private static void WriteEntry(XmlTextWriter w, XmlElement source, string element, string id)
        {
            w.WriteStartElement(element);
            w.WriteAttributeString("id", id);
            w.WriteAttributeString("n", source.GetAttribute("name"));
            int child = 0;
            foreach (XmlElement e in source.ChildNodes.OfType<XmlElement>())
                WriteEntry(w, e, e.Name, e.HasAttribute("id") ? e.GetAttribute("id") : (++child).ToString());
            w.WriteEndElement();
        }

        private XmlTextWriter Writer(string name)
        {
            XmlTextWriter w = new XmlTextWriter(Path.Combine(folder, name), new UTF8Encoding(false));
            w.Formatting = Formatting.Indented;
            w.WriteStartDocument();
            return w;
        }

        /// <summary>MediaServer.exe [port]: serves on 127.0.0.1 at the port (4462 by default).</summary>
        public static void Main(string[] args)
        {
            string folder = Path.GetDirectoryName(typeof(Server).Assembly.Location);
            Server server = new Server(Path.Combine(folder, "catalogue.xml"), folder);
            int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 4462);
            Console.WriteLine("media-server stand-in listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
