/*
 * Drives a handheld remote for a media server: it opens TCP connections through SocketClient,
 * sends '@'-separated text commands, and turns each '\r'-terminated reply into UI changes.
 * Start-up happens in two steps. The constructor builds bare controls and shows a splash. A worker
 * thread then waits one second and invokes OnDelayedInit on the UI thread, which lays everything
 * out and calls InitializeControls to load settings and possibly connect. Socket callbacks reach
 * the UI through UiDispatcher posts or Invoke, and each received line goes into the hidden
 * messageList, whose selection handler parses it. Library trees are read from music.xml, video.xml
 * and radio.xml beside the executable.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Xml;
using Client.Logging;
using Client.Networking;


namespace App.Controls
{

    public class RemoteForm : System.Windows.Forms.Form
    {
        private const int MaxConnections = 10;
        public static ManualResetEvent readyEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set by a press on the position slider or its track and cleared on release. While it is
        /// true, mouse moves resize pictureBoxSlider to follow the pointer.
        /// </summary>
        private bool sliderDragging = false;
        /// <summary>
        /// Letter slot where the last alphabet jump started. JumpToLetter moves it forward on
        /// repeated taps of the same letter group, so each tap starts one letter later, and resets
        /// it to the group's start when a different group is tapped.
        /// </summary>
        private int letterCursor = 0;
        /// <summary>
        /// Set from a playstate line. When the state is playing, the position is reset to 0 and the
        /// duration is taken from the line's second argument.
        /// </summary>
        private double playPosition;
        private double playDuration;
        /// <summary>
        /// Name of the XML attribute that LibraryTree_AfterSelect reads for each album's display
        /// text when it expands an artist node.
        /// </summary>
        private string titleAttribute = "n";
        /// <summary>
        /// These three arrays have 27 slots each, filled by SetLetterIndex. Slot n+1 holds the
        /// child position of the first entry under that category's root whose name starts with the
        /// n-th letter (a is slot 1, z is slot 26), and 0 means no position is recorded.
        /// JumpToLetter reads them to pick the node to select.
        /// </summary>
        private int[] musicLetterIndex;
        private int[] videoLetterIndex;
        private int[] radioLetterIndex;
        private int spareCounter = 0;
        /// <summary>
        /// Gate for the recursive add in AddNodeToPlaylist. It is cleared when a demo item is met
        /// or a send fails, and from then on the remaining leaves of the same add skip sending. The
        /// Add button handler sets it back to true after each folder add.
        /// </summary>
        private bool addAllowed = true;
        /// <summary>
        /// Bytes handed to the registration check and to the registration and About dialogs.
        /// </summary>
        private byte[] registrationData = new byte[]{};
        private InTheHand.Windows.Forms.RegistrationForm registrationForm;
        /// <summary>
        /// CheckNag shows the first text while unregistered. The second text is shown when a demo
        /// video or radio item is added.
        /// </summary>
        public string nagMessage = "This product is not registered. To avoid seeing the nag screen in the future, register the application with Handango or PocketGear. Press OK to continue.";
        public string radioNagMessage = "This product is not registered. If you would like to add Radio or Video to your playlist, register the application with Handango or PocketGear. Press OK to continue.";
        /// <summary>
        /// Created in InitializeControls. Socket callbacks call PostCall with an ArgsHandler and an
        /// object array, so handlers such as OnConnected run on the form's thread rather than the
        /// socket's.
        /// </summary>
        private UiDispatcher uiDispatcher;
        /// <summary>
        /// Created on first use in ManagePlaylist_Click and kept for later dialogs. Dispose
        /// releases it because it is not a child control of this form.
        /// </summary>
        private PlaylistForm playlistForm;
        /// <summary>
        /// Event accessors over the lineReceived field, synchronized on the instance.
        /// Socket_Receive raises the field directly through base.Invoke, not through this event.
        /// </summary>
        private event EventHandler LineReceived
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { lineReceived = (EventHandler)Delegate.Combine(lineReceived, value); }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { lineReceived = (EventHandler)Delegate.Remove(lineReceived, value); }
        }
        /// <summary>
        /// Same pattern for delayedInit. The constructor subscribes OnDelayedInit to it, and
        /// DelayedStart invokes it once on the UI thread.
        /// </summary>
        private event EventHandler DelayedInit
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { delayedInit = (EventHandler)Delegate.Combine(delayedInit, value); }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { delayedInit = (EventHandler)Delegate.Remove(delayedInit, value); }
        }
        private System.EventHandler lineReceived;
        private System.EventHandler delayedInit;
        /// <summary>
        /// Ten connection slots, each null until GetAvailableSocket creates a client. A slot's
        /// index is also stored as the client's Port and written into the first column of
        /// connectionList, which is how SendCommand and Disconnect_Click find live sockets.
        /// </summary>
        private SocketClient[] sockets;
        /// <summary>
        /// Progress throttling shared by the three library loaders. The load label is redrawn only
        /// when the percentage reaches nextProgressStep, which then moves 5 points past it.
        /// Resetting it to -1 makes the first entry always redraw.
        /// </summary>
        private int nextProgressStep = -1;
        private int progressPercent = 0;
        private System.Text.StringBuilder scratchText = new System.Text.StringBuilder();
        /// <summary>
        /// Characters of the line now being received. Socket_Receive replaces it after each '\r'.
        /// Text after the last '\r' of a chunk stays here and is joined with the next chunk.
        /// </summary>
        private System.Text.StringBuilder lineBuffer = new System.Text.StringBuilder();
        /// <summary>
        /// Registration key read from settings and written back by SaveSettings. SaveSettings calls
        /// ToString on it, so start-up keeps it non-null.
        /// </summary>
        private string registrationCode = "";
        /// <summary>
        /// Reader shared by the three library loaders. Each one opens it on its own file and closes
        /// and nulls it in its finally block, so only one load can use it at a time.
        /// </summary>
        private XmlTextReader libraryReader;
        /// <summary>
        /// Its ASCII string is what registrationState holds after a passing registration check.
        /// Features compare registrationState with that string to decide whether they are unlocked.
        /// </summary>
        private byte[] registeredMarker = new byte[] {114,101,103,105};
        /// <summary>
        /// Stored options. LoadSettings creates this object and copies its values into the
        /// controls; SaveSettings copies the controls back before saving.
        /// </summary>
        private ServerConfig settings;
        /// <summary>
        /// Equals the ASCII string of registeredMarker only when registered. Otherwise it stays
        /// null unless Registration_Click sets a different string. It is also sent with the
        /// playlist sync commands and passed to PlaylistForm.
        /// </summary>
        private string registrationState;

        /// <summary>
        /// Computed by UpdatePlaylistControls from the selected row and the loop setting. They
        /// decide whether the next and previous buttons show pressed images and send commands.
        /// </summary>
        private bool canNext = false;
        private bool canPrev = false;
        /// <summary>
        /// True between a press and a release on the volume bar. During that time, mouse moves
        /// resize pictureBoxVolume.
        /// </summary>
        private bool volumeDragging = false;
        /// <summary>
        /// True while the playlist has a selected row. Play, pause and stop react only then.
        /// </summary>
        private bool hasSelection = false;
        /// <summary>
        /// Button order matters because ToolBar_ButtonClick switches on a button's index: 0 and 1
        /// are the connection indicators, 2 library, 3 now playing, 4 playlist, 5 separator, 6 to 8
        /// move up, move down and delete, 9 alphabet, and 10 a hidden button.
        /// </summary>
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.ToolBarButton buttonMoveUp;
        private System.Windows.Forms.ToolBarButton buttonMoveDown;
        private System.Windows.Forms.ToolBarButton buttonDelete;
        private System.Windows.Forms.ImageList toolBarImages;
        private System.Windows.Forms.ToolBarButton buttonLibrary;
        private System.Windows.Forms.ToolBarButton buttonNowPlaying;
        private System.Windows.Forms.ImageList playImages;
        private System.Windows.Forms.ImageList controlImages;
        private System.Windows.Forms.ImageList addToImages;
        private System.Windows.Forms.ContextMenu playlistMenu;
        private System.Windows.Forms.ToolBarButton buttonSeparator;
        private System.Windows.Forms.ToolBarButton buttonConnected;
        private System.Windows.Forms.ListBox playlistBox;
        private System.Windows.Forms.PictureBox pictureBoxPause;
        /// <summary>
        /// Scrolling title display in the control strip. It is created in ShowSplash and its text
        /// is set from playstate lines.
        /// </summary>
        private ScrollingLabel marqueeLabel;
        private System.Windows.Forms.PictureBox pictureBoxMute;
        private System.Windows.Forms.PictureBox pictureBoxVolume;
        private System.Windows.Forms.PictureBox pictureBoxNext;
        private System.Windows.Forms.PictureBox pictureBoxPrev;
        private System.Windows.Forms.PictureBox pictureBoxVolumeBase;
        private System.Windows.Forms.PictureBox pictureBoxStop;
        private System.Windows.Forms.PictureBox pictureBoxPlay;
        private System.Windows.Forms.PictureBox pictureBoxBackground;
        private System.Windows.Forms.Panel debugPanel;
        /// <summary>
        /// Kept hidden. It holds the last received line, and selecting that line is what makes
        /// MessageList_SelectedIndexChanged parse it.
        /// </summary>
        private System.Windows.Forms.ListBox messageList;
        private System.Windows.Forms.TextBox debugTextBox;
        private System.Windows.Forms.Panel libraryPanel;
        private System.Windows.Forms.Panel nowPlayingPanel;
        private System.Windows.Forms.ToolBarButton buttonHidden;
        private System.Windows.Forms.ImageList dropDownImages;
        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.TreeView libraryTree;
        private System.Windows.Forms.PictureBox pictureBoxAddTo;
        private System.Windows.Forms.ContextMenu playlistSelectMenu;
        private System.Windows.Forms.MenuItem menuItemManagePlaylist;
        private System.Windows.Forms.MenuItem menuItemNowPlaying;
        private System.Windows.Forms.MenuItem menuItemAddMusic;
        private System.Windows.Forms.MenuItem menuItemSeparator;
        private System.Windows.Forms.MenuItem menuItemRefresh;
        private System.Windows.Forms.MenuItem menuItemClearAll;
        /// <summary>
        /// Hidden list of open connections showing socket index, remote end point and connection
        /// type. It doubles as the registry that SendCommand walks to reach control sockets.
        /// </summary>
        private System.Windows.Forms.ListView connectionList;
        private System.Windows.Forms.ColumnHeader columnRefNo;
        private System.Windows.Forms.ColumnHeader columnRemoteEnd;
        private System.Windows.Forms.ColumnHeader columnType;
        private System.Windows.Forms.Panel alphabetPanel;
        private System.Windows.Forms.PictureBox pictureBoxAb;
        private System.Windows.Forms.PictureBox pictureBoxCde;
        private System.Windows.Forms.PictureBox pictureBoxFgh;
        private System.Windows.Forms.PictureBox pictureBoxIjk;
        private System.Windows.Forms.PictureBox pictureBoxLmn;
        private System.Windows.Forms.PictureBox pictureBoxOpq;
        private System.Windows.Forms.PictureBox pictureBoxRst;
        private System.Windows.Forms.PictureBox pictureBoxUvw;
        private System.Windows.Forms.PictureBox pictureBoxXyz;
        private System.Windows.Forms.ContextMenu alphabetMenu;
        private System.Windows.Forms.MenuItem menuItemShowAlphabet;
        private System.Windows.Forms.MenuItem menuItemHideAlphabet;
        private System.Windows.Forms.ToolBarButton buttonAlphabet;
        /// <summary>
        /// Created only in ShowSplash. It sits on the connect panel and is shown during
        /// RefreshAddress_Click.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Panel splashPanel;
        private System.Windows.Forms.PictureBox pictureBoxSplash;
        /// <summary>
        /// Soft input panel. It is enabled while the server or port box has focus and disabled on
        /// toolbar clicks.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel2;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.ToolBarButton buttonPlaylist;

        /// <summary>
        /// Tick counts taken in the constructor and at the end of InitializeControls.
        /// </summary>
        int startTicks = 0;
        int readyTicks = 0;
        int startupTicks = 0;
        private ImageLabel playlistLabel;
        private ImageLabel libraryPlaylistLabel;
        private ImageLabel refreshLink;
        private System.Windows.Forms.MenuItem menuItemTools;
        private System.Windows.Forms.MenuItem menuItemShuffle;
        private System.Windows.Forms.MenuItem menuItemLoop;
        private System.Windows.Forms.MenuItem menuItemPlaylistMode;
        private System.Windows.Forms.MenuItem menuItemToolsLoop;
        private System.Windows.Forms.MenuItem menuItemToolsShuffle;
        private System.Windows.Forms.MenuItem menuItemToolsPlaylist;
        private System.Windows.Forms.PictureBox pictureBoxCreateBackground;
        private System.Windows.Forms.PictureBox pictureBoxLoadBackground;
        private System.Windows.Forms.PictureBox pictureBoxLoad;
        private System.Windows.Forms.PictureBox pictureBoxCreate;
        private System.Windows.Forms.MenuItem menuItemReloadLibrary;
        private System.Windows.Forms.MenuItem menuItemCreateLibrary;
        private System.Windows.Forms.Label createStatusLabel;
        private System.Windows.Forms.Label loadStatusLabel;
        private System.Windows.Forms.Panel createPanel;
        private System.Windows.Forms.Panel loadPanel;
        private System.Windows.Forms.ImageList libraryButtonImages;
        private System.Windows.Forms.MenuItem menuItemLibrary;
        private System.Windows.Forms.MenuItem menuItemEmpty;
        private System.Windows.Forms.MenuItem menuItemDesktop;
        private System.Windows.Forms.MenuItem menuItemMarquee;
        private System.Windows.Forms.MenuItem menuItemMarqueeOn;
        private System.Windows.Forms.MenuItem menuItemMarqueeOff;
        private System.Windows.Forms.MenuItem menuItemFullScreen;
        private System.Windows.Forms.Panel connectPanel;
        private System.Windows.Forms.Label localAddressLabel;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.PictureBox pictureBoxSyncBackground;
        private System.Windows.Forms.PictureBox pictureBoxConnect;
        private System.Windows.Forms.PictureBox pictureBoxDisconnect;
        private System.Windows.Forms.MenuItem menuItemRegistration;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.CheckBox checkBoxConnectOnStartup;
        private System.Windows.Forms.ImageList connectImages;
        private System.Windows.Forms.ImageList disconnectImages;
        private System.Windows.Forms.PictureBox pictureBoxSlider;
        private System.Windows.Forms.PictureBox pictureBoxSliderBackground;
        private System.Windows.Forms.PictureBox pictureBoxArt;
        private System.Windows.Forms.ToolBarButton buttonDisconnected;


        /// <summary>
        /// Records the start tick, builds and shows the splash, then hands the rest of start-up to
        /// a worker thread so the constructor can return while the splash is up.
        /// </summary>
        public RemoteForm()
        {
            startTicks = Environment.TickCount;

            // ShowSplash has to run first because it creates every control object that
            // OnDelayedInit and InitializeControls configure later.
            ShowSplash();
            delayedInit += new System.EventHandler(this.OnDelayedInit);
            // The thread only waits and marshals back; OnDelayedInit itself runs on the UI thread.
            Thread starter = new Thread(new ThreadStart(DelayedStart));
            starter.Start();
        }

        /// <summary>
        /// Worker-thread body. It waits one second, then Invoke runs the delayedInit delegate on
        /// the thread that owns the form and blocks until it returns, because the controls may only
        /// be touched from that thread.
        /// </summary>
        private void DelayedStart()
        {
            System.Threading.Thread.Sleep(1000);
            base.Invoke(delayedInit);
        }

        private void InitializeAll()
        {
            InitializeComponent();
            InitializeControls();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the playlist dialog is disposed here. Controls parented to the form are
            // released by the base class.
            if( disposing && playlistForm != null )
            {
                playlistForm.Dispose();
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteForm));
            this.playlistMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemRefresh = new System.Windows.Forms.MenuItem();
            this.menuItemClearAll = new System.Windows.Forms.MenuItem();
            this.menuItemPlaylistMode = new System.Windows.Forms.MenuItem();
            this.menuItemShuffle = new System.Windows.Forms.MenuItem();
            this.menuItemLoop = new System.Windows.Forms.MenuItem();
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.buttonDisconnected = new System.Windows.Forms.ToolBarButton();
            this.buttonConnected = new System.Windows.Forms.ToolBarButton();
            this.buttonLibrary = new System.Windows.Forms.ToolBarButton();
            this.buttonNowPlaying = new System.Windows.Forms.ToolBarButton();
            this.buttonPlaylist = new System.Windows.Forms.ToolBarButton();
            this.buttonSeparator = new System.Windows.Forms.ToolBarButton();
            this.buttonMoveUp = new System.Windows.Forms.ToolBarButton();
            this.buttonMoveDown = new System.Windows.Forms.ToolBarButton();
            this.buttonDelete = new System.Windows.Forms.ToolBarButton();
            this.buttonAlphabet = new System.Windows.Forms.ToolBarButton();
            this.alphabetMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemHideAlphabet = new System.Windows.Forms.MenuItem();
            this.menuItemShowAlphabet = new System.Windows.Forms.MenuItem();
            this.buttonHidden = new System.Windows.Forms.ToolBarButton();
            this.toolBarImages = new System.Windows.Forms.ImageList();
            this.menuItemCreateLibrary = new System.Windows.Forms.MenuItem();
            this.menuItemReloadLibrary = new System.Windows.Forms.MenuItem();
            this.playImages = new System.Windows.Forms.ImageList();
            this.controlImages = new System.Windows.Forms.ImageList();
            this.addToImages = new System.Windows.Forms.ImageList();
            this.libraryPanel = new System.Windows.Forms.Panel();
            this.alphabetPanel = new System.Windows.Forms.Panel();
            this.pictureBoxXyz = new System.Windows.Forms.PictureBox();
            this.pictureBoxUvw = new System.Windows.Forms.PictureBox();
            this.pictureBoxRst = new System.Windows.Forms.PictureBox();
            this.pictureBoxOpq = new System.Windows.Forms.PictureBox();
            this.pictureBoxLmn = new System.Windows.Forms.PictureBox();
            this.pictureBoxIjk = new System.Windows.Forms.PictureBox();
            this.pictureBoxFgh = new System.Windows.Forms.PictureBox();
            this.pictureBoxCde = new System.Windows.Forms.PictureBox();
            this.pictureBoxAb = new System.Windows.Forms.PictureBox();
            this.loadPanel = new System.Windows.Forms.Panel();
            this.loadStatusLabel = new System.Windows.Forms.Label();
            this.pictureBoxLoad = new System.Windows.Forms.PictureBox();
            this.pictureBoxLoadBackground = new System.Windows.Forms.PictureBox();
            this.createPanel = new System.Windows.Forms.Panel();
            this.createStatusLabel = new System.Windows.Forms.Label();
            this.pictureBoxCreate = new System.Windows.Forms.PictureBox();
            this.pictureBoxCreateBackground = new System.Windows.Forms.PictureBox();
            this.connectPanel = new System.Windows.Forms.Panel();
            this.checkBoxConnectOnStartup = new System.Windows.Forms.CheckBox();
            this.localAddressLabel = new System.Windows.Forms.Label();
            this.pictureBoxConnect = new System.Windows.Forms.PictureBox();
            this.pictureBoxDisconnect = new System.Windows.Forms.PictureBox();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.pictureBoxSyncBackground = new System.Windows.Forms.PictureBox();
            this.libraryTree = new System.Windows.Forms.TreeView();
            this.pictureBoxAddTo = new System.Windows.Forms.PictureBox();
            this.nowPlayingPanel = new System.Windows.Forms.Panel();
            this.controlPanel = new System.Windows.Forms.Panel();
            this.pictureBoxSlider = new System.Windows.Forms.PictureBox();
            this.pictureBoxSliderBackground = new System.Windows.Forms.PictureBox();
            this.pictureBoxPause = new System.Windows.Forms.PictureBox();
            this.pictureBoxMute = new System.Windows.Forms.PictureBox();
            this.pictureBoxVolume = new System.Windows.Forms.PictureBox();
            this.pictureBoxNext = new System.Windows.Forms.PictureBox();
            this.pictureBoxPrev = new System.Windows.Forms.PictureBox();
            this.pictureBoxVolumeBase = new System.Windows.Forms.PictureBox();
            this.pictureBoxStop = new System.Windows.Forms.PictureBox();
            this.pictureBoxPlay = new System.Windows.Forms.PictureBox();
            this.pictureBoxBackground = new System.Windows.Forms.PictureBox();
            this.playlistBox = new System.Windows.Forms.ListBox();
            this.debugPanel = new System.Windows.Forms.Panel();
            this.pictureBoxArt = new System.Windows.Forms.PictureBox();
            this.connectionList = new System.Windows.Forms.ListView();
            this.columnRefNo = new System.Windows.Forms.ColumnHeader();
            this.columnRemoteEnd = new System.Windows.Forms.ColumnHeader();
            this.columnType = new System.Windows.Forms.ColumnHeader();
            this.messageList = new System.Windows.Forms.ListBox();
            this.debugTextBox = new System.Windows.Forms.TextBox();
            this.dropDownImages = new System.Windows.Forms.ImageList();
            this.playlistSelectMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemManagePlaylist = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemAddMusic = new System.Windows.Forms.MenuItem();
            this.menuItemNowPlaying = new System.Windows.Forms.MenuItem();
            this.splashPanel = new System.Windows.Forms.Panel();
            this.pictureBoxSplash = new System.Windows.Forms.PictureBox();
            this.inputPanel2 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemTools = new System.Windows.Forms.MenuItem();
            this.menuItemToolsPlaylist = new System.Windows.Forms.MenuItem();
            this.menuItemToolsShuffle = new System.Windows.Forms.MenuItem();
            this.menuItemToolsLoop = new System.Windows.Forms.MenuItem();
            this.menuItemMarquee = new System.Windows.Forms.MenuItem();
            this.menuItemMarqueeOn = new System.Windows.Forms.MenuItem();
            this.menuItemMarqueeOff = new System.Windows.Forms.MenuItem();
            this.menuItemLibrary = new System.Windows.Forms.MenuItem();
            this.menuItemDesktop = new System.Windows.Forms.MenuItem();
            this.menuItemFullScreen = new System.Windows.Forms.MenuItem();
            this.menuItemRegistration = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.libraryButtonImages = new System.Windows.Forms.ImageList();
            this.menuItemEmpty = new System.Windows.Forms.MenuItem();
            this.connectImages = new System.Windows.Forms.ImageList();
            this.disconnectImages = new System.Windows.Forms.ImageList();
            this.playlistMenu.MenuItems.Add(this.menuItemRefresh);
            this.playlistMenu.MenuItems.Add(this.menuItemClearAll);
            this.playlistMenu.MenuItems.Add(this.menuItemPlaylistMode);
            // 
            // menuItemRefresh
            // 
            this.menuItemRefresh.Text = "Refresh";
            this.menuItemRefresh.Click += new System.EventHandler(this.Refresh_Click);
            // 
            // menuItemClearAll
            // 
            this.menuItemClearAll.Text = "Clear (All)";
            this.menuItemClearAll.Click += new System.EventHandler(this.ClearAll_Click);
            // 
            // menuItemPlaylistMode
            // 
            this.menuItemPlaylistMode.MenuItems.Add(this.menuItemShuffle);
            this.menuItemPlaylistMode.MenuItems.Add(this.menuItemLoop);
            this.menuItemPlaylistMode.Text = "Playlist Mode";
            // 
            // menuItemShuffle
            // 
            this.menuItemShuffle.Enabled = false;
            this.menuItemShuffle.Text = "Shuffle";
            this.menuItemShuffle.Click += new System.EventHandler(this.Shuffle_Click);
            // 
            // menuItemLoop
            // 
            this.menuItemLoop.Enabled = false;
            this.menuItemLoop.Text = "Loop";
            this.menuItemLoop.Click += new System.EventHandler(this.Loop_Click);
            // 
            // toolBar
            // 
            this.toolBar.Buttons.Add(this.buttonDisconnected);
            this.toolBar.Buttons.Add(this.buttonConnected);
            this.toolBar.Buttons.Add(this.buttonLibrary);
            this.toolBar.Buttons.Add(this.buttonNowPlaying);
            this.toolBar.Buttons.Add(this.buttonPlaylist);
            this.toolBar.Buttons.Add(this.buttonSeparator);
            this.toolBar.Buttons.Add(this.buttonMoveUp);
            this.toolBar.Buttons.Add(this.buttonMoveDown);
            this.toolBar.Buttons.Add(this.buttonDelete);
            this.toolBar.Buttons.Add(this.buttonAlphabet);
            this.toolBar.Buttons.Add(this.buttonHidden);
            this.toolBar.ImageList = this.toolBarImages;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBar_ButtonClick);
            // 
            // buttonDisconnected
            // 
            this.buttonDisconnected.ImageIndex = 6;
            // 
            // buttonConnected
            // 
            this.buttonConnected.ImageIndex = 5;
            this.buttonConnected.Visible = false;
            // 
            // buttonLibrary
            // 
            this.buttonLibrary.ImageIndex = 0;
            // 
            // buttonNowPlaying
            // 
            this.buttonNowPlaying.ImageIndex = 1;
            // 
            // buttonPlaylist
            // 
            this.buttonPlaylist.ImageIndex = 8;
            // 
            // buttonSeparator
            // 
            this.buttonSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.ImageIndex = 2;
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.ImageIndex = 3;
            // 
            // buttonDelete
            // 
            this.buttonDelete.ImageIndex = 4;
            // 
            // buttonAlphabet
            // 
            this.buttonAlphabet.DropDownMenu = this.alphabetMenu;
            this.buttonAlphabet.ImageIndex = 7;
            this.buttonAlphabet.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // alphabetMenu
            // 
            this.alphabetMenu.MenuItems.Add(this.menuItemHideAlphabet);
            this.alphabetMenu.MenuItems.Add(this.menuItemShowAlphabet);
            // 
            // menuItemHideAlphabet
            // 
            this.menuItemHideAlphabet.Text = "Hide Alphabet";
            this.menuItemHideAlphabet.Click += new System.EventHandler(this.HideAlphabet_Click);
            // 
            // menuItemShowAlphabet
            // 
            this.menuItemShowAlphabet.Text = "Show Alphabet";
            this.menuItemShowAlphabet.Click += new System.EventHandler(this.ShowAlphabet_Click);
            // 
            // buttonHidden
            // 
            this.buttonHidden.Visible = false;
            // 
            // toolBarImages
            // 
            this.toolBarImages.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // menuItemCreateLibrary
            // 
            this.menuItemCreateLibrary.Enabled = false;
            this.menuItemCreateLibrary.Text = "Create Library";
            this.menuItemCreateLibrary.Click += new System.EventHandler(this.CreateLibrary_Click);
            // 
            // menuItemReloadLibrary
            // 
            this.menuItemReloadLibrary.Text = "Reload Library";
            this.menuItemReloadLibrary.Click += new System.EventHandler(this.ReloadLibrary_Click);
            // 
            // playImages
            // 
            this.playImages.Images.Add((Image)resources.GetObject("resource"));
            this.playImages.Images.Add((Image)resources.GetObject("resource1"));
            this.playImages.Images.Add((Image)resources.GetObject("resource2"));
            this.playImages.Images.Add((Image)resources.GetObject("resource3"));
            this.playImages.Images.Add((Image)resources.GetObject("resource4"));
            this.playImages.Images.Add((Image)resources.GetObject("resource5"));
            this.playImages.ImageSize = new System.Drawing.Size(40, 40);
            // 
            // controlImages
            // 
            this.controlImages.Images.Add((Image)resources.GetObject("resource6"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource7"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource8"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource9"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource10"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource11"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource12"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource13"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource14"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource15"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource16"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource17"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource18"));
            this.controlImages.Images.Add((Image)resources.GetObject("resource19"));
            this.controlImages.ImageSize = new System.Drawing.Size(20, 20);
            // 
            // addToImages
            // 
            this.addToImages.Images.Add((Image)resources.GetObject("resource20"));
            this.addToImages.Images.Add((Image)resources.GetObject("resource21"));
            this.addToImages.ImageSize = new System.Drawing.Size(16, 248);
            // 
            // libraryPanel
            // 
            this.libraryPanel.BackColor = System.Drawing.Color.Black;
            this.libraryPanel.Controls.Add(this.alphabetPanel);
            this.libraryPanel.Controls.Add(this.loadPanel);
            this.libraryPanel.Controls.Add(this.createPanel);
            this.libraryPanel.Controls.Add(this.connectPanel);
            this.libraryPanel.Controls.Add(this.libraryTree);
            this.libraryPanel.Controls.Add(this.pictureBoxAddTo);
            this.libraryPanel.Size = new System.Drawing.Size(240, 270);
            // 
            // alphabetPanel
            // 
            this.alphabetPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
            this.alphabetPanel.Controls.Add(this.pictureBoxXyz);
            this.alphabetPanel.Controls.Add(this.pictureBoxUvw);
            this.alphabetPanel.Controls.Add(this.pictureBoxRst);
            this.alphabetPanel.Controls.Add(this.pictureBoxOpq);
            this.alphabetPanel.Controls.Add(this.pictureBoxLmn);
            this.alphabetPanel.Controls.Add(this.pictureBoxIjk);
            this.alphabetPanel.Controls.Add(this.pictureBoxFgh);
            this.alphabetPanel.Controls.Add(this.pictureBoxCde);
            this.alphabetPanel.Controls.Add(this.pictureBoxAb);
            this.alphabetPanel.Location = new System.Drawing.Point(14, 20);
            this.alphabetPanel.Size = new System.Drawing.Size(232, 20);
            // 
            // pictureBoxXyz
            // 
            this.pictureBoxXyz.Image = (Image)resources.GetObject("p_xyz.Image");
            this.pictureBoxXyz.Location = new System.Drawing.Point(200, 0);
            this.pictureBoxXyz.Size = new System.Drawing.Size(26, 20);
            // 
            // pictureBoxUvw
            // 
            this.pictureBoxUvw.Image = (Image)resources.GetObject("p_uvw.Image");
            this.pictureBoxUvw.Location = new System.Drawing.Point(174, 0);
            this.pictureBoxUvw.Size = new System.Drawing.Size(26, 20);
            // 
            // pictureBoxRst
            // 
            this.pictureBoxRst.Image = (Image)resources.GetObject("p_rst.Image");
            this.pictureBoxRst.Location = new System.Drawing.Point(152, 0);
            this.pictureBoxRst.Size = new System.Drawing.Size(22, 20);
            // 
            // pictureBoxOpq
            // 
            this.pictureBoxOpq.Image = (Image)resources.GetObject("p_opq.Image");
            this.pictureBoxOpq.Location = new System.Drawing.Point(126, 0);
            this.pictureBoxOpq.Size = new System.Drawing.Size(26, 20);
            // 
            // pictureBoxLmn
            // 
            this.pictureBoxLmn.Image = (Image)resources.GetObject("p_lmn.Image");
            this.pictureBoxLmn.Location = new System.Drawing.Point(100, 0);
            this.pictureBoxLmn.Size = new System.Drawing.Size(26, 20);
            // 
            // pictureBoxIjk
            // 
            this.pictureBoxIjk.Image = (Image)resources.GetObject("p_ijk.Image");
            this.pictureBoxIjk.Location = new System.Drawing.Point(78, 0);
            this.pictureBoxIjk.Size = new System.Drawing.Size(22, 20);
            // 
            // pictureBoxFgh
            // 
            this.pictureBoxFgh.Image = (Image)resources.GetObject("p_fgh.Image");
            this.pictureBoxFgh.Location = new System.Drawing.Point(52, 0);
            this.pictureBoxFgh.Size = new System.Drawing.Size(26, 20);
            // 
            // pictureBoxCde
            // 
            this.pictureBoxCde.Image = (Image)resources.GetObject("p_cde.Image");
            this.pictureBoxCde.Location = new System.Drawing.Point(26, 0);
            this.pictureBoxCde.Size = new System.Drawing.Size(26, 20);
            // 
            // pictureBoxAb
            // 
            this.pictureBoxAb.Image = (Image)resources.GetObject("p_ab.Image");
            this.pictureBoxAb.Size = new System.Drawing.Size(26, 20);
            // 
            // loadPanel
            // 
            this.loadPanel.BackColor = System.Drawing.Color.White;
            this.loadPanel.Controls.Add(this.loadStatusLabel);
            this.loadPanel.Controls.Add(this.pictureBoxLoad);
            this.loadPanel.Controls.Add(this.pictureBoxLoadBackground);
            this.loadPanel.Location = new System.Drawing.Point(26, 156);
            this.loadPanel.Size = new System.Drawing.Size(204, 88);
            // 
            // loadStatusLabel
            // 
            this.loadStatusLabel.Font = new System.Drawing.Font("Tahoma", 10.8F, System.Drawing.FontStyle.Regular);
            this.loadStatusLabel.Location = new System.Drawing.Point(16, 40);
            this.loadStatusLabel.Size = new System.Drawing.Size(128, 22);
            // 
            // pictureBoxLoad
            // 
            this.pictureBoxLoad.Image = (Image)resources.GetObject("p_Load.Image");
            this.pictureBoxLoad.Location = new System.Drawing.Point(146, 36);
            this.pictureBoxLoad.Size = new System.Drawing.Size(51, 33);
            // 
            // pictureBoxLoadBackground
            // 
            this.pictureBoxLoadBackground.Image = (Image)resources.GetObject("p_Load_BG.Image");
            this.pictureBoxLoadBackground.Size = new System.Drawing.Size(204, 88);
            // 
            // createPanel
            // 
            this.createPanel.BackColor = System.Drawing.Color.White;
            this.createPanel.Controls.Add(this.createStatusLabel);
            this.createPanel.Controls.Add(this.pictureBoxCreate);
            this.createPanel.Controls.Add(this.pictureBoxCreateBackground);
            this.createPanel.Location = new System.Drawing.Point(18, 54);
            this.createPanel.Size = new System.Drawing.Size(206, 96);
            // 
            // createStatusLabel
            // 
            this.createStatusLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.createStatusLabel.Location = new System.Drawing.Point(10, 48);
            this.createStatusLabel.Size = new System.Drawing.Size(130, 18);
            // 
            // pictureBoxCreate
            // 
            this.pictureBoxCreate.Image = (Image)resources.GetObject("p_CreateDB.Image");
            this.pictureBoxCreate.Location = new System.Drawing.Point(146, 36);
            this.pictureBoxCreate.Size = new System.Drawing.Size(51, 33);
            // 
            // pictureBoxCreateBackground
            // 
            this.pictureBoxCreateBackground.Image = (Image)resources.GetObject("p_Create_BG.Image");
            this.pictureBoxCreateBackground.Size = new System.Drawing.Size(208, 96);
            // 
            // connectPanel
            // 
            this.connectPanel.BackColor = System.Drawing.Color.White;
            this.connectPanel.Controls.Add(this.checkBoxConnectOnStartup);
            this.connectPanel.Controls.Add(this.localAddressLabel);
            this.connectPanel.Controls.Add(this.pictureBoxConnect);
            this.connectPanel.Controls.Add(this.pictureBoxDisconnect);
            this.connectPanel.Controls.Add(this.portTextBox);
            this.connectPanel.Controls.Add(this.serverTextBox);
            this.connectPanel.Controls.Add(this.pictureBoxSyncBackground);
            this.connectPanel.Size = new System.Drawing.Size(240, 268);
            // 
            // checkBoxConnectOnStartup
            // 
            this.checkBoxConnectOnStartup.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.checkBoxConnectOnStartup.Location = new System.Drawing.Point(26, 148);
            this.checkBoxConnectOnStartup.Size = new System.Drawing.Size(140, 20);
            this.checkBoxConnectOnStartup.Text = "Connect on StartUp";
            this.checkBoxConnectOnStartup.CheckStateChanged += new System.EventHandler(this.ConnectOnStartup_CheckStateChanged);
            // 
            // localAddressLabel
            // 
            this.localAddressLabel.Location = new System.Drawing.Point(146, 200);
            this.localAddressLabel.Size = new System.Drawing.Size(82, 16);
            this.localAddressLabel.Text = "10.0.1.32";
            // 
            // pictureBoxConnect
            // 
            this.pictureBoxConnect.Image = (Image)resources.GetObject("p_Connect.Image");
            this.pictureBoxConnect.Location = new System.Drawing.Point(112, 166);
            this.pictureBoxConnect.Size = new System.Drawing.Size(96, 30);
            // 
            // pictureBoxDisconnect
            // 
            this.pictureBoxDisconnect.Image = (Image)resources.GetObject("p_Disconnect.Image");
            this.pictureBoxDisconnect.Location = new System.Drawing.Point(10, 166);
            this.pictureBoxDisconnect.Size = new System.Drawing.Size(98, 30);
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(94, 122);
            this.portTextBox.Size = new System.Drawing.Size(110, 26);
            this.portTextBox.Text = "998";
            // 
            // serverTextBox
            // 
            this.serverTextBox.BackColor = System.Drawing.Color.White;
            this.serverTextBox.Location = new System.Drawing.Point(94, 98);
            this.serverTextBox.Size = new System.Drawing.Size(110, 26);
            this.serverTextBox.Text = "10.0.1.79";
            // 
            // pictureBoxSyncBackground
            // 
            this.pictureBoxSyncBackground.Image = (Image)resources.GetObject("p_Sync_BG.Image");
            this.pictureBoxSyncBackground.Location = new System.Drawing.Point(4, 42);
            this.pictureBoxSyncBackground.Size = new System.Drawing.Size(236, 200);
            // 
            // libraryTree
            // 
            this.libraryTree.ImageIndex = -1;
            this.libraryTree.Location = new System.Drawing.Point(14, 20);
            this.libraryTree.SelectedImageIndex = -1;
            this.libraryTree.ShowRootLines = false;
            this.libraryTree.Size = new System.Drawing.Size(226, 250);
            // 
            // pictureBoxAddTo
            // 
            this.pictureBoxAddTo.Image = (Image)resources.GetObject("pictureBoxAddTo.Image");
            this.pictureBoxAddTo.Location = new System.Drawing.Point(0, 20);
            this.pictureBoxAddTo.Size = new System.Drawing.Size(16, 248);
            // 
            // nowPlayingPanel
            // 
            this.nowPlayingPanel.BackColor = System.Drawing.Color.Black;
            this.nowPlayingPanel.Controls.Add(this.controlPanel);
            this.nowPlayingPanel.Controls.Add(this.playlistBox);
            this.nowPlayingPanel.Size = new System.Drawing.Size(240, 270);
            // 
            // controlPanel
            // 
            this.controlPanel.BackColor = System.Drawing.Color.White;
            this.controlPanel.Controls.Add(this.pictureBoxSlider);
            this.controlPanel.Controls.Add(this.pictureBoxSliderBackground);
            this.controlPanel.Controls.Add(this.pictureBoxPause);
            this.controlPanel.Controls.Add(this.pictureBoxMute);
            this.controlPanel.Controls.Add(this.pictureBoxVolume);
            this.controlPanel.Controls.Add(this.pictureBoxNext);
            this.controlPanel.Controls.Add(this.pictureBoxPrev);
            this.controlPanel.Controls.Add(this.pictureBoxVolumeBase);
            this.controlPanel.Controls.Add(this.pictureBoxStop);
            this.controlPanel.Controls.Add(this.pictureBoxPlay);
            this.controlPanel.Controls.Add(this.pictureBoxBackground);
            this.controlPanel.Location = new System.Drawing.Point(0, 21);
            this.controlPanel.Size = new System.Drawing.Size(240, 50);
            // 
            // pictureBoxSlider
            // 
            this.pictureBoxSlider.Image = (Image)resources.GetObject("p_Slider.Image");
            this.pictureBoxSlider.Location = new System.Drawing.Point(48, 10);
            this.pictureBoxSlider.Size = new System.Drawing.Size(16, 12);
            // 
            // pictureBoxSliderBackground
            // 
            this.pictureBoxSliderBackground.Image = (Image)resources.GetObject("p_Slider_BG.Image");
            this.pictureBoxSliderBackground.Location = new System.Drawing.Point(48, 12);
            this.pictureBoxSliderBackground.Size = new System.Drawing.Size(190, 10);
            // 
            // pictureBoxPause
            // 
            this.pictureBoxPause.Image = (Image)resources.GetObject("pictureBoxPause.Image");
            this.pictureBoxPause.Location = new System.Drawing.Point(40, 28);
            this.pictureBoxPause.Size = new System.Drawing.Size(20, 20);
            // 
            // pictureBoxMute
            // 
            this.pictureBoxMute.Image = (Image)resources.GetObject("pictureBoxMute.Image");
            this.pictureBoxMute.Location = new System.Drawing.Point(218, 28);
            this.pictureBoxMute.Size = new System.Drawing.Size(20, 20);
            // 
            // pictureBoxVolume
            // 
            this.pictureBoxVolume.Image = (Image)resources.GetObject("pictureBoxVolume.Image");
            this.pictureBoxVolume.Location = new System.Drawing.Point(128, 28);
            this.pictureBoxVolume.Size = new System.Drawing.Size(50, 20);
            // 
            // pictureBoxNext
            // 
            this.pictureBoxNext.Image = (Image)resources.GetObject("pictureBoxNext.Image");
            this.pictureBoxNext.Location = new System.Drawing.Point(106, 28);
            this.pictureBoxNext.Size = new System.Drawing.Size(20, 20);
            // 
            // pictureBoxPrev
            // 
            this.pictureBoxPrev.Image = (Image)resources.GetObject("pictureBoxPrev.Image");
            this.pictureBoxPrev.Location = new System.Drawing.Point(86, 28);
            this.pictureBoxPrev.Size = new System.Drawing.Size(20, 20);
            // 
            // pictureBoxVolumeBase
            // 
            this.pictureBoxVolumeBase.Image = (Image)resources.GetObject("pictureBoxVolumeBase.Image");
            this.pictureBoxVolumeBase.Location = new System.Drawing.Point(128, 28);
            this.pictureBoxVolumeBase.Size = new System.Drawing.Size(89, 20);
            // 
            // pictureBoxStop
            // 
            this.pictureBoxStop.Image = (Image)resources.GetObject("pictureBoxStop.Image");
            this.pictureBoxStop.Location = new System.Drawing.Point(60, 28);
            this.pictureBoxStop.Size = new System.Drawing.Size(20, 20);
            // 
            // pictureBoxPlay
            // 
            this.pictureBoxPlay.Image = (Image)resources.GetObject("pictureBoxPlay.Image");
            this.pictureBoxPlay.Location = new System.Drawing.Point(0, 4);
            this.pictureBoxPlay.Size = new System.Drawing.Size(40, 40);
            // 
            // pictureBoxBackground
            // 
            this.pictureBoxBackground.Image = (Image)resources.GetObject("pictureBox2.Image");
            this.pictureBoxBackground.Size = new System.Drawing.Size(240, 50);
            // 
            // playlistBox
            // 
            this.playlistBox.ContextMenu = this.playlistMenu;
            this.playlistBox.Location = new System.Drawing.Point(0, 70);
            this.playlistBox.Size = new System.Drawing.Size(240, 200);
            this.playlistBox.SelectedIndexChanged += new System.EventHandler(this.PlaylistBox_SelectedIndexChanged);
            // 
            // debugPanel
            // 
            this.debugPanel.Controls.Add(this.pictureBoxArt);
            this.debugPanel.Controls.Add(this.connectionList);
            this.debugPanel.Controls.Add(this.messageList);
            this.debugPanel.Controls.Add(this.debugTextBox);
            this.debugPanel.Size = new System.Drawing.Size(240, 270);
            // 
            // pictureBoxArt
            // 
            this.pictureBoxArt.Location = new System.Drawing.Point(20, 22);
            this.pictureBoxArt.Size = new System.Drawing.Size(150, 150);
            // 
            // connectionList
            // 
            this.connectionList.Columns.Add(this.columnRefNo);
            this.connectionList.Columns.Add(this.columnRemoteEnd);
            this.connectionList.Columns.Add(this.columnType);
            this.connectionList.FullRowSelect = true;
            this.connectionList.Location = new System.Drawing.Point(4, 184);
            this.connectionList.Size = new System.Drawing.Size(226, 62);
            this.connectionList.View = System.Windows.Forms.View.Details;
            // 
            // columnRefNo
            // 
            this.columnRefNo.Text = "RefNo";
            this.columnRefNo.Width = 50;
            // 
            // columnRemoteEnd
            // 
            this.columnRemoteEnd.Text = "remoteEnd";
            this.columnRemoteEnd.Width = 130;
            // 
            // columnType
            // 
            this.columnType.Text = "Type";
            this.columnType.Width = 40;
            // 
            // messageList
            // 
            this.messageList.Location = new System.Drawing.Point(0, 120);
            this.messageList.Size = new System.Drawing.Size(230, 38);
            // 
            // debugTextBox
            // 
            this.debugTextBox.Location = new System.Drawing.Point(4, 16);
            this.debugTextBox.Multiline = true;
            this.debugTextBox.Size = new System.Drawing.Size(226, 91);
            this.debugTextBox.Text = "";
            // 
            // dropDownImages
            // 
            this.dropDownImages.Images.Add((Image)resources.GetObject("resource22"));
            this.dropDownImages.Images.Add((Image)resources.GetObject("resource23"));
            this.dropDownImages.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // playlistSelectMenu
            // 
            this.playlistSelectMenu.MenuItems.Add(this.menuItemManagePlaylist);
            this.playlistSelectMenu.MenuItems.Add(this.menuItemSeparator);
            this.playlistSelectMenu.MenuItems.Add(this.menuItemAddMusic);
            this.playlistSelectMenu.MenuItems.Add(this.menuItemNowPlaying);
            // 
            // menuItemManagePlaylist
            // 
            this.menuItemManagePlaylist.Text = "Manage Playlist...";
            this.menuItemManagePlaylist.Click += new System.EventHandler(this.ManagePlaylist_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Text = "-";
            // 
            // menuItemAddMusic
            // 
            this.menuItemAddMusic.Text = "Add Music...";
            this.menuItemAddMusic.Click += new System.EventHandler(this.AddMusic_Click);
            // 
            // menuItemNowPlaying
            // 
            this.menuItemNowPlaying.Text = "Now Playing...";
            this.menuItemNowPlaying.Click += new System.EventHandler(this.NowPlaying_Click);
            // 
            // splashPanel
            // 
            this.splashPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.splashPanel.Controls.Add(this.pictureBoxSplash);
            this.splashPanel.Location = new System.Drawing.Point(16, 52);
            this.splashPanel.Size = new System.Drawing.Size(196, 184);
            // 
            // pictureBoxSplash
            // 
            this.pictureBoxSplash.Image = (Image)resources.GetObject("pictureBoxSplash.Image");
            this.pictureBoxSplash.Location = new System.Drawing.Point(18, 34);
            this.pictureBoxSplash.Size = new System.Drawing.Size(162, 118);
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemTools);
            // 
            // menuItemTools
            // 
            this.menuItemTools.MenuItems.Add(this.menuItemToolsPlaylist);
            this.menuItemTools.MenuItems.Add(this.menuItemLibrary);
            this.menuItemTools.MenuItems.Add(this.menuItemDesktop);
            this.menuItemTools.MenuItems.Add(this.menuItemRegistration);
            this.menuItemTools.MenuItems.Add(this.menuItemAbout);
            this.menuItemTools.Text = "Tools";
            // 
            // menuItemToolsPlaylist
            // 
            this.menuItemToolsPlaylist.MenuItems.Add(this.menuItemToolsShuffle);
            this.menuItemToolsPlaylist.MenuItems.Add(this.menuItemToolsLoop);
            this.menuItemToolsPlaylist.MenuItems.Add(this.menuItemMarquee);
            this.menuItemToolsPlaylist.Text = "Playlist ";
            // 
            // menuItemToolsShuffle
            // 
            this.menuItemToolsShuffle.Enabled = false;
            this.menuItemToolsShuffle.Text = "Shuffle";
            this.menuItemToolsShuffle.Click += new System.EventHandler(this.ToolsShuffle_Click);
            // 
            // menuItemToolsLoop
            // 
            this.menuItemToolsLoop.Enabled = false;
            this.menuItemToolsLoop.Text = "Loop";
            this.menuItemToolsLoop.Click += new System.EventHandler(this.ToolsLoop_Click);
            // 
            // menuItemMarquee
            // 
            this.menuItemMarquee.MenuItems.Add(this.menuItemMarqueeOn);
            this.menuItemMarquee.MenuItems.Add(this.menuItemMarqueeOff);
            this.menuItemMarquee.Text = "Marquee";
            // 
            // menuItemMarqueeOn
            // 
            this.menuItemMarqueeOn.Checked = true;
            this.menuItemMarqueeOn.Text = "On";
            // 
            // menuItemMarqueeOff
            // 
            this.menuItemMarqueeOff.Text = "Off";
            // 
            // menuItemLibrary
            // 
            this.menuItemLibrary.MenuItems.Add(this.menuItemCreateLibrary);
            this.menuItemLibrary.MenuItems.Add(this.menuItemReloadLibrary);
            this.menuItemLibrary.Text = "Library";
            // 
            // menuItemDesktop
            // 
            this.menuItemDesktop.MenuItems.Add(this.menuItemFullScreen);
            this.menuItemDesktop.Text = "Desktop";
            // 
            // menuItemFullScreen
            // 
            this.menuItemFullScreen.Text = "FullScreen";
            // 
            // menuItemRegistration
            // 
            this.menuItemRegistration.Text = "Registration...";
            this.menuItemRegistration.Click += new System.EventHandler(this.Registration_Click);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Text = "About...";
            this.menuItemAbout.Click += new System.EventHandler(this.About_Click);
            // 
            // libraryButtonImages
            // 
            this.libraryButtonImages.Images.Add((Image)resources.GetObject("resource24"));
            this.libraryButtonImages.Images.Add((Image)resources.GetObject("resource25"));
            this.libraryButtonImages.ImageSize = new System.Drawing.Size(51, 33);
            // 
            // menuItemEmpty
            // 
            this.menuItemEmpty.Text = "";
            // 
            // connectImages
            // 
            this.connectImages.Images.Add((Image)resources.GetObject("resource26"));
            this.connectImages.Images.Add((Image)resources.GetObject("resource27"));
            this.connectImages.ImageSize = new System.Drawing.Size(96, 30);
            // 
            // disconnectImages
            // 
            this.disconnectImages.Images.Add((Image)resources.GetObject("resource28"));
            this.disconnectImages.Images.Add((Image)resources.GetObject("resource29"));
            this.disconnectImages.ImageSize = new System.Drawing.Size(96, 30);
            // 
            // RemoteForm
            // 
            this.ClientSize = new System.Drawing.Size(234, 265);
            this.Controls.Add(this.debugPanel);
            this.Controls.Add(this.libraryPanel);
            this.Controls.Add(this.nowPlayingPanel);
            this.Controls.Add(this.splashPanel);
            this.Controls.Add(this.toolBar);
            this.Menu = this.mainMenu;
            this.Text = "Tortavo Remote";

        }
        #endregion
        /// <summary>
        /// Creates a fresh instance for each control field that the later set-up steps use, but
        /// configures and parents only the splash panel and its picture. Until OnDelayedInit runs,
        /// the form shows just the splash. The wait cursor set here is cleared at the end of
        /// InitializeControls.
        /// </summary>
        private void ShowSplash()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteForm));
            Cursor.Current = Cursors.WaitCursor;
            this.Refresh();
            // OnDelayedInit later moves this art picture into debugPanel.
            pictureBoxArt = new PictureBox();
            pictureBoxArt.Location = new System.Drawing.Point(0, 0);
            pictureBoxArt.Size = new System.Drawing.Size(200, 200);
            inputPanel2 = new Microsoft.WindowsCE.Forms.InputPanel();
            playlistMenu = new ContextMenu();
            toolBar = new ToolBar();
            buttonDisconnected = new ToolBarButton();
            buttonConnected = new ToolBarButton();
            buttonLibrary = new ToolBarButton();
            buttonNowPlaying = new ToolBarButton();
            buttonSeparator = new ToolBarButton();
            buttonMoveUp = new ToolBarButton();
            buttonMoveDown = new ToolBarButton();
            buttonDelete = new ToolBarButton();
            buttonAlphabet = new ToolBarButton();
            buttonPlaylist = new ToolBarButton();
            alphabetMenu = new ContextMenu();
            menuItemHideAlphabet = new MenuItem();
            menuItemShowAlphabet = new MenuItem();
            buttonHidden = new ToolBarButton();
            toolBarImages = new ImageList();
            playImages = new ImageList();
            controlImages = new ImageList();
            addToImages = new ImageList();
            libraryPanel = new Panel();
            alphabetPanel = new Panel();
            pictureBoxAb = new PictureBox();
            pictureBoxCde = new PictureBox();
            pictureBoxFgh = new PictureBox();
            pictureBoxIjk = new PictureBox();
            pictureBoxLmn = new PictureBox();
            pictureBoxOpq = new PictureBox();
            pictureBoxRst = new PictureBox();
            pictureBoxUvw = new PictureBox();
            pictureBoxXyz = new PictureBox();
            pictureBoxCreateBackground = new PictureBox();
            pictureBoxLoadBackground = new PictureBox();
            pictureBoxLoad = new PictureBox();
            pictureBoxCreate = new PictureBox();
            libraryTree = new TreeView();
            pictureBoxAddTo = new PictureBox();
            nowPlayingPanel = new Panel();
            playlistBox = new ListBox();
            controlPanel = new Panel();
            pictureBoxPause = new PictureBox();
            pictureBoxSlider = new PictureBox();
            pictureBoxSliderBackground = new PictureBox();
            marqueeLabel = new ScrollingLabel();
            pictureBoxMute = new PictureBox();
            pictureBoxVolume = new PictureBox();
            pictureBoxNext = new PictureBox();
            pictureBoxPrev = new PictureBox();
            pictureBoxVolumeBase = new PictureBox();
            pictureBoxStop = new PictureBox();
            pictureBoxPlay = new PictureBox();
            pictureBoxBackground = new PictureBox();
            debugPanel = new Panel();
            connectionList = new ListView();
            columnRefNo = new ColumnHeader();
            columnRemoteEnd = new ColumnHeader();
            columnType = new ColumnHeader();
            messageList = new ListBox();
            debugTextBox = new TextBox();
            localAddressLabel = new Label();
            loadStatusLabel = new Label();
            portTextBox = new TextBox();
            serverTextBox = new TextBox();
            createStatusLabel = new Label();
            dropDownImages = new ImageList();
            mainMenu = new MainMenu();
            playlistSelectMenu = new ContextMenu();
            menuItemManagePlaylist = new MenuItem();
            menuItemSeparator = new MenuItem();
            menuItemTools = new MenuItem();
            menuItemAddMusic = new MenuItem();
            menuItemNowPlaying = new MenuItem();
            progressBar = new ProgressBar();
            menuItemPlaylistMode = new MenuItem();
            menuItemFullScreen = new MenuItem();
            menuItemToolsShuffle = new MenuItem();
            menuItemToolsLoop = new MenuItem();
            menuItemToolsPlaylist = new MenuItem();
            menuItemShuffle = new MenuItem();
            menuItemLoop = new MenuItem();
            menuItemRefresh = new MenuItem();
            menuItemClearAll = new MenuItem();
            menuItemMarquee = new MenuItem();
            menuItemMarqueeOn = new MenuItem();
            menuItemMarqueeOff = new MenuItem();
            menuItemCreateLibrary = new MenuItem();
            menuItemReloadLibrary = new MenuItem();
            createPanel = new Panel();
            loadPanel = new Panel();
            libraryButtonImages = new ImageList();
            menuItemDesktop = new MenuItem();
            menuItemLibrary = new MenuItem();
            connectPanel = new Panel();
            pictureBoxSyncBackground = new PictureBox();
            pictureBoxConnect = new PictureBox();
            pictureBoxDisconnect = new PictureBox();
            connectImages = new ImageList();
            disconnectImages = new ImageList();
            menuItemRegistration = new MenuItem();
            menuItemAbout = new MenuItem();
            checkBoxConnectOnStartup = new CheckBox();
            splashPanel = new Panel();
            pictureBoxSplash = new PictureBox();

            // Only the splash is parented and raised to the front now; the other controls stay
            // unparented until OnDelayedInit.
            splashPanel.Parent = this;
            pictureBoxSplash.Parent = splashPanel;
            splashPanel.BringToFront();
            splashPanel.Visible = true;
            pictureBoxSplash.Image = (Image)resources.GetObject("pictureBoxSplash.Image");
            pictureBoxSplash.Bounds = new System.Drawing.Rectangle(18, 34, 162, 113);
            splashPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
            splashPanel.Bounds = new System.Drawing.Rectangle(20, 54, 196, 184);
            this.Menu = mainMenu;
            this.Text = "Tortavo Remote";
            // Repaints with the splash in place before the constructor continues.
            this.Refresh();
        }
        private void OnInitializeAll( object sender, EventArgs e ) 
        {
            InitializeAll();
        } 
        /// <summary>
        /// Runs once on the UI thread after the one-second delay. It parents each panel and
        /// control, wires menu handlers, fills the image lists from the form's resources and sets
        /// bounds, then calls InitializeControls. InitializeControls depends on all of this being
        /// in place, for example on dropDownImages already holding two images.
        /// </summary>
        private void OnDelayedInit( object sender, EventArgs e ) 
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteForm));
            libraryPanel.Parent = this;
            nowPlayingPanel.Parent = this;
            debugPanel.Parent = this;
            toolBar.Parent = this;
            connectPanel.Parent = this;
            connectPanel.Bounds = new Rectangle(0, 0, 240, 268);
            pictureBoxConnect.Parent = connectPanel;
            pictureBoxDisconnect.Parent = connectPanel;
            checkBoxConnectOnStartup.Parent = connectPanel;
            portTextBox.Parent = connectPanel;
            serverTextBox.Parent = connectPanel;
            localAddressLabel.Parent = connectPanel;
            // The progress bar lives on the connect panel. InitializeControls hides it until the
            // refresh link is used.
            progressBar.Parent = connectPanel;
            pictureBoxSyncBackground.Parent = connectPanel; 

            pictureBoxConnect.Image = (Image)resources.GetObject("p_Connect.Image");
            pictureBoxConnect.Bounds = new Rectangle(112, 166, 96, 30);
            pictureBoxDisconnect.Image = (Image)resources.GetObject("p_Disconnect.Image");
            pictureBoxDisconnect.Bounds = new Rectangle(10, 166, 96, 30);
            pictureBoxSyncBackground.Image = (Image)resources.GetObject("p_Sync_BG.Image");
            pictureBoxSyncBackground.Bounds = new Rectangle(4, 40, 236, 200);


            // Context menu of playlistBox with refresh, clear, and the shuffle and loop toggles.
            // The toggles stay disabled until SetDisconnected(false) enables them.
            playlistMenu.MenuItems.Add(menuItemRefresh);
            playlistMenu.MenuItems.Add(menuItemClearAll);
            playlistMenu.MenuItems.Add(menuItemPlaylistMode);
            menuItemRefresh.Text = "Refresh";
            menuItemRefresh.Click += new EventHandler(Refresh_Click);
            menuItemClearAll.Text = "Clear (All)";
            menuItemClearAll.Click+=new EventHandler(ClearAll_Click);
            menuItemPlaylistMode.MenuItems.Add(menuItemShuffle);
            menuItemPlaylistMode.MenuItems.Add(menuItemLoop);
            menuItemPlaylistMode.Text = "Playlist Mode";
            menuItemShuffle.Enabled=false;
            menuItemShuffle.Text = "Shuffle";
            menuItemShuffle.Click+=new EventHandler(Shuffle_Click);
            menuItemLoop.Enabled = false;
            menuItemLoop.Text = "Loop";
            menuItemLoop.Click += new EventHandler(Loop_Click);
            // Tools menu. Its shuffle and loop items mirror those of the playlist menu, and the
            // click handlers keep each pair in step.
            mainMenu.MenuItems.Add(menuItemTools);
            menuItemTools.MenuItems.Add(menuItemToolsPlaylist);
            menuItemTools.MenuItems.Add(menuItemLibrary);
            menuItemTools.MenuItems.Add(menuItemDesktop);
            menuItemTools.MenuItems.Add(menuItemRegistration);
            menuItemTools.MenuItems.Add(menuItemAbout);
            menuItemTools.Text = "Tools";
            menuItemToolsPlaylist.MenuItems.Add(menuItemToolsShuffle);
            menuItemToolsPlaylist.MenuItems.Add(menuItemToolsLoop);
            menuItemToolsPlaylist.MenuItems.Add(menuItemMarquee);
            menuItemToolsPlaylist.Text = "Playlist ";
            menuItemToolsShuffle.Enabled = false;
            menuItemToolsShuffle.Text = "Shuffle";
            menuItemToolsShuffle.Click += new EventHandler(ToolsShuffle_Click);
            menuItemToolsLoop.Enabled = false;
            menuItemToolsLoop.Text = "Loop";
            menuItemToolsLoop.Click += new EventHandler(ToolsLoop_Click);
            menuItemLibrary.MenuItems.Add(menuItemCreateLibrary);
            menuItemLibrary.MenuItems.Add(menuItemReloadLibrary);
            menuItemLibrary.Text = "Library";
            menuItemMarquee.MenuItems.Add(menuItemMarqueeOn);
            menuItemMarquee.MenuItems.Add(menuItemMarqueeOff);
            menuItemMarquee.Text = "Marquee";
            // This is only the default check state; LoadSettings replaces it with the stored
            // marquee setting.
            menuItemMarqueeOn.Checked = true;
            menuItemMarqueeOn.Text = "On";
            menuItemMarqueeOn.Click += new EventHandler(MarqueeOn_Click);
            menuItemMarqueeOff.Text = "Off";
            menuItemMarqueeOff.Click += new EventHandler(MarqueeOff_Click);
            menuItemDesktop.MenuItems.Add(menuItemFullScreen);
            menuItemDesktop.Text = "Desktop";
            menuItemFullScreen.Text = "FullScreen";
            alphabetMenu.MenuItems.Add(menuItemHideAlphabet);
            alphabetMenu.MenuItems.Add(menuItemShowAlphabet);
            menuItemHideAlphabet.Text = "Hide Alphabet";
            menuItemHideAlphabet.Click += new EventHandler(HideAlphabet_Click);
            menuItemShowAlphabet.Text = "Show Alphabet";
            menuItemShowAlphabet.Click += new EventHandler(ShowAlphabet_Click);
            // Buttons must be added in this order, since ToolBar_ButtonClick identifies them by
            // index.
            toolBar.Buttons.Add(buttonDisconnected);
            toolBar.Buttons.Add(buttonConnected);
            toolBar.Buttons.Add(buttonLibrary);
            toolBar.Buttons.Add(buttonNowPlaying);
            toolBar.Buttons.Add(buttonPlaylist);
            toolBar.Buttons.Add(buttonSeparator);
            toolBar.Buttons.Add(buttonMoveUp);
            toolBar.Buttons.Add(buttonMoveDown);
            toolBar.Buttons.Add(buttonDelete);
            toolBar.Buttons.Add(buttonAlphabet);
            toolBar.Buttons.Add(buttonHidden);
            toolBar.ImageList = toolBarImages;
            toolBar.Dock = DockStyle.Bottom;
            toolBar.ButtonClick += new ToolBarButtonClickEventHandler(ToolBar_ButtonClick);
            // Image indices refer to toolBarImages, which InitializeControls fills in a fixed
            // order: 0 add, 1 play, 2 up, 3 down, 4 delete, 5 connect, 6 disconnect, 7 alpha, 8
            // playlist.
            buttonDisconnected.ImageIndex = 6;
            buttonConnected.ImageIndex = 5;
            buttonConnected.Visible = false;
            buttonLibrary.ImageIndex = 0;
            buttonLibrary.Style = ToolBarButtonStyle.PushButton;
            buttonNowPlaying.ImageIndex = 1;
            buttonPlaylist.ImageIndex = 8;
            buttonSeparator.Style = ToolBarButtonStyle.Separator;
            buttonMoveUp.ImageIndex = 2;
            buttonMoveDown.ImageIndex = 3;
            buttonDelete.ImageIndex = 4;
            buttonAlphabet.DropDownMenu = alphabetMenu;
            buttonAlphabet.ImageIndex = 7;
            buttonAlphabet.Style = ToolBarButtonStyle.DropDownButton;
            buttonHidden.Visible = false;
            toolBarImages.ImageSize = new Size(16, 16);
            // Play button images as the code uses them: 0 ready, 1 pressed, 2 shown when no row is
            // selected.
            playImages.Images.Add((Image)resources.GetObject("resource"));
            playImages.Images.Add((Image)resources.GetObject("resource1"));
            playImages.Images.Add((Image)resources.GetObject("resource2"));
            playImages.Images.Add((Image)resources.GetObject("resource3"));
            playImages.Images.Add((Image)resources.GetObject("resource4"));
            playImages.Images.Add((Image)resources.GetObject("resource5"));
            playImages.ImageSize = new Size(40, 40);
            // Control images by index as used elsewhere: stop is 0 ready, 1 pressed, 2 idle;
            // previous uses 3, 4, 5 and next uses 6, 7, 8 in the same pattern; 9 and 10 are mute
            // off and on; pause is 11 ready, 12 pressed, 13 idle. The order of these Add calls
            // defines those indices.
            controlImages.Images.Add((Image)resources.GetObject("resource6"));
            controlImages.Images.Add((Image)resources.GetObject("resource7"));
            controlImages.Images.Add((Image)resources.GetObject("resource8"));
            controlImages.Images.Add((Image)resources.GetObject("resource9"));
            controlImages.Images.Add((Image)resources.GetObject("resource10"));
            controlImages.Images.Add((Image)resources.GetObject("resource11"));
            controlImages.Images.Add((Image)resources.GetObject("resource12"));
            controlImages.Images.Add((Image)resources.GetObject("resource13"));
            controlImages.Images.Add((Image)resources.GetObject("resource14"));
            controlImages.Images.Add((Image)resources.GetObject("resource15"));
            controlImages.Images.Add((Image)resources.GetObject("resource16"));
            controlImages.Images.Add((Image)resources.GetObject("resource17"));
            controlImages.Images.Add((Image)resources.GetObject("resource18"));
            controlImages.Images.Add((Image)resources.GetObject("resource19"));
            controlImages.ImageSize = new Size(20, 20);
            // Add-to strip images: 0 while pressed, 1 after release.
            addToImages.Images.Add((Image)resources.GetObject("resource20"));
            addToImages.Images.Add((Image)resources.GetObject("resource21"));
            addToImages.ImageSize = new Size(16, 248);



            // Library button images: 0 is the disabled look and 1 the enabled one. SetDisconnected
            // indexes connectImages and disconnectImages with a bool converted to 0 or 1.
            libraryButtonImages.Images.Add((Image)resources.GetObject("resource24"));
            libraryButtonImages.Images.Add((Image)resources.GetObject("resource25"));
            libraryButtonImages.ImageSize = new Size(51, 33);
            connectImages.Images.Add((Image)resources.GetObject("resource26"));
            connectImages.Images.Add((Image)resources.GetObject("resource27"));
            connectImages.ImageSize = new Size(96, 30);
            disconnectImages.Images.Add((Image)resources.GetObject("resource28"));
            disconnectImages.Images.Add((Image)resources.GetObject("resource29"));
            disconnectImages.ImageSize = new Size(96, 30);
            // The create and load panels belong to the form, not to libraryPanel. That lets
            // SetStatus and the toolbar bring them in front of the library or connect panel.
            createPanel.Bounds = new Rectangle(18, 54, 206, 96);
            loadPanel.Bounds = new Rectangle(18, 156, 204, 88);
            alphabetPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
            createPanel.Parent = this;
            loadPanel.Parent = this;
            alphabetPanel.Parent = libraryPanel;
            libraryTree.Parent = libraryPanel;
            pictureBoxAddTo.Parent = libraryPanel;
            libraryPanel.Size = new System.Drawing.Size(240, 270);

            loadStatusLabel.Parent = loadPanel;
            pictureBoxLoad.Parent = loadPanel;
            pictureBoxLoadBackground.Parent = loadPanel;
            createStatusLabel.Parent = createPanel;
            pictureBoxCreate.Parent = createPanel;
            pictureBoxCreateBackground.Parent = createPanel;
            pictureBoxCreateBackground.Image = (Image)resources.GetObject("p_Create_BG.Image");
            pictureBoxCreateBackground.Bounds = new Rectangle(0, 0, 204, 80);
            pictureBoxLoadBackground.Image = (Image)resources.GetObject("p_Load_BG.Image");
            pictureBoxLoadBackground.Bounds = new Rectangle(0, 0, 204, 80);
            pictureBoxLoad.Image = (Image)resources.GetObject("p_Load.Image");
            pictureBoxLoad.Bounds = new Rectangle(146, 36, 51, 33);
            // Creating a library needs a connection; SetDisconnected(false) enables this button.
            pictureBoxCreate.Enabled=false;
            pictureBoxCreate.Image = (Image)resources.GetObject("p_CreateDB.Image");
            pictureBoxCreate.Bounds = new Rectangle(146, 36, 51, 33);
            // Nine letter-group buttons placed side by side. InitializeControls gives each a click
            // handler that passes its letter range to JumpToLetter.
            pictureBoxXyz.Parent = alphabetPanel;
            pictureBoxUvw.Parent = alphabetPanel;
            pictureBoxRst.Parent = alphabetPanel;
            pictureBoxOpq.Parent = alphabetPanel;
            pictureBoxLmn.Parent = alphabetPanel;
            pictureBoxIjk.Parent = alphabetPanel;
            pictureBoxFgh.Parent = alphabetPanel;
            pictureBoxCde.Parent = alphabetPanel;
            pictureBoxAb.Parent = alphabetPanel;
            alphabetPanel.Bounds = new System.Drawing.Rectangle(14, 20, 232, 20);
            pictureBoxAb.Image = (Image)resources.GetObject("p_ab.Image");
            pictureBoxAb.Size = new System.Drawing.Size(26, 20);
            pictureBoxCde.Image = (Image)resources.GetObject("p_cde.Image");
            pictureBoxCde.Bounds = new System.Drawing.Rectangle(26, 0, 26, 20);
            pictureBoxFgh.Image = (Image)resources.GetObject("p_fgh.Image");
            pictureBoxFgh.Bounds = new System.Drawing.Rectangle(52, 0, 26, 20);
            pictureBoxIjk.Image = (Image)resources.GetObject("p_ijk.Image");
            pictureBoxIjk.Bounds = new System.Drawing.Rectangle(78, 0, 22, 20);
            pictureBoxLmn.Image = (Image)resources.GetObject("p_lmn.Image");
            pictureBoxLmn.Bounds = new System.Drawing.Rectangle(100, 0, 26, 20);
            pictureBoxOpq.Image = (Image)resources.GetObject("p_opq.Image");
            pictureBoxOpq.Bounds = new System.Drawing.Rectangle(126, 0, 26, 20);
            pictureBoxRst.Image = (Image)resources.GetObject("p_rst.Image");
            pictureBoxRst.Bounds = new System.Drawing.Rectangle(152, 0, 22, 20);
            pictureBoxUvw.Image = (Image)resources.GetObject("p_uvw.Image");
            pictureBoxUvw.Bounds = new System.Drawing.Rectangle(174, 0, 26, 20);
            pictureBoxXyz.Image = (Image)resources.GetObject("p_xyz.Image");
            pictureBoxXyz.Bounds = new System.Drawing.Rectangle(200, 0, 26, 20);

            libraryTree.ImageIndex = -1;
            libraryTree.SelectedImageIndex = -1;
            libraryTree.ShowRootLines = false;
            // InitializeControls later moves the tree down to y 40 so the alphabet strip above it
            // stays visible.
            libraryTree.Bounds = new System.Drawing.Rectangle(14, 20, 226, 250);

            pictureBoxAddTo.Image = (Image)resources.GetObject("pictureBoxAddTo.Image");
            pictureBoxAddTo.Bounds = new System.Drawing.Rectangle(0, 20, 16, 248);
            playlistBox.Parent = nowPlayingPanel;
            controlPanel.Parent = nowPlayingPanel;
            nowPlayingPanel.Size = new System.Drawing.Size(240, 270);
            playlistBox.ContextMenu = playlistMenu;
            // The playlist sits below the control strip, which starts at y 22 and is 50 high.
            playlistBox.Bounds = new System.Drawing.Rectangle(0, 70, 240, 198);
            playlistBox.SelectedIndexChanged+=new EventHandler(PlaylistBox_SelectedIndexChanged);
            controlPanel.BackColor = System.Drawing.Color.White;
            pictureBoxSlider.Parent = controlPanel;
            pictureBoxSliderBackground.Parent = controlPanel;
            pictureBoxPause.Parent = controlPanel;
            // InitializeControls parents and positions the marquee again after styling it.
            marqueeLabel.Parent = controlPanel;
            pictureBoxMute.Parent = controlPanel;
            pictureBoxVolume.Parent = controlPanel;
            pictureBoxNext.Parent = controlPanel;
            pictureBoxPrev.Parent = controlPanel;
            pictureBoxVolumeBase.Parent = controlPanel;
            pictureBoxStop.Parent = controlPanel;
            pictureBoxPlay.Parent = controlPanel;
            pictureBoxBackground.Parent = controlPanel;
            controlPanel.Bounds = new System.Drawing.Rectangle(0, 22, 240, 50);
            pictureBoxPause.Image = (Image)resources.GetObject("pictureBoxPause.Image");
            pictureBoxPause.Bounds = new System.Drawing.Rectangle(40, 28, 20, 20);
            pictureBoxSlider.Image = (Image)resources.GetObject("p_Slider.Image");
            pictureBoxSlider.Bounds = new System.Drawing.Rectangle(48, 10, 16, 12);
            pictureBoxSliderBackground.Image = (Image)resources.GetObject("p_Slider_BG.Image");
            pictureBoxSliderBackground.Bounds = new System.Drawing.Rectangle(48, 12, 190, 10);
            pictureBoxMute.Image = (Image)resources.GetObject("pictureBoxMute.Image");
            pictureBoxMute.Bounds = new System.Drawing.Rectangle(218, 28, 20, 20);
            pictureBoxVolume.Image = (Image)resources.GetObject("pictureBoxVolume.Image");
            pictureBoxVolume.Bounds = new System.Drawing.Rectangle(128, 28, 50, 20);
            pictureBoxNext.Image = (Image)resources.GetObject("pictureBoxNext.Image");
            pictureBoxNext.Bounds = new System.Drawing.Rectangle(106, 28, 20, 20);
            pictureBoxPrev.Image = (Image)resources.GetObject("pictureBoxPrev.Image");
            pictureBoxPrev.Bounds = new System.Drawing.Rectangle(86, 28, 20, 20);
            pictureBoxVolumeBase.Image = (Image)resources.GetObject("pictureBoxVolumeBase.Image");
            pictureBoxVolumeBase.Bounds = new System.Drawing.Rectangle(128, 28, 89, 20);
            pictureBoxStop.Image = (Image)resources.GetObject("pictureBoxStop.Image");
            pictureBoxStop.Bounds = new System.Drawing.Rectangle(60, 28, 20, 20);
            pictureBoxPlay.Image = (Image)resources.GetObject("pictureBoxPlay.Image");
            pictureBoxPlay.Bounds = new System.Drawing.Rectangle(0, 4, 40, 40);
            pictureBoxBackground.Image = (Image)resources.GetObject("pictureBox2.Image");
            pictureBoxBackground.Size=new System.Drawing.Size(240,50);

            // Debug panel holding the art picture, connection list, message list and text log,
            // each hidden below. Toolbar index 5 brings it forward.
            pictureBoxArt.Parent = debugPanel;
            connectionList.Parent = debugPanel;
            messageList.Parent = debugPanel;
            debugTextBox.Parent = debugPanel;
            debugPanel.Size = new System.Drawing.Size(240, 270);


            connectionList.Columns.Add(columnRefNo);
            connectionList.Columns.Add(columnRemoteEnd);
            connectionList.Columns.Add(columnType);
            connectionList.FullRowSelect = true;
            connectionList.Bounds = new System.Drawing.Rectangle(4, 184, 226, 62);
            connectionList.View = View.Details;
            // Hidden, but still the list that SendCommand, Disconnect_Click and OnConnectionClosed
            // work on.
            connectionList.Visible = false;
            columnRefNo.Text = "RefNo";
            columnRefNo.Width = 50;
            columnRemoteEnd.Text = "remoteEnd";
            columnRemoteEnd.Width = 130;
            columnType.Text = "Type";
            columnType.Width = 40;
            messageList.Bounds = new System.Drawing.Rectangle(0, 120, 230, 44);
            // Also hidden, yet received lines still pass through it to be parsed.
            messageList.Visible = false;
            debugTextBox.Bounds = new System.Drawing.Rectangle(4, 16, 226, 91);
            debugTextBox.Multiline = true;
            debugTextBox.Text = "";
            // Collects the start and end times of library loads and library creation requests.
            debugTextBox.Visible = false;

            localAddressLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            localAddressLabel.Bounds = new System.Drawing.Rectangle(146, 200, 82, 14);
            localAddressLabel.Text = "10.0.1.32";
            loadStatusLabel.Font = new System.Drawing.Font("Tahoma", 10.8F, System.Drawing.FontStyle.Regular);
            loadStatusLabel.Bounds = new System.Drawing.Rectangle(16, 40, 128, 22);
            serverTextBox.Bounds = new System.Drawing.Rectangle(94, 98, 110, 22);
            portTextBox.Bounds = new System.Drawing.Rectangle(94, 122, 110, 22);
            createStatusLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            createStatusLabel.Bounds = new Rectangle(10, 48, 130, 18);
            dropDownImages.Images.Add((Image)resources.GetObject("resource22"));
            dropDownImages.Images.Add((Image)resources.GetObject("resource23"));
            dropDownImages.ImageSize = new Size(16, 16);
            playlistSelectMenu.MenuItems.Add(menuItemManagePlaylist);
            playlistSelectMenu.MenuItems.Add(menuItemSeparator);
            playlistSelectMenu.MenuItems.Add(menuItemAddMusic);
            playlistSelectMenu.MenuItems.Add(menuItemNowPlaying);
            menuItemManagePlaylist.Text = "Manage Playlist...";
            menuItemManagePlaylist.Click += new EventHandler(ManagePlaylist_Click);
            menuItemSeparator.Text = "-";
            menuItemAddMusic.Text = "Add Music...";
            menuItemAddMusic.Click += new EventHandler(AddMusic_Click);
            menuItemNowPlaying.Text = "Now Playing...";
            menuItemNowPlaying.Click += new EventHandler(NowPlaying_Click);
            this.ClientSize = new System.Drawing.Size(240, 298);

            progressBar.Bounds = new Rectangle(16, 214, 200, 10);
            progressBar.Minimum = 0;
            // The 0 to 40 range matches the 41 steps of the loop in RefreshAddress_Click.
            progressBar.Maximum = 40;
            menuItemCreateLibrary.Enabled = false;
            menuItemCreateLibrary.Text = "Create Library";
            menuItemCreateLibrary.Click += new EventHandler(CreateLibrary_Click);
            menuItemReloadLibrary.Text = "Reload Library";
            menuItemReloadLibrary.Click += new EventHandler(ReloadLibrary_Click);
            menuItemRegistration.Text = "Registration...";
            menuItemRegistration.Click += new EventHandler(Registration_Click);
            menuItemAbout.Text = "About...";
            menuItemAbout.Click += new EventHandler(About_Click);


            checkBoxConnectOnStartup.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            checkBoxConnectOnStartup.Bounds = new Rectangle(26, 148, 140, 20);
            checkBoxConnectOnStartup.Text = "Connect on Startup";
            checkBoxConnectOnStartup.CheckStateChanged += new EventHandler(ConnectOnStartup_CheckStateChanged);
            this.Text="Tortavo Remote";
            InitializeControls();
        }


        /// <summary>
        /// Last start-up step, called from OnDelayedInit. It creates the dispatcher, the three
        /// ImageLabel headers and the socket slots, and wires the remaining control events and
        /// icons. It then loads settings, runs the registration check, sets the disconnected
        /// status, builds the letter indexes and hides the splash. Finally it either connects at
        /// once, when the stored settings ask for it, or shows the connect panel.
        /// </summary>
        private void InitializeControls()
        {
            // Must exist before any connection opens, because every socket callback except receive
            // posts through it.
            uiDispatcher = new UiDispatcher(this);

            marqueeLabel.BackColor = System.Drawing.Color.Black;
            marqueeLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));

            marqueeLabel.Bounds = new System.Drawing.Rectangle(56, 4, 190, 22);
            marqueeLabel.Parent = controlPanel;

            // Header above the playlist showing the current playlist name. Tapping its image opens
            // playlistSelectMenu just below it.
            playlistLabel = new ImageLabel();
            playlistLabel.Parent = nowPlayingPanel;
            playlistLabel.Bounds = new System.Drawing.Rectangle(0, 0, 240, 22);
            playlistLabel.BorderStyle = BorderStyle.None;
            playlistLabel.BackColor = Color.LightGray;
            playlistLabel.Text = "Select Playlist";
            playlistLabel.ImageButtonDown = dropDownImages.Images[0];
            playlistLabel.ImageButtonUp = dropDownImages.Images[1];
            playlistLabel.ContextMenu = playlistSelectMenu;

            // Same header on the library panel. syncPlaylist lines and ManagePlaylist_Click update
            // both labels together.
            libraryPlaylistLabel = new ImageLabel();
            libraryPlaylistLabel.Parent = libraryPanel;
            libraryPlaylistLabel.Bounds = new System.Drawing.Rectangle(0, 0, 240, 22);
            libraryPlaylistLabel.BorderStyle = BorderStyle.None;
            libraryPlaylistLabel.BackColor = Color.LightGray;
            libraryPlaylistLabel.Text = "Select Playlist";
            libraryPlaylistLabel.ImageButtonDown = dropDownImages.Images[0];
            libraryPlaylistLabel.ImageButtonUp = dropDownImages.Images[1];
            libraryPlaylistLabel.ContextMenu = playlistSelectMenu;
            libraryPlaylistLabel.ImageClicked += new EventHandler(LibraryPlaylistLabel_ImageClicked);

            // Text link on the connect panel that reads the device's local address again.
            refreshLink = new ImageLabel();
            refreshLink.Parent = connectPanel;
            refreshLink.BringToFront();
            refreshLink.Bounds = new System.Drawing.Rectangle(8, 198, 38, 14);
            refreshLink.BorderStyle = BorderStyle.None;
            refreshLink.BackColor = Color.White;
            refreshLink.ForeColor = Color.Blue;
            refreshLink.FontSize = 8;
            refreshLink.FontStyle = System.Drawing.FontStyle.Underline;
            refreshLink.Text = "Refresh";

            playlistLabel.ImageButtonDown = dropDownImages.Images[0];
            playlistLabel.ImageButtonUp = dropDownImages.Images[1];
            playlistLabel.ContextMenu = playlistSelectMenu;
            playlistLabel.ImageClicked += new EventHandler(PlaylistLabel_ImageClicked);

            libraryPlaylistLabel.ImageButtonDown = dropDownImages.Images[0];
            libraryPlaylistLabel.ImageButtonUp = dropDownImages.Images[1];
            libraryPlaylistLabel.ContextMenu = playlistSelectMenu;

            refreshLink.ImageClicked += new EventHandler(RefreshAddress_Click);

            // Slots start null; GetAvailableSocket fills them with new clients on demand.
            sockets = new SocketClient[10];
            // OnLineReceived is triggered by Socket_Receive for each completed line.
            lineReceived += new EventHandler(OnLineReceived);

            playlistBox.SelectedIndexChanged += new System.EventHandler(PlaylistBox_SelectedIndexChanged);

            // Server lines are parsed in this handler, which runs when OnLineReceived selects the
            // newest line.
            messageList.SelectedIndexChanged += new System.EventHandler(MessageList_SelectedIndexChanged);
            playlistBox.SelectedIndexChanged += new System.EventHandler(PlaylistBox_SelectedIndexChanged);

            // Icons are appended in the order that the toolbar buttons' ImageIndex values assume.
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.add.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.play.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.up.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.down.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.delete.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.connect.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.disconnect.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.alpha.ico"), 16, 16));
            toolBarImages.Images.Add(new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("TortavoRemote.playlist.ico"), 16, 16));


            // Volume drag works on both the filled bar and its base. They share the left edge at x
            // 128, so e.X means the same width in both.
            pictureBoxVolume.MouseUp += new MouseEventHandler(Volume_MouseUp);
            pictureBoxVolume.MouseMove += new MouseEventHandler(Volume_MouseMove);
            pictureBoxVolume.MouseDown += new MouseEventHandler(Volume_MouseDown);
            pictureBoxVolumeBase.MouseUp += new MouseEventHandler(VolumeBase_MouseUp);
            pictureBoxVolumeBase.MouseDown += new MouseEventHandler(VolumeBase_MouseDown);
            pictureBoxVolumeBase.MouseMove += new MouseEventHandler(VolumeBase_MouseMove);
            // Slider drag likewise works on the thumb and the track, both of which start at x 48.
            pictureBoxSlider.MouseDown += new MouseEventHandler(Slider_MouseDown);
            pictureBoxSlider.MouseMove += new MouseEventHandler(Slider_MouseMove);
            pictureBoxSlider.MouseUp += new MouseEventHandler(Slider_MouseUp);
            pictureBoxSliderBackground.MouseDown += new MouseEventHandler(SliderBackground_MouseDown);
            pictureBoxSliderBackground.MouseMove += new MouseEventHandler(SliderBackground_MouseMove);
            pictureBoxSliderBackground.MouseUp += new MouseEventHandler(SliderBackground_MouseUp);
            pictureBoxPlay.Click += new EventHandler(Play_Click);
            pictureBoxPlay.MouseUp += new MouseEventHandler(Play_MouseUp);
            pictureBoxPlay.MouseDown += new MouseEventHandler(Play_MouseDown);
            pictureBoxStop.Click += new EventHandler(Stop_Click);
            pictureBoxStop.MouseUp += new MouseEventHandler(Stop_MouseUp);
            pictureBoxStop.MouseDown += new MouseEventHandler(Stop_MouseDown);
            pictureBoxMute.Click += new EventHandler(Mute_Click);


            // Add button. With a folder node selected, the leaves under it go through
            // AddNodeToPlaylist. With a leaf selected, a demo tag shows the radio nag; otherwise
            // an add@ command with the node's tag is sent, and the title is listed only if the
            // send succeeds. Selecting an artist has already built its album children in
            // LibraryTree_AfterSelect, so an artist takes the folder path. Errors are logged with
            // the prefix held in functionName.
            pictureBoxAddTo.Click += new EventHandler((object sender, EventArgs e) =>
                {
                    string functionName = "6 ";
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        if (libraryTree.SelectedNode != null)
                        {
                            if (libraryTree.SelectedNode.GetNodeCount(false) >= 1)
                            {
                                AddNodeToPlaylist(libraryTree.SelectedNode);
                                // Reset so that a failure or demo item in this add does not block
                                // the next one.
                                addAllowed = true;
                            }
                            else
                            {
                                // A leaf without a tag throws here and ends in the catch below, so
                                // nothing is added.
                                if (libraryTree.SelectedNode.Tag.Equals("Demo"))
                                {
                                    MessageBox.Show(radioNagMessage);
                                }
                                else if (SendCommand("add@" + libraryTree.SelectedNode.Tag))
                                {
                                    playlistBox.Items.Add(libraryTree.SelectedNode.Text);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(functionName + ex.Message);
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }
                });
            // Shows the pressed look while held; AddTo_MouseUp restores the released image.
            pictureBoxAddTo.MouseDown += new MouseEventHandler((object sender, MouseEventArgs e) =>
                {
                    pictureBoxAddTo.Image = addToImages.Images[0];
                });
            pictureBoxAddTo.MouseUp += new MouseEventHandler(AddTo_MouseUp);
            libraryTree.AfterSelect += new TreeViewEventHandler(LibraryTree_AfterSelect);
            playlistBox.SelectedIndexChanged += new System.EventHandler(PlaylistBox_SelectedIndexChanged);
            pictureBoxNext.MouseDown += new MouseEventHandler(Next_MouseDown);
            pictureBoxNext.MouseUp += new MouseEventHandler(Next_MouseUp);
            pictureBoxNext.Click += new EventHandler(Next_Click);

            pictureBoxPrev.MouseDown += new MouseEventHandler(Prev_MouseDown);
            pictureBoxPrev.MouseUp += new MouseEventHandler(Prev_MouseUp);
            pictureBoxPrev.Click += new EventHandler(Prev_Click);
            pictureBoxPause.MouseDown += new MouseEventHandler(Pause_MouseDown);
            pictureBoxPause.MouseUp += new MouseEventHandler(Pause_MouseUp);
            pictureBoxPause.Click += new EventHandler(Pause_Click);
            serverTextBox.GotFocus += new EventHandler(Server_GotFocus);
            serverTextBox.LostFocus += new EventHandler(Server_LostFocus);
            portTextBox.GotFocus += new EventHandler(Port_GotFocus);
            portTextBox.LostFocus += new EventHandler(Port_LostFocus);
            menuItemFullScreen.Click += new EventHandler(FullScreen_Click);
            // Settings must load before the check, since they supply the registration code.
            LoadSettings();
            // Only a passing check gives registrationState the marker string. Otherwise it keeps
            // its earlier value, which the loaders and CheckNag treat as unregistered.
            if (InTheHand.Registration.Check(registrationData, registrationCode))
            {
                registrationState = System.Text.Encoding.ASCII.GetString(registeredMarker, 0, registeredMarker.Length);
            }
            else
            {
                // SaveSettings calls ToString on the code, so a missing stored code is replaced
                // with an empty string.
                if (registrationCode == null)
                {
                    registrationCode = "";
                }
            }
            // The playlist editing buttons and the alphabet button appear only on the panels that
            // use them (see ToolBar_ButtonClick).
            buttonMoveDown.Visible = false;
            buttonMoveUp.Visible = false;
            buttonDelete.Visible = false;
            buttonAlphabet.Visible = false;
            // Brings the connect panel forward, clears the status texts, and enables loading when
            // music.xml exists.
            SetStatus("disconnected");
            ShowLocalAddress();
            // 27 slots let letter slots 1 to 26 be indexed directly. Slot 0 stays 0, and
            // JumpToLetter uses it to mean the first child of a root.
            musicLetterIndex = new int[27];
            musicLetterIndex.SetValue(0,0);
            videoLetterIndex = new int[27];
            videoLetterIndex.SetValue(0, 0);
            radioLetterIndex = new int[27];
            radioLetterIndex.SetValue(0, 0);
            pictureBoxAb.Click += new EventHandler(LetterAb_Click);
            pictureBoxCde.Click += new EventHandler(LetterCde_Click);
            pictureBoxFgh.Click += new EventHandler(LetterFgh_Click);
            pictureBoxIjk.Click += new EventHandler(LetterIjk_Click);
            pictureBoxLmn.Click += new EventHandler(LetterLmn_Click);
            pictureBoxOpq.Click += new EventHandler(LetterOpq_Click);
            pictureBoxRst.Click += new EventHandler(LetterRst_Click);
            pictureBoxUvw.Click += new EventHandler(LetterUvw_Click);
            pictureBoxXyz.Click += new EventHandler(LetterXyz_Click);
            libraryTree.Bounds = new System.Drawing.Rectangle(14, 40, 226, 230);
            // The splash stays up until the whole set-up has run.
            splashPanel.Visible = false;
            pictureBoxCreate.Click += new EventHandler(CreateButton_Click);
            pictureBoxLoad.Click += new EventHandler(LoadLibrary_Click);
            pictureBoxConnect.Click += new EventHandler(Connect_Click);
            pictureBoxDisconnect.Click += new EventHandler(Disconnect_Click);
            progressBar.Visible = false;

            readyTicks = Environment.TickCount;
            // Start minus ready, so a start-up that took 1500 ticks stores -1500.
            startupTicks = startTicks - readyTicks;
            Cursor.Current = Cursors.Default;
            // Auto-connect reuses the Connect button handler with placeholder arguments and opens
            // the now playing view straight away. Otherwise the user starts on the connect panel.
            if (settings.Connect)
            {
                object connectSender = new object();
                EventArgs connectArgs = new EventArgs();
                Connect_Click(connectSender, connectArgs);
                nowPlayingPanel.BringToFront();
                ShowPlaylistButtons(true);
            }
            else
            {
                connectPanel.BringToFront();
            }
        }

        private static void RunApplication()
        {
            // Application.Run shows the form and pumps messages until it closes, so closing the
            // form after registration ends the program.
            Application.Run(new RemoteForm());
        }

        /// <summary>
        /// Single-threaded apartment for the UI thread, as Windows Forms expects.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            RunApplication();
        }

        /// <summary>
        /// While unregistered, shows the nag box for every even, nonzero count, then sends resume
        /// once the box is dismissed, since MessageBox.Show blocks until then. With counts 1, 2, 3,
        /// 4 the box appears for 2 and 4; a count of 0 never shows it. The count comes from the
        /// third field of a currentMedia1 line.
        /// </summary>
        private void CheckNag(int count)
        {
            if (registrationState != System.Text.Encoding.ASCII.GetString(registeredMarker, 0, registeredMarker.Length) && (count != 0) && ((count % 2) == 0))
            {
                MessageBox.Show(nagMessage);
                SendCommand("resume");
            }
        }
        /// <summary>
        /// Opens a separate file connection (type 2) and asks the server for the named file on it.
        /// SendTo sends only if the new socket reports it is connected at that moment. When Connect
        /// returns -1, the slot lookup inside SendTo throws and is reported there.
        /// </summary>
        private void RequestFile(string fileName)
        {
            int index = Connect(2, serverTextBox.Text, portTextBox.Text);
            SendTo("sendfileheader@" + fileName, index);
        }
        /// <summary>
        /// Same as RequestFile but with the image file header command.
        /// </summary>
        private void RequestImageFile(string fileName)
        {
            int index = Connect(2, serverTextBox.Text, portTextBox.Text);
            SendTo("sendImagefileheader@" + fileName, index);
        }
        /// <summary>
        /// Records a position for a letter slot only while that slot still holds 0, so the first
        /// entry seen for a letter wins. For example, Music entries Beatles at position 3 and Blur
        /// at 7 both map to slot 2, which keeps 3. An unknown category changes nothing.
        /// </summary>
        private void SetLetterIndex(int letter, string category, int position)
        {
            switch (category)
            {
                case ("Music"):
                    if (musicLetterIndex.GetValue(letter).Equals(0))
                    { 
                        musicLetterIndex.SetValue(position, letter);
                    }
                    break;
                case ("Video"):
                    if (videoLetterIndex.GetValue(letter).Equals(0))
                    {
                        videoLetterIndex.SetValue(position, letter);
                    }
                    break;
                case ("Radio"):
                    if (radioLetterIndex.GetValue(letter).Equals(0))
                    {
                        radioLetterIndex.SetValue(position, letter);
                    }
                    break;
            }
        }
        /// <summary>
        /// Maps the lower-cased first character of name to a letter slot and records the position
        /// there. The letter table is built once into SharedCaches.Lookup and reused. Empty names
        /// are skipped, and so are first characters outside a to z, such as digits or punctuation,
        /// because the lookup returns null for them. The switch shifts table value n to slot n+1:
        /// Madonna gives m, value 12, slot 13.
        /// </summary>
        private void IndexByLetter(string name, string category, int position)
        { 
            if (SharedCaches.Lookup == null)
            {
                // 52 buckets at load factor 0.5 hold the 26 keys.
                Hashtable letters = new Hashtable(52, .5f);
                letters.Add("a", 0);
                letters.Add("b", 1);
                letters.Add("c", 2);
                letters.Add("d", 3);
                letters.Add("e", 4);
                letters.Add("f", 5);
                letters.Add("g", 6);
                letters.Add("h", 7);
                letters.Add("i", 8);
                letters.Add("j", 9);
                letters.Add("k", 10);
                letters.Add("l", 11);
                letters.Add("m", 12);
                letters.Add("n", 13);
                letters.Add("o", 14);
                letters.Add("p", 15);
                letters.Add("q", 16);
                letters.Add("r", 17);
                letters.Add("s", 18);
                letters.Add("t", 19);
                letters.Add("u", 20);
                letters.Add("v", 21);
                letters.Add("w", 22);
                letters.Add("x", 23);
                letters.Add("y", 24);
                letters.Add("z", 25);
                SharedCaches.Lookup = letters;
            }
            // The Substring below needs at least one character.
            if (name != "")
            {
                string first = name.Substring(0, 1).ToLower();
                object letterIndex = SharedCaches.Lookup[first];
                if (letterIndex != null)
                {
                    switch ((int)letterIndex)
                    {
                        case (0):
                            SetLetterIndex(1, category, position);
                            break;
                        case (1):
                            SetLetterIndex(2, category, position);
                            break;
                        case (2):
                            SetLetterIndex(3, category, position);
                            break;
                        case (3):
                            SetLetterIndex(4, category, position);
                            break;
                        case (4):
                            SetLetterIndex(5, category, position);
                            break;
                        case (5):
                            SetLetterIndex(6, category, position);
                            break;
                        case (6):
                            SetLetterIndex(7, category, position);
                            break;
                        case (7):
                            SetLetterIndex(8, category, position);
                            break;
                        case (8):
                            SetLetterIndex(9, category, position);
                            break;
                        case (9):
                            SetLetterIndex(10, category, position);
                            break;
                        case (10):
                            SetLetterIndex(11, category, position);
                            break;
                        case (11):
                            SetLetterIndex(12, category, position);
                            break;
                        case (12):
                            SetLetterIndex(13, category, position);
                            break;
                        case (13):
                            SetLetterIndex(14, category, position);
                            break;
                        case (14):
                            SetLetterIndex(15, category, position);
                            break;
                        case (15):
                            SetLetterIndex(16, category, position);
                            break;
                        case (16):
                            SetLetterIndex(17, category, position);
                            break;
                        case (17):
                            SetLetterIndex(18, category, position);
                            break;
                        case (18):
                            SetLetterIndex(19, category, position);
                            break;
                        case (19):
                            SetLetterIndex(20, category, position);
                            break;
                        case (20):
                            SetLetterIndex(21, category, position);
                            break;
                        case (21):
                            SetLetterIndex(22, category, position);
                            break;
                        case (22):
                            SetLetterIndex(23, category, position);
                            break;
                        case (23):
                            SetLetterIndex(24, category, position);
                            break;
                        case (24):
                            SetLetterIndex(25, category, position);
                            break;
                        case (25):
                            SetLetterIndex(26, category, position);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the tree from music.xml next to the executable. The top element's count
        /// attribute gives the total for the percentage. Each element one level down becomes a
        /// child of the new Music root: it is named by its second attribute, indexed by letter, and
        /// tagged with its inner XML wrapped in &lt;albums&gt;, so LibraryTree_AfterSelect builds
        /// the albums only when the artist is opened. A missing file shows a message and sets the
        /// failed status; other errors are shown and logged.
        /// </summary>
        private void LoadMusicLibrary()
        {
            string functionName = "1";
            string docname = @"\music.xml";
            try
            {
                // Detached while nodes are added so tree changes do not run the expansion handler,
                // then attached again after a successful load.
                libraryTree.AfterSelect -= new TreeViewEventHandler(LibraryTree_AfterSelect);

                SetStatus("beginloadData");
                debugTextBox.Text = debugTextBox.Text + "Begin LTD" + Convert.ToString(DateTime.Now) + "\r\n";
                libraryReader = new XmlTextReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + docname);
                // With no resolver, the reader does not fetch external resources that the file
                // references.
                libraryReader.XmlResolver = null;

                libraryTree.BeginUpdate();
                // Clearing makes Music root 0. The video and radio loaders append roots 1 and 2
                // without clearing, so they must run after this one, in that order.
                libraryTree.Nodes.Clear();
                libraryTree.Nodes.Add(new TreeNode("Music"));

                TreeNode root = libraryTree.Nodes[0];
                int position = 0;
                nextProgressStep = -1;
                progressPercent = 0;
                double total = 0;

                while (libraryReader.Read())
                {
                    if (libraryReader.Depth == 0 && libraryReader.HasAttributes)
                    {
                        total = Convert.ToDouble(libraryReader["count"]);
                    }
                    if (libraryReader.Depth == 1 && libraryReader.HasAttributes)
                    {
                        root.Nodes.Add(new TreeNode(libraryReader[1].ToString()));
                        IndexByLetter(libraryReader[1].ToString(), "Music", position);
                        // ReadInnerXml also moves the reader past this element, so the loop does
                        // not visit the albums one by one.
                        root.Nodes[position].Tag = "<albums>" + libraryReader.ReadInnerXml() + "</albums>";
                        position++;
                        if (total != 0)
                        {
                            // Example with a count of 200: position 1 gives 0.5, which
                            // Convert.ToInt16 rounds to 0. That passes the initial -1 step and
                            // sets the next step to 5, so the label next changes at position 10 (5
                            // %).
                            progressPercent = Convert.ToInt16((Convert.ToDouble(position) / total) * (double)100);
                            if (progressPercent >= nextProgressStep)
                            {
                                nextProgressStep = progressPercent + 5;
                                loadStatusLabel.Text = "Loading Music: " + progressPercent.ToString() + " %";
                                loadPanel.Refresh();

                                loadStatusLabel.Refresh();

                            }
                        }
                    }
                }

                libraryTree.AfterSelect += new TreeViewEventHandler(LibraryTree_AfterSelect);
                SetStatus("endloadData");
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("Music library not found, re-create library and try again");
                Logger.WriteLog("Database not found, re-create database and try again");
                SetStatus("failloadData");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show("LoadData:" + ex.Message);
            }
            finally
            {
                // Ends the tree update, logs the end time and releases the reader, however the
                // load ended.
                libraryTree.EndUpdate();
                debugTextBox.Text = debugTextBox.Text + "end LTD" + Convert.ToString(DateTime.Now) + "\r\n";
                libraryReader.Close();
                libraryReader = null;
            }
        }
        /// <summary>
        /// Appends the Video root after Music and fills it from video.xml the same way, except that
        /// each entry is a leaf. An unregistered copy tags each leaf Demo, so adding it shows the
        /// nag. A registered copy tags it with the entry's first attribute, which add@ commands
        /// send later.
        /// </summary>
        private void LoadVideoLibrary()
        {
            string functionName = "1";
            string docname = @"\video.xml";
            try
            {

                libraryTree.AfterSelect -= new TreeViewEventHandler(LibraryTree_AfterSelect);
                SetStatus("beginloadDataVideo");
                debugTextBox.Text = debugTextBox.Text + "Begin LTD" + Convert.ToString(DateTime.Now) + "\r\n";
                libraryReader = new XmlTextReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + docname);
                libraryReader.XmlResolver = null;

                libraryTree.BeginUpdate();
                libraryTree.Nodes.Add(new TreeNode("Video"));
                // Assumes Music is root 0, which holds when LoadMusicLibrary ran first.
                TreeNode root = libraryTree.Nodes[1];
                int position = 0;
                nextProgressStep = -1;
                progressPercent = 0;
                double total = 0;
                while (libraryReader.Read())
                {
                    if (libraryReader.Depth == 0 && libraryReader.HasAttributes)
                    {
                        total = Convert.ToDouble(libraryReader["count"]);
                    }
                    if (libraryReader.Depth == 1 && libraryReader.HasAttributes)
                    {
                        root.Nodes.Add(new TreeNode(libraryReader[1].ToString()));
                        IndexByLetter(libraryReader[1].ToString(), "Video", position);

                        if (registrationState != System.Text.Encoding.ASCII.GetString(registeredMarker, 0, registeredMarker.Length))
                        {
                            root.Nodes[position].Tag = "Demo";
                        }
                        else
                        {
                            root.Nodes[position].Tag = libraryReader[0].ToString();
                        }
                        position++;
                        if (total != 0)
                        {
                            progressPercent = Convert.ToInt16((Convert.ToDouble(position) / total) * (double)100);
                            if (progressPercent >= nextProgressStep)
                            {
                                nextProgressStep = progressPercent + 5;
                                loadStatusLabel.Text = "Loading Video: " + progressPercent.ToString() + " %";
                                loadPanel.Refresh();
                                loadStatusLabel.Refresh();
                            }
                        }
                    }
                }

                libraryTree.AfterSelect += new TreeViewEventHandler(LibraryTree_AfterSelect);
                SetStatus("endloadDataVideo");
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("Music library not found, re-create library and try again");
                Logger.WriteLog("Database not found, re-create database and try again");
                SetStatus("failloadData");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show("LoadData:" + ex.Message);
            }
            finally
            {
                libraryTree.EndUpdate();
                debugTextBox.Text = debugTextBox.Text + "end LTD" + Convert.ToString(DateTime.Now) + "\r\n";
                libraryReader.Close();
                libraryReader = null;
            }
        }
        /// <summary>
        /// Appends the Radio root as node 2 and fills it from radio.xml, with the same leaf and
        /// demo tagging as the video loader.
        /// </summary>
        private void LoadRadioLibrary()
        {
            string functionName = "1";
            string docname = @"\radio.xml";
            try
            {

                libraryTree.AfterSelect -= new TreeViewEventHandler(LibraryTree_AfterSelect);
                SetStatus("beginloadDataRadio");
                debugTextBox.Text = debugTextBox.Text + "Begin LTD" + Convert.ToString(DateTime.Now) + "\r\n";
                libraryReader = new XmlTextReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + docname);
                libraryReader.XmlResolver = null;

                libraryTree.BeginUpdate();
                libraryTree.Nodes.Add(new TreeNode("Radio"));
                TreeNode root = libraryTree.Nodes[2];
                int position = 0;
                nextProgressStep = -1;
                progressPercent = 0;
                double total = 0;
                while (libraryReader.Read())
                {
                    if (libraryReader.Depth == 0 && libraryReader.HasAttributes)
                    {
                        total = Convert.ToDouble(libraryReader["count"]);
                    }
                    if (libraryReader.Depth == 1 && libraryReader.HasAttributes)
                    {
                        root.Nodes.Add(new TreeNode(libraryReader[1].ToString()));
                        IndexByLetter(libraryReader[1].ToString(), "Radio", position);
                        if (registrationState != System.Text.Encoding.ASCII.GetString(registeredMarker, 0, registeredMarker.Length))
                        {
                            root.Nodes[position].Tag = "Demo";
                        }
                        else
                        {
                            root.Nodes[position].Tag = libraryReader[0].ToString();
                        }
                        position++;
                        if (total != 0)
                        {
                            progressPercent = Convert.ToInt16((Convert.ToDouble(position) / total) * (double)100);
                            if (progressPercent >= nextProgressStep)
                            {
                                nextProgressStep = progressPercent + 5;
                                loadStatusLabel.Text = "Loading Radio: " + progressPercent.ToString() + " %";
                                loadStatusLabel.Refresh();
                                loadPanel.Refresh();
                            }

                        }
                    }
                }

                libraryTree.AfterSelect += new TreeViewEventHandler(LibraryTree_AfterSelect);
                SetStatus("endloadDataRadio");
            }
            catch (FileNotFoundException)
            {
                MessageBox.Show("Music library not found, re-create library and try again");
                Logger.WriteLog("Database not found, re-create database and try again");
                SetStatus("failloadData");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show("LoadData:" + ex.Message);
            }
            finally
            {
                libraryTree.EndUpdate();
                debugTextBox.Text = debugTextBox.Text + "end LTD" + Convert.ToString(DateTime.Now) + "\r\n";
                libraryReader.Close();
                libraryReader = null;
            }
        }
        /// <summary>
        /// Copies an XML subtree into the tree. Each child element becomes a tree node titled by
        /// its second attribute and is then filled in turn. An element with no children is a leaf:
        /// its tag takes the first attribute (the value add@ sends) and its text the second. The
        /// target must start with no children, because each new node is fetched back by its loop
        /// index.
        /// </summary>
        private void AddXmlNodes(XmlNode source, TreeNode target)
        {
            if (source.HasChildNodes)
            {
                XmlNode currentNode;
                TreeNode nextNode;
                XmlNodeList nodeEntries = source.ChildNodes;
                for (int stepper = 0; stepper < nodeEntries.Count; stepper++)
                {
                    currentNode = source.ChildNodes[stepper];
                    target.Nodes.Add(new TreeNode(currentNode.Attributes.Item(1).InnerText));
                    nextNode = target.Nodes[stepper];
                    AddXmlNodes(currentNode, nextNode);
                }
            }
            else
            {
                target.Tag = source.Attributes.Item(0).InnerText;
                target.Text = source.Attributes.Item(1).InnerText;
            }
        }
        /// <summary>
        /// Walks the subtree depth first and queues each leaf on the server. A leaf is listed only
        /// when its add@ send succeeds. Once addAllowed is false, the remaining leaves of this call
        /// skip the send. For a folder of three tracks where the second send fails, only the first
        /// track is listed. A demo leaf shows the nag once and blocks the rest.
        /// </summary>
        private void AddNodeToPlaylist(TreeNode node)
        {
            if (node.GetNodeCount(false) >= 1)
            {
                for (int child = 0; child < node.GetNodeCount(false); child++)
                {
                    AddNodeToPlaylist(node.Nodes[child]);
                }
            }
            else
            {

                if (addAllowed && node.Tag.Equals("Demo"))
                {
                    MessageBox.Show(radioNagMessage);
                    addAllowed = false;
                }

                if (addAllowed && SendCommand("add@" + node.Tag))
                {
                    playlistBox.Items.Add(node.Text);
                }
                else
                {
                    addAllowed = false;
                }
            }
        }

        /// <summary>
        /// Derives the playlist buttons and transport images from the selected row. With no row
        /// selected, the buttons are disabled and idle images are shown. Otherwise previous is off
        /// on row 0, and next is off on the last row unless Tools loop is checked; move down stays
        /// off on the last row either way. Example with 5 rows, row 4 selected and loop on: canNext
        /// is true and next shows image 6, but move down is disabled because 4 is not below 4.
        /// </summary>
        private void UpdatePlaylistControls()
        {
            int selected = playlistBox.SelectedIndex;
            if (selected == -1)
            {
                buttonMoveUp.Enabled = false;
                buttonMoveDown.Enabled = false;
                buttonDelete.Enabled = false;
                pictureBoxPrev.Image = controlImages.Images[5];
                pictureBoxNext.Image = controlImages.Images[8];
                pictureBoxPause.Image = controlImages.Images[13];
                pictureBoxPlay.Image = playImages.Images[2];
                pictureBoxStop.Image = controlImages.Images[2];
                hasSelection = false;
            }
            else
            {
                pictureBoxPause.Image = controlImages.Images[11];
                pictureBoxPlay.Image = playImages.Images[0];
                pictureBoxStop.Image = controlImages.Images[0];

                hasSelection = true;
                if (selected == 0)
                {
                    buttonMoveUp.Enabled = false;
                    pictureBoxPrev.Image = controlImages.Images[5];
                    canPrev = false;
                }
                else
                {
                    buttonMoveUp.Enabled = true;
                    pictureBoxPrev.Image = controlImages.Images[3];
                    canPrev = true;
                }
                if (selected == playlistBox.Items.Count - 1 && (menuItemToolsLoop.Checked == false))
                {
                    buttonMoveDown.Enabled = false;
                    pictureBoxNext.Image = controlImages.Images[8];
                    canNext = false;
                }
                else
                {
                    buttonMoveDown.Enabled = selected < playlistBox.Items.Count - 1;
                    pictureBoxNext.Image = controlImages.Images[6];
                    canNext = true;
                }
                if (selected == -1)
                {
                    buttonDelete.Enabled = false;
                }
                else
                {
                    buttonDelete.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Switches the connection-dependent controls. Convert.ToInt16 turns the bool into 0 or 1
        /// to pick each image: while disconnected, the connect picture is enabled with image 1 and
        /// the disconnect picture gets image 0. Shuffle, loop and library creation are enabled only
        /// while connected.
        /// </summary>
        private void SetDisconnected(bool disconnected)
        {
            pictureBoxConnect.Enabled = disconnected;
            pictureBoxConnect.Image = connectImages.Images[Convert.ToInt16(disconnected)];

            pictureBoxDisconnect.Enabled = !disconnected;
            pictureBoxDisconnect.Image = disconnectImages.Images[Convert.ToInt16(!disconnected)];
            buttonConnected.Visible = !disconnected;
            buttonDisconnected.Visible = disconnected;
            menuItemShuffle.Enabled = !disconnected;
            menuItemLoop.Enabled = !disconnected;
            menuItemToolsShuffle.Enabled = !disconnected;
            menuItemToolsLoop.Enabled = !disconnected;
            menuItemCreateLibrary.Enabled = !disconnected;
            pictureBoxCreate.Enabled = !disconnected;
            if (!disconnected)
            {
                pictureBoxCreate.Image = libraryButtonImages.Images[1];
            }
            else
            {
                pictureBoxCreate.Image = libraryButtonImages.Images[0];
            }
        }
        private void ShowPlaylistButtons(bool visible)
        {
            buttonMoveDown.Visible = visible;
            buttonMoveUp.Visible = visible;
            buttonDelete.Visible = visible;
        }
        /// <summary>
        /// Moves the panels and labels for a named stage of loading, downloading or creating the
        /// library. It then enables the Load button and Reload menu when music.xml exists and the
        /// stage allows it. Stage names map to case numbers through a table built once into
        /// SharedCaches.Cache. A name missing from the table gives null, and unboxing null throws
        /// to the caller.
        /// </summary>
        private void SetStatus(string status)
        {
            if (SharedCaches.Cache == null)
            {
                Hashtable states = new Hashtable(28, .5f);
                states.Add("beginloadData", 0);
                states.Add("beginloadDataVideo", 1);
                states.Add("beginloadDataRadio", 2);
                states.Add("failloadData", 3);
                states.Add("endloadData", 4);
                states.Add("endloadDataVideo", 5);
                states.Add("endloadDataRadio", 6);
                states.Add("beginReceive", 7);
                states.Add("endReceive", 8);
                states.Add("beginCreate", 9);
                states.Add("endCreate", 10);
                states.Add("reset", 11);
                states.Add("disconnected", 12);
                SharedCaches.Cache = states;
            }
            // Stays true only for endloadDataRadio, endReceive, reset and disconnected. Every
            // other stage leaves the load controls unchanged while music.xml exists.
            bool enableLoad = true;
                switch ((int)SharedCaches.Cache[status])
                {
                    case (0):
                        {
                            this.Refresh();
                            loadPanel.BringToFront();
                            loadPanel.Visible=true;
                            loadStatusLabel.Text = "Loading Music: 0 %";
                            enableLoad = false;
                            loadPanel.Refresh();
                            break;
                        }
                    case (1):
                        {
                            loadPanel.BringToFront();
                            loadStatusLabel.Text = "Loading Video: 0 %";
                            enableLoad = false;
                            loadPanel.Refresh();
                            break;
                        }
                    case (2):
                        {
                            loadPanel.BringToFront();
                            loadStatusLabel.Text = "Loading Radio: 0 %";
                            enableLoad = false;
                            loadPanel.Refresh();
                            break;
                        }
                    case (3):
                        {
                            loadStatusLabel.Text = "Library not found!";
                            connectPanel.BringToFront();
                            enableLoad = false;
                            break;
                        }
                    case (4):
                        {
                            loadPanel.BringToFront();
                            loadStatusLabel.Text = "Music: Completed";
                            enableLoad = false;
                            createPanel.Refresh();
                            break;
                        }
                    case (5):
                        {
                            loadPanel.BringToFront();
                            loadStatusLabel.Text = "Video: Completed";
                            enableLoad = false;
                            createPanel.Refresh();
                            break;
                        }
                    case (6):
                        {
                            loadPanel.BringToFront();
                            loadStatusLabel.Text = "Radio: Completed";
                            // Radio is the last of the three loads, so its completion hides the
                            // load panel.
                            loadPanel.Visible=false;
                            createPanel.Refresh();
                            break;
                        }
                    case (7):
                        {
                            createPanel.BringToFront();
                            createPanel.Visible = true;
                            createStatusLabel.Text = "Downloading Library: 0 % ";
                            enableLoad = false;
                            break;
                        }
                    case (8):
                        {

                            createStatusLabel.Text = "Downloading Library: Completed";
                            createPanel.Refresh();
                            // This stage is set for each received file, so the download panel
                            // hides after every file.
                            createPanel.Visible = false;
                            break;

                        }
                    case (9):
                        {

                            this.Refresh();
                            createPanel.BringToFront();
                            createPanel.Visible = true;
                            createStatusLabel.Text = "Creating Library: 0%";
                            enableLoad = false;
                            break;
                        }
                    case (10):
                        {
                            createStatusLabel.Text = "Creating Library: Completed";
                            enableLoad = false;
                            break;
                        }
                    case (11):
                        {
                            createStatusLabel.Text = "";
                            loadStatusLabel.Text = "";
                            connectPanel.BringToFront();

                            break;
                        }
                    case (12):
                        {
                            connectPanel.BringToFront();
                            createStatusLabel.Text = "";
                            loadStatusLabel.Text = "";
                            // Shows the disabled look on the create button; SetDisconnected sets
                            // whether it is enabled.
                            pictureBoxCreate.Image = libraryButtonImages.Images[0];
                            ShowPlaylistButtons(false);

                            break;
                        }
                }


                // With music.xml missing, loading is disabled whatever the stage.
                FileInfo musicFile = new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\music.xml");
                if (musicFile.Exists)
                {
                    if (enableLoad)
                    {
                        pictureBoxLoad.Enabled = true;
                        pictureBoxLoad.Image = libraryButtonImages.Images[1];
                        menuItemReloadLibrary.Enabled = true;
                    }
                }
                else
                {
                    pictureBoxLoad.Enabled = false;
                    menuItemReloadLibrary.Enabled = false;
                    pictureBoxLoad.Image = libraryButtonImages.Images[0];
                }

        }
        /// <summary>
        /// Copies the server, port, code and options into settings and saves them. Loop and shuffle
        /// are read from the playlist menu copies, which the click handlers keep in step with the
        /// Tools copies.
        /// </summary>
        private void SaveSettings()
        {
            settings.ServerName = serverTextBox.Text;
            settings.Port = portTextBox.Text;
            settings.RegCode = registrationCode.ToString();
            settings.Loop = menuItemLoop.Checked;
            settings.Shuffle = menuItemShuffle.Checked;
            settings.Marquee = menuItemMarqueeOn.Checked;
            settings.Connect = checkBoxConnectOnStartup.Checked;

            settings.Save();

        }
        /// <summary>
        /// Creates the settings object and pushes its values into the controls. It sets both copies
        /// of loop and shuffle and keeps marquee On and Off opposite.
        /// </summary>
        private void LoadSettings()
        {
            settings = new ServerConfig();

            serverTextBox.Text = settings.ServerName;
            portTextBox.Text = settings.Port;
            registrationCode = settings.RegCode;
            menuItemLoop.Checked = settings.Loop;
            menuItemToolsLoop.Checked = settings.Loop;
            menuItemToolsShuffle.Checked = settings.Shuffle;
            menuItemShuffle.Checked = settings.Shuffle;
            menuItemMarqueeOn.Checked = settings.Marquee;
            menuItemMarqueeOff.Checked = !settings.Marquee;

            marqueeLabel.SetScrolling(settings.Marquee);

            checkBoxConnectOnStartup.Checked = settings.Connect;

        }

        /// <summary>
        /// Recomputes the button states on every selection change, including those made by the
        /// server's currentMedia1 lines.
        /// </summary>
        private void PlaylistBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdatePlaylistControls();
        }
        /// <summary>
        /// Parses the newest received line, splitting it on '@' into a command name and arguments,
        /// and updates the UI. The command table is built once into SharedCaches.Index. An unknown
        /// name unboxes null, and the catch logs it with the line. Examples:
        /// playstate@wmppsPlaying@215@Song shows Song in the marquee with a duration of 215;
        /// mute@True selects mute image 10; syncPlaylist@Party empties the playlist and names both
        /// headers Party.
        /// </summary>
        private void MessageList_SelectedIndexChanged(object sender, System.EventArgs e)
        {

            if (SharedCaches.Index == null)
            {
                Hashtable commands = new Hashtable(20, .5f);
                commands.Add("playstate", 0);
                commands.Add("currentMedia1", 1);
                commands.Add("librarycomplete", 2);
                commands.Add("sendPlaylist-syncPlaylist", 3);
                commands.Add("mute", 4);
                commands.Add("syncPlaylist", 5);
                commands.Add("add", 6);
                commands.Add("percent", 7);
                commands.Add("pl_reset", 8);
                SharedCaches.Index = commands;
            }

            string functionName = "4";
            try
            {
                // Dropping the older line in OnLineReceived clears the selection and raises this event.
                if (messageList.SelectedItem == null) return;
                string[] data = messageList.SelectedItem.ToString().Split('@');
                switch ((int)SharedCaches.Index[data[0]])
                {
                    case (0):
                        if (data.Length != 0)
                        {
                            if (data[1] == "wmppsPlaying")
                            {

                                marqueeLabel.Text = data[3];
                                playPosition = 0;
                                playDuration = Convert.ToDouble(data[2]);
                                pictureBoxArt.Image = null;
                            }
                        }
                        else
                        {
                            Logger.WriteLog("found it");
                        }
                        break;
                    case (1):
                        // Selecting the row runs UpdatePlaylistControls. A row number beyond the
                        // list throws and is logged.
                        playlistBox.SelectedIndex = Convert.ToInt16(data[1]);
                        CheckNag(Convert.ToInt16(data[2]));
                        break;
                    // Creation has finished, so each of the three library files is requested on
                    // its own connection.
                    case (2):
                        SetStatus("endCreate");
                        RequestFile("music.xml");
                        RequestFile("radio.xml");
                        RequestFile("video.xml");
                        break;
                    case (3):
                        RequestFile("playlist.xml");
                        break;
                    case (4):
                        int muteOffset = 0;
                        if (data[1] == "True")
                        {
                            muteOffset = 1;
                        }
                        else
                        {
                            muteOffset = 0;
                        }

                        pictureBoxMute.Image = controlImages.Images[9 + muteOffset];
                        break;
                    case (5):
                        playlistBox.Items.Clear();
                        UpdatePlaylistControls();

                        playlistLabel.Text = data[1];
                        libraryPlaylistLabel.Text = data[1];
                        break;
                    case (6):
                        playlistBox.Items.Add(data[1]);
                        break;
                    case (7):
                        createStatusLabel.Text = "Creating Library: " + data[1].ToString() + " %";
                        break;
                    case (8):
                        // No is the default answer; Yes asks the server to send the playlist
                        // again.
                        if(MessageBox.Show("The current playlist is out of sync would you like to resync now?", "TortavoRemote", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            SendCommand("syncplaylist@" + registrationState);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message + messageList.SelectedItem.ToString());

            }


        }

        /// <summary>
        /// Handles the toolbar buttons. It first hides the soft input panel and decides which extra
        /// buttons show: the playlist editing buttons for now playing (3) and for the edit buttons
        /// themselves (6 to 8), and the alphabet button for library (2) and alphabet (9). The
        /// switch then brings the right panel forward or runs the edit. When the library tree is
        /// empty, the create and load panels are raised over the library, with load on top.
        /// </summary>
        private void ToolBar_ButtonClick( object sender, ToolBarButtonClickEventArgs e ) 
        {
            inputPanel2.Enabled=false;
            if ( toolBar.Buttons.IndexOf( e.Button ) == 3 || (toolBar.Buttons.IndexOf( e.Button) >= 6 && toolBar.Buttons.IndexOf(e.Button)<=8))
            {
                ShowPlaylistButtons(true);
            }
            else
            {
                ShowPlaylistButtons(false);
            }
            if ((toolBar.Buttons.IndexOf( e.Button) == 2 ||(toolBar.Buttons.IndexOf( e.Button) == 9 )))
            {
                buttonAlphabet.Visible = true;
            }
            else
            {
                buttonAlphabet.Visible = false;
            }


            switch ( toolBar.Buttons.IndexOf( e.Button ) ) 
            {
                case (0):
                    connectPanel.BringToFront();
                    break;
                case (1):
                    connectPanel.BringToFront();
                    break;
                case (2):
                    libraryPanel.BringToFront();
                    if (libraryTree.Nodes.Count == 0)
                    {
                        createPanel.BringToFront();
                        loadPanel.BringToFront();
                    }
                    break;

                case (3):
                    nowPlayingPanel.BringToFront();
                    break;
                case (4):
                    ManagePlaylist_Click(sender, new EventArgs());
                    break;
                case (6):
                    MoveSelectedUp();
                    break;
                case (7):
                    MoveSelectedDown();
                    break;
                case (8):
                    RemoveSelected();
                    break;
                case (9):
                    // Toggles the strip, showing it when it is currently hidden.
                    ShowAlphabet(alphabetPanel.Visible==false);
                    break;
                case (5):
                    debugPanel.BringToFront();
                    break;
                case (10):                    
                    break;
            }

        } 
        /// <summary>
        /// Builds an artist's albums the first time the artist is selected. A tag starting with
        /// &lt;albums&gt; holds the XML stored by LoadMusicLibrary. The tag is parsed and then
        /// cleared, so the node is built at most once. Each album element becomes a child titled by
        /// its n attribute and filled by AddXmlNodes. Other nodes are only expanded. Errors are
        /// shown and logged.
        /// </summary>
        private void LibraryTree_AfterSelect( object sender, TreeViewEventArgs e ) 
        { 
            string functionName = "5";
            XmlDocument doc = new XmlDocument();

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                TreeNode selected = libraryTree.SelectedNode;
                if (selected.Tag != null && selected.Tag.ToString().StartsWith("<albums>"))
                {
                    libraryTree.BeginUpdate();
                    TreeNode child = new TreeNode();
                    doc.LoadXml(Convert.ToString(selected.Tag));
                    selected.Tag = null;
                    XmlNodeList xmlNodeEnum = doc.DocumentElement.ChildNodes;

                    for (int stepper = 0; stepper <= xmlNodeEnum.Count - 1; stepper++)
                    {
                        selected.Nodes.Add(new TreeNode(doc.DocumentElement.ChildNodes[stepper].Attributes.GetNamedItem(titleAttribute).InnerText));
                        child = selected.Nodes[stepper];
                        AddXmlNodes(xmlNodeEnum.Item(stepper), child);
                    }
                    selected.Expand();
                    libraryTree.EndUpdate();
                }
                else
                {
                    selected.Expand();
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("LoadDataExpand: "+ex.Message);
                Logger.WriteLog(functionName + ex.Message);
            }
            finally
            {
                doc = null;
                Cursor.Current = Cursors.Default;
            }
        } 


        private void Remove_Click( object sender, EventArgs e )
        {
            RemoveSelected();
        }
        private void PlayNow_Click( object sender, EventArgs e )
        {
            PlaySelected();
        }
        private void MoveUp_Click( object sender, EventArgs e )
        {
            MoveSelectedUp();
        }
        private void MoveDown_Click( object sender, EventArgs e )
        {
            MoveSelectedDown();
        }
        private void AddTo_MouseUp( object sender, MouseEventArgs e )
        {
            pictureBoxAddTo.Image = addToImages.Images[1];
        }        
        /// <summary>
        /// Shows the pressed image only when the button is usable; the next and previous image
        /// pairs follow the index layout of controlImages.
        /// </summary>
        private void Next_MouseDown( object sender, MouseEventArgs e ) 
        { 
            if (canNext)
            {
                pictureBoxNext.Image = controlImages.Images[7];
            }
        } 
        private void Next_MouseUp( object sender, MouseEventArgs e ) 
        { 
            if (canNext)
            {
                pictureBoxNext.Image = controlImages.Images[6];
            }
        } 
        /// <summary>
        /// Asks the server to skip forward. The local selection is not moved here; it moves when
        /// the next currentMedia1 line arrives.
        /// </summary>
        private void Next_Click( object sender, EventArgs e ) 
        { 
            string functionName = "7";
            try
            {
                int selected = playlistBox.SelectedIndex;
                if ( canNext && selected !=-1)
                {
                    SendCommand("next@");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }

        } 
        private void Prev_MouseDown( object sender, MouseEventArgs e ) 
        { 
            if (canPrev)
            {
                pictureBoxPrev.Image = controlImages.Images[4];
            }
        } 
        private void Prev_MouseUp( object sender, MouseEventArgs e ) 
        { 
            if (canPrev)
            {
                pictureBoxPrev.Image = controlImages.Images[3];
            }
        } 
        /// <summary>
        /// Previous track, gated the same way as Next_Click.
        /// </summary>
        private void Prev_Click( object sender, EventArgs e ) 
        { 
            string functionName = "8 ";
            try
            {
                int selected = playlistBox.SelectedIndex;
                if ( canPrev && selected !=-1)
                {
                    SendCommand("prev@");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        /// <summary>
        /// Transport commands need a selected row. Play sends the selected row's index; pause and
        /// stop send bare commands.
        /// </summary>
        private void Pause_Click( object sender, EventArgs e ) 
        { 
            if (hasSelection){SendCommand("pause");}
        } 

        private void Pause_MouseDown( object sender, MouseEventArgs e ) 
        { 
            if (hasSelection)
            {
                pictureBoxPause.Image = controlImages.Images[12];
            }
        } 
        private void Pause_MouseUp( object sender, MouseEventArgs e ) 
        { 
            if (hasSelection)
            {
                pictureBoxPause.Image = controlImages.Images[11];
            }
        } 
        private void Play_Click( object sender, EventArgs e ) 
        { 
            if (hasSelection){SendCommand("playNow@"+Convert.ToString(playlistBox.SelectedIndex));}
        } 
        private void Play_MouseDown(object sender, MouseEventArgs e) 
        { 
            if (hasSelection)
            {
                pictureBoxPlay.Image = playImages.Images[1];
            }
        }
        private void Play_MouseUp( object sender, MouseEventArgs e ) 
        { 
            if (hasSelection)
            {
                pictureBoxPlay.Image = playImages.Images[0];
            }
        } 
        private void Stop_Click( object sender, EventArgs e ) 
        { 
            if (hasSelection){SendCommand("stop");}
        } 
        private void Stop_MouseDown( object sender, MouseEventArgs e ) 
        { 
            if (hasSelection)
            {
                pictureBoxStop.Image = controlImages.Images[1];
            }
        } 
        private void Stop_MouseUp( object sender, MouseEventArgs e ) 
        { 
            if (hasSelection)
            {
                pictureBoxStop.Image = controlImages.Images[0];
            }
        } 
        /// <summary>
        /// The mute image changes only when the server answers with a mute line.
        /// </summary>
        private void Mute_Click( object sender, EventArgs e ) 
        { 
            SendCommand("mute");
        } 
        private void Volume_MouseDown( object sender, MouseEventArgs e ) 
        {
            volumeDragging = true;
        } 
        /// <summary>
        /// While dragging, the bar width follows the pointer within 7 to 88 pixels.
        /// </summary>
        private void Volume_MouseMove( object sender, MouseEventArgs e ) 
        {
            string functionName = "9 ";
            try
            {
                if( volumeDragging && e.X < 89 && e.X > 6)
                    pictureBoxVolume.Width = e.X;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        /// <summary>
        /// Converts the bar width to a level by multiplying by 1.10 and rounding: width 50 sends
        /// volume@55, the widest 88 sends 97 and the narrowest 7 sends 8. A press and release
        /// without moving still sends the current level.
        /// </summary>
        private void Volume_MouseUp( object sender, MouseEventArgs e ) 
        { 
            string functionName = " 10";
            try
            {
                volumeDragging = false;
                double volumeLevel = Math.Round(pictureBoxVolume.Width*1.10);
                SendCommand("volume@"+volumeLevel);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }

        } 
        /// <summary>
        /// A release on the base behaves like a release on the bar.
        /// </summary>
        private void VolumeBase_MouseUp( object sender, MouseEventArgs e ) 
        { 
            string functionName = "11 ";
            try
            {
                volumeDragging = false;
                double volumeLevel = Math.Round(pictureBoxVolume.Width*1.10);
                SendCommand("volume@"+volumeLevel);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        private void VolumeBase_MouseDown( object sender, MouseEventArgs e ) 
        {
            volumeDragging = true;
        } 
        private void VolumeBase_MouseMove( object sender, MouseEventArgs e ) 
        { 
            string functionName = " 12";
            try
            {
                if( volumeDragging && e.X < 89 && e.X > 6)
                    pictureBoxVolume.Width = e.X;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 

        /// <summary>
        /// menu--Remove
        /// </summary>
        private void RemoveSelected()
        {
            // Removes the selected row once the server accepts remove@index, then selects the row
            // above it, or the new first row when the first row was removed. With 4 rows, removing
            // row 2 selects row 1. When the list becomes empty, no row is selected and the buttons
            // fall back to disabled.
            string functionName = "13 ";
            try
            {
                int selected = playlistBox.SelectedIndex;
                if (selected != -1)
                {
                    if (SendCommand("remove@" + selected))
                    {
                        playlistBox.Items.RemoveAt(selected);
                        if (playlistBox.Items.Count != 0)
                        {
                            playlistBox.SelectedIndex = (selected == 0) ? selected : selected - 1;
                        }
                    }
                    UpdatePlaylistControls();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        }
        /// <summary>
        /// menu--PlayNow
        /// </summary>
        private void PlaySelected()
        {
            string functionName = "14 ";
            try
            {
                int selected = playlistBox.SelectedIndex;
                if (selected != -1)
                {
                    SendCommand("playNow@" + selected);
                }
                else if (playlistBox.Items.Count > 0)
                {
                    playlistBox.SelectedIndex = 0;
                    SendCommand("playNow@0");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        }
        /// <summary>
        /// menu -- moveup -- toolbar - moveup
        /// </summary>
        private void MoveSelectedUp()
        {
            // Moves the selected row up one place once the server accepts up@index. The toolbar
            // button is disabled on the first row (see UpdatePlaylistControls).
            string functionName = "15";
            try
            {
                object item = playlistBox.SelectedItem;
                int selected = playlistBox.SelectedIndex;
                if (selected != -1)
                {
                    if (SendCommand("up@" + selected))
                    {
                        playlistBox.Items.RemoveAt(selected);
                        playlistBox.Items.Insert(selected - 1, item);
                        playlistBox.SelectedIndex = selected-1;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        }
        /// <summary>
        /// Mirror of MoveSelectedUp; the button is disabled on the last row.
        /// </summary>
        private void MoveSelectedDown()
        {
            string functionName = "16 ";
            try
            {
                object item = playlistBox.SelectedItem;
                int selected = playlistBox.SelectedIndex;
                if (selected != -1)
                {
                    if (SendCommand("down@" + selected))
                    {
                        playlistBox.Items.RemoveAt(selected);
                        playlistBox.Items.Insert(selected + 1, item);
                        playlistBox.SelectedIndex = selected+1;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        }
        /// <summary>
        /// Empties the local list and disables the buttons first, then tells the server. The send
        /// result is not checked.
        /// </summary>
        private void ClearPlaylist()
        {
            string functionName = "17 ";
            try
            {
                playlistBox.Items.Clear();
                UpdatePlaylistControls();
                SendCommand("removeall@0");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        }
        /// <summary>
        /// Resolves server and port to an end point, takes a free slot and starts a connection of
        /// the given type: 1 is the control connection that SendCommand uses, 2 a file connection.
        /// A literal IP address is parsed directly; if that fails, the name is looked up by DNS and
        /// its first address is used. It returns -1 only when the lookup throws a socket error.
        /// Otherwise it returns the slot index, even after a failed connect, which is shown and
        /// logged.
        /// </summary>
        private int Connect( int connectionType, string server, string port)
        {
            string functionName = "18 ";
            IPEndPoint hostEndPoint = null;
            IPAddress hostAdd = null;
            try
            {
                int port1 = Convert.ToInt32(port);
                hostAdd = IPAddress.Parse(server);
                hostEndPoint = new IPEndPoint(hostAdd, port1);
            }
            catch (Exception)
            {
                // A port that is not a number throws again here. That is not a SocketException, so
                // it leaves the method and the caller's catch handles it.
                try
                {
                    int port2 = Convert.ToInt32(port);
                    hostAdd = Dns.GetHostByName(server).AddressList[0];
                    hostEndPoint = new IPEndPoint(hostAdd, port2);
                }
                catch (SocketException ex)
                {
                    Logger.WriteLog(functionName + ex.Message);
                    MessageBox.Show(ex.Message);
                    return -1;
                }
            }
            int index = GetAvailableSocket();
            try
            {
                sockets[index].Port = index;
                sockets[index].ConnectType = connectionType;
                if (!sockets[index].socket.Connected)
                {
                    sockets[index].Connect(hostEndPoint);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show(ex.Message);
            }
            return index;
        }
        /// <summary>
        /// Sends the text on each connected control socket listed in connectionList, using the
        /// row's first column as the slot index. It returns the result of the last send made, or
        /// false when no control connection is listed. A failing row is reported and the loop goes
        /// on.
        /// </summary>
        private bool SendCommand(string command)
        {
            string functionName = "19 ";
            int index;
            bool sent = false;
            foreach (ListViewItem item in connectionList.Items)
            {
                try
                {
                    index = Convert.ToInt32(item.SubItems[0].Text);
                    if (sockets[index] != null && sockets[index].socket.Connected && sockets[index].ConnectType == 1)
                    {
                        sent = sockets[index].Send(command);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("SendText :" + ex.Message);
                    Logger.WriteLog(functionName + ex.Message);
                }
            }
            return sent;
        }
        /// <summary>
        /// Sends on one slot whatever its connection type. Returns false when the slot is empty,
        /// not connected, or the send throws.
        /// </summary>
        private bool SendTo(string command, int index)
        {
            string functionName = "20";
            try
            {
                if (sockets[index] != null && sockets[index].socket.Connected)
                {
                    return sockets[index].Send(command);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show("SendText :" + ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Replaces the referenced slot with a new TCP client and wires its events to this form.
        /// Socket_Receive marshals with base.Invoke and the other handlers post through
        /// uiDispatcher, so their UI work runs on the form's thread.
        /// </summary>
        private void CreateSocket(ref SocketClient client, int index)
        {
            string functionName = "21 ";

            try
            {
                client = new SocketClient(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.Port = index;
                client.Connected += new ConnectedHandler(Socket_Connected);
                client.OnDisconnected += new DisconnectedHandler(Socket_Disconnected);
                client.OnReceive += new ReceiveHandler(Socket_Receive);
                client.OnSend += new SendHandler(Socket_Send);
                client.OnConnectClose += new ConnectCloseHandler(Socket_ConnectClose);
                client.OnSocketError += new SocketErrorHandler(Socket_Error);

                client.OnFileReceive += new FileReceiveHandler(Socket_FileReceive);
                client.OnFileReceived += new FileReceivedHandler(Socket_FileReceived);

            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show( ex.Message);
            }
        }
        /// <summary>
        /// Unhooks the connection, receive, send, close and error handlers of a client that has
        /// disconnected.
        /// </summary>
        private void ReleaseSocket(ref SocketClient client)
        {
            string functionName = "22";
            try
            {
                client.Connected -= new ConnectedHandler(Socket_Connected);
                client.OnDisconnected -= new DisconnectedHandler(Socket_Disconnected);
                client.OnReceive -= new ReceiveHandler(Socket_Receive);
                client.OnSend -= new SendHandler(Socket_Send);
                client.OnConnectClose -= new ConnectCloseHandler(Socket_ConnectClose);
                client.OnSocketError -= new SocketErrorHandler(Socket_Error);

            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show( ex.Message);
            }
        }
        /// <summary>
        /// Picks the first slot that is empty or holds a client that is not connected, and puts a
        /// new client in it. With slots 0 and 1 connected and slot 2 empty, it returns 2. When all
        /// ten are connected, the loop ends at 10, no client is created and 10 is returned, so the
        /// caller's slot access throws and is caught there.
        /// </summary>
        private int GetAvailableSocket()
        {
            int slot = -1;
            slot = 0;
            for (; slot < 10; slot++)
            {
                try
                {
                    if (sockets[slot] == null || sockets[slot].socket.Connected == false)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    Logger.WriteLog("getava" + ex.Message);
                }

            }
            if (slot > -1 && slot < 10)
            {
                this.CreateSocket(ref sockets[slot],  slot);
            }
            return (slot);
        }

        /// <summary>
        /// Shows the first address of this device. On any error the label keeps its text.
        /// </summary>
        private void ShowLocalAddress() 
        {
            try
            {
                IPHostEntry IPHost = Dns.GetHostByName(Dns.GetHostName());
                if (IPHost.AddressList.Length > 0)
                {
                    localAddressLabel.Text = (IPHost.AddressList[0].ToString());
                }
            }
            catch( Exception ) 
            {
            }
        } 
        /// <summary>
        /// Starts receiving before the UI is told, so replies to the commands OnConnected sends are
        /// not missed. The UI receives the slot and the connection type, in that order.
        /// </summary>
        private void Socket_Connected( object sender, SocketEventArgs e )
        {
            sockets[e.Port].StartReceive();
            UiDispatcher dispatcher = uiDispatcher;
            ArgsHandler handler = new ArgsHandler(OnConnected);
            object[] args = new object[2];

            args[0] = e.Port;
            args[1] = e.ConnectionType;
            dispatcher.PostCall(handler, args);
        }
        /// <summary>
        /// Unhooks the client's handlers on the callback thread, then posts a status reset with no
        /// arguments.
        /// </summary>
        private void Socket_Disconnected(object sender, SocketEventArgs e)
        {
            ReleaseSocket(ref sockets[e.Port]);
            uiDispatcher.PostCall(new ArgsHandler(OnDisconnected), new object[0]);
        }
        /// <summary>
        /// Called from the socket side. It empties the client's receive buffer in one locked step,
        /// then scans the copy. A '\r' ends a line: Invoke runs OnLineReceived with it on the UI
        /// thread, and then a new line starts. '\0' is dropped and other characters build the line.
        /// Example: the chunk add@Song\rmute@Tr delivers add@Song and keeps mute@Tr for the next
        /// chunk, which might complete it with ue\r.
        /// </summary>
        private void Socket_Receive( object sender, SocketEventArgs e ) 
        { 
            string functionName = "23";
            try
            {
                char[] received = null;
                int position;
                string character;

                StringBuilder buffer = sockets[e.Port].receiveBuffer;


                lock (buffer)
                {
                    received = sockets[e.Port].receiveBuffer.ToString().ToCharArray();
                    sockets[e.Port].receiveBuffer.Remove(0, sockets[e.Port].receiveBuffer.Length);
                }

                for ( position = 0; position < received.Length; position++)
                {
                    character = new string(received, position, 1);
                    if (received[position].Equals('\r'))
                    {
                        base.Invoke(lineReceived);
                        lineBuffer = new System.Text.StringBuilder();
                    }
                    else if (received[position].Equals('\0')){}
                    else
                    {
                        lineBuffer.Append(character);
                    }
                }

            }
            catch(Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);

            }
        } 
        private void Socket_Send( object sender, SocketEventArgs e ) { }

        private void Socket_Error( object sender, SocketEventArgs e )
        {
            UiDispatcher dispatcher = uiDispatcher;
            ArgsHandler handler = new ArgsHandler(OnSocketError);
            object[] args = new object[1];

            args[0] = e.Message;
            dispatcher.PostCall(handler, args);
        }

        /// <summary>
        /// The argument order here is connection type first, then slot, the reverse of
        /// Socket_Connected.
        /// </summary>
        private void Socket_ConnectClose( object sender, SocketEventArgs e ) 
        { 
            UiDispatcher dispatcher = uiDispatcher;
            ArgsHandler handler = new ArgsHandler(OnConnectionClosed);
            object[] args = new object[2];

            args[0] = e.ConnectionType;
            args[1] = e.Port;
            dispatcher.PostCall( handler, args ); 
        } 
        /// <summary>
        /// The message carries the download percentage that OnReceivingFile shows.
        /// </summary>
        private void Socket_FileReceive( object sender, SocketEventArgs e ) 
        {
            UiDispatcher dispatcher = uiDispatcher;
            ArgsHandler handler = new ArgsHandler(OnReceivingFile);
            object[] args = new object[1];

            args[0] = e.Message;
            dispatcher.PostCall(handler, args);
        } 
        private void Socket_FileReceived( object sender, SocketEventArgs e ) 
        { 
            UiDispatcher dispatcher = uiDispatcher;
            ArgsHandler handler = new ArgsHandler(OnFileReceived);
            object[] args = new object[1];

            // OnFileReceived ignores its argument.
            args[0] = "";
            dispatcher.PostCall( handler, args );

        } 
        private void OnReceivingFile(object[] args) 
        { 
            try
            {
                string percent = (string)args[0];
                createStatusLabel.Text = "Downloading Library: "+ (string)args[0]+" %";


            }
            catch(Exception ex)
            {
                MessageBox.Show("OnReceivingFile: "+ex.Message);
                Logger.WriteLog("OnReceivingFile: " + ex.Message);
            }
        } 
        /// <summary>
        /// Each finished file sets the endReceive stage, which hides the download panel and enables
        /// loading if music.xml now exists.
        /// </summary>
        private void OnFileReceived(object[] args) 
        { 
            try
            {
                SetStatus("endReceive");
            }
            catch(Exception ex)
            {
                MessageBox.Show("OnFileReceived: "+ex.Message);
                Logger.WriteLog("OnFileReceived: " + ex.Message);

            }
        } 
        /// <summary>
        /// A closed control connection switches the UI to disconnected. For any connection, the
        /// matching row leaves connectionList, so SendCommand no longer uses that slot.
        /// </summary>
        private void OnConnectionClosed( object[] args ) 
        {
            string functionName = "24";
            try
            {
                int connectionType = (int)args[0];
                int index = (int)args[1];
                if (connectionType==1)
                {
                    SetStatus("disconnected");
                    SetDisconnected(true);
                }
                foreach(ListViewItem item in connectionList.Items)
                {
                    if (item.Text==index.ToString())
                    {
                        connectionList.Items.Remove(item);
                        break;
                    }
                }
                ShowLocalAddress();
            }
            catch(Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        /// <summary>
        /// Logs each error. One specific send message is only logged; the others are also shown.
        /// </summary>
        private void OnSocketError(object[] args) 
        {
            string functionName = "31";
            try
            {

                string response = (string) args[0];
                Logger.WriteLog(functionName + response);
                if (response != "Send : System.Net.Sockets.Socket")
                {
                    MessageBox.Show(response);
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 

        private void OnDisconnected( object[] args ) { SetStatus("disconnected"); }


        /// <summary>
        /// Registers the new connection in connectionList, which must happen before any SendCommand
        /// call can reach it. For a control connection it then sends the stored log, asks the
        /// server to sync the playlist, enables the connected controls, resets the status and
        /// pushes the saved shuffle and loop choices.
        /// </summary>
        private void OnConnected(object[] args) 
        { 
            string functionName = "27 ";
            try
            {
                int index = (int)args[0];
                int connectionType = (int)args[1];

                ListViewItem item = new ListViewItem();
                item.Text = index.ToString();
                item.SubItems.Add(sockets[index].socket.RemoteEndPoint.ToString());
                item.SubItems.Add(sockets[index].ConnectType.ToString());
                connectionList.Items.Add(item);
                if (connectionType == 1)
                {
                    SendLog();

                    SendCommand("connect-syncplaylist@" + registrationState);
                    SetDisconnected(false);
                    SetStatus("reset");
                    SendCommand("shuffle@" + menuItemShuffle.Checked);
                    SendCommand("loop@" + menuItemLoop.Checked);
                }
                ShowLocalAddress();
            }
            catch(Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        /// <summary>
        /// Keeps only the newest line in messageList and selects it, which runs
        /// MessageList_SelectedIndexChanged to act on it.
        /// </summary>
        private void OnLineReceived( object sender, EventArgs e )
        {
            string functionName = "28";

            try
            {
                // The older line goes first: under Mono, removing it while the new one is selected
                // raises SelectedIndexChanged again with the removed line.
                if (messageList.Items.Count >= 1)
                {
                    messageList.Items.RemoveAt(0);
                }
                messageList.Items.Add((object)lineBuffer.ToString());

                messageList.SelectedIndex = messageList.Items.Count-1 ;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        /// <summary>
        /// Forwards the playlist dialog's most recent command to the server.
        /// </summary>
        private void Playlist_Changed( object sender, EventArgs e )
        {
            string functionName = "29";
            try
            {
                SendCommand(playlistForm.lastCommand);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 

        /// <summary>
        /// Switches to the library with the alphabet button visible and hides the playlist editing
        /// buttons.
        /// </summary>
        private void AddMusic_Click(object sender, EventArgs e) 
        {
            ShowPlaylistButtons(false);
            libraryPanel.BringToFront();
            buttonAlphabet.Visible = true;
        } 
        /// <summary>
        /// Shows the playlist dialog modally, creating it once. Afterwards, if a different playlist
        /// was chosen and the server accepts pl_select, both headers show its name. If the dialog's
        /// last command contained pl_add, the library opens so music can be added.
        /// </summary>
        private void ManagePlaylist_Click( object sender, EventArgs e ) 
        { 
            try
            {
                if( playlistForm == null ) 
                {
                    playlistForm = new PlaylistForm(registrationState);
                    playlistForm.PlaylistChanged += new PlaylistChangedHandler(Playlist_Changed);
                }
                playlistForm.ShowDialog();
                if (playlistForm.selectedNode != null && playlistLabel.Text.Equals(playlistForm.selectedNode.Text) == false && SendCommand("pl_select@" + playlistForm.selectedNode.Text))
                {
                    playlistLabel.Text = playlistForm.selectedNode.Text;
                    libraryPlaylistLabel.Text = playlistForm.selectedNode.Text;
                }

                if (playlistForm.lastCommand.IndexOf("pl_add", 0) > -1)
                {
                    AddMusic_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Logger.WriteLog(ex.Message);
            } 
        } 

        /// <summary>
        /// Shows the now playing view with its editing buttons.
        /// </summary>
        private void NowPlaying_Click( object sender, EventArgs e )
        {
            nowPlayingPanel.BringToFront();
            ShowPlaylistButtons(true);
        }
        /// <summary>
        /// Asks the server for the playlist again, sending the registration state with the request.
        /// </summary>
        private void Refresh_Click(object sender, EventArgs e) 
        { 
            SendCommand("syncplaylist@" + registrationState);
        }
        private void ClearAll_Click( object sender, EventArgs e ) 
        { 
            ClearPlaylist(); 
        } 
        /// <summary>
        /// The soft input panel is shown only while a text box on the connect panel has focus.
        /// </summary>
        private void Server_GotFocus(object sender, EventArgs e) 
        { 
            inputPanel2.Enabled = true;
        } 
        private void Server_LostFocus( object sender, EventArgs e ) 
        {
            inputPanel2.Enabled = false;
        } 
        private void Port_GotFocus( object sender, EventArgs e ) 
        { 
            inputPanel2.Enabled= true;
        }
        private void Port_LostFocus(object sender, EventArgs e) 
        {
            inputPanel2.Enabled = false;
        } 

        /// <summary>
        /// Blocks the UI thread for 41 steps of 10 ms while the bar fills and the label shows a
        /// placeholder, then reads the local address again.
        /// </summary>
        private void RefreshAddress_Click(object sender, EventArgs e) 
        { 
            progressBar.Visible = true;
            progressBar.Value=0;
            localAddressLabel.Text = "XXX.XXX.XXX.XXX";
            this.Refresh();
            for (int step =0;step<=40;step++)
            {
                Thread.Sleep(10);
                progressBar.Value = step;
            }

            ShowLocalAddress();
            progressBar.Visible = false;
        }

        /// <summary>
        /// Sends each line of the log file beside the executable as a log@ command ending in '\r'.
        /// The file is deleted when at least one line was read, whatever the sends returned. A
        /// missing file is ignored.
        /// </summary>
        private void SendLog()
        {
            try
            {
                bool sent = false;
                StreamReader reader = new StreamReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\TortavoLog.txt");
                while (reader.Peek() >= 0)
                {
                    SendCommand("log@" + reader.ReadLine() + "\r");
                    sent = true;
                }
                reader.Close();
                if (sent)
                {
                    File.Delete(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\TortavoLog.txt");
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Logger.WriteLog("sendmess" + ex.Message);
            }
        }
        private void ShowAlphabet_Click( object sender, EventArgs e )
        {
            ShowAlphabet(true);
        }

        private void HideAlphabet_Click(object sender, EventArgs e) 
        {
            ShowAlphabet(false);
        }


        /// <summary>
        /// Raises the library and shows or hides the letter strip. The tree starts at y 40 below
        /// the strip, or at y 20 without it.
        /// </summary>
        private void ShowAlphabet(bool visible)
        {
            libraryPanel.BringToFront();
            alphabetPanel.Visible = visible;
            if (alphabetPanel.Visible)
            {
                libraryTree.Bounds = new System.Drawing.Rectangle(14, 40, 226, 250);
            }
            else
            {
                libraryTree.Bounds = new System.Drawing.Rectangle(14, 20, 226, 270);
            }
        }
        /// <summary>
        /// Selects the first entry whose name starts with a letter in slots first to last of the
        /// letter index for the root that holds the selected node. Repeated taps on one group step
        /// the starting slot: for C D E (3 to 5) the taps start at 3, 4, 5, then 3 again. A first
        /// slot of 0 occurs only when the A B group resets the cursor, and it selects the root's
        /// first child. Nothing happens without a selected node, since its path decides the root.
        /// </summary>
        private void JumpToLetter(int first, int last)
        {
            try
            {
                int musicRoot = 0;
                int videoRoot = 1;
                int radioRoot = 2;
                int letter = 0;
                if (letterCursor >= first && letterCursor < last)
                {
                    letterCursor++;
                    first = letterCursor;
                }
                else
                {
                    letterCursor = first;
                }
                if (libraryTree.Nodes.Count > 0 && libraryTree.SelectedNode != null)
                {
                    // Each root name is five characters long, so the first five characters of the
                    // path name the root.
                    switch (libraryTree.SelectedNode.FullPath.Substring(0, 5))
                    {
                        case ("Music"):
                            {
                                if (first == 0)
                                {
                                    libraryTree.SelectedNode = libraryTree.Nodes[musicRoot].Nodes[Convert.ToInt16(musicLetterIndex[first])];
                                }
                                else
                                {
                                    for (letter = first; letter <= last; letter++)
                                    {
                                        if (musicLetterIndex[letter].Equals(0) == false)
                                        {
                                            libraryTree.SelectedNode = libraryTree.Nodes[musicRoot].Nodes[Convert.ToInt16(musicLetterIndex[letter])];
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        case ("Video"):
                            {
                                if (first == 0)
                                {
                                    libraryTree.SelectedNode = libraryTree.Nodes[videoRoot].Nodes[Convert.ToInt16(videoLetterIndex[first])];
                                }
                                else
                                {
                                    for (letter = first; letter <= last; letter++)
                                    {
                                        if (videoLetterIndex[letter].Equals(0) == false)
                                        {
                                            libraryTree.SelectedNode = libraryTree.Nodes[videoRoot].Nodes[Convert.ToInt16(videoLetterIndex[letter])];
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        case ("Radio"):
                            {
                                if (first == 0)
                                {
                                    libraryTree.SelectedNode = libraryTree.Nodes[radioRoot].Nodes[Convert.ToInt16(radioLetterIndex[first])];
                                }
                                else
                                {
                                    for (letter = first; letter <= last; letter++)
                                    {
                                        if (radioLetterIndex[letter].Equals(0) == false)
                                        {
                                            libraryTree.SelectedNode = libraryTree.Nodes[radioRoot].Nodes[Convert.ToInt16(radioLetterIndex[letter])];
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("alpa"+ex.Message);
            }
        }
        /// <summary>
        /// Letter groups pass slot ranges to JumpToLetter. Slot 0 stands for the top of the list
        /// and slots 1 to 26 for a to z, so A B covers 0 to 2 and X Y Z covers 24 to 26.
        /// </summary>
        private void LetterAb_Click(object sender, EventArgs e)
        {
            int firstLetter = 0;
            int lastLetter = 2;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterCde_Click(object sender, EventArgs e)
        {
            int firstLetter = 3;
            int lastLetter = 5;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterFgh_Click(object sender, EventArgs e)
        {
            int firstLetter = 6;
            int lastLetter = 8;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterIjk_Click(object sender, EventArgs e)
        {
            int firstLetter = 9;
            int lastLetter = 11;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterLmn_Click(object sender, EventArgs e)
        {
            int firstLetter = 12;
            int lastLetter = 14;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterOpq_Click(object sender, EventArgs e)
        {
            int firstLetter = 15;
            int lastLetter = 17;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterRst_Click(object sender, EventArgs e)
        {
            int firstLetter = 18;
            int lastLetter = 20;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterUvw_Click(object sender, EventArgs e)
        {
            int firstLetter = 21;
            int lastLetter = 23;
            JumpToLetter(firstLetter, lastLetter);
        }
        private void LetterXyz_Click(object sender, EventArgs e)
        {
            int firstLetter = 24;
            int lastLetter = 26;
            JumpToLetter(firstLetter, lastLetter);
        }

        /// <summary>
        /// Sends an empty command on the control connection.
        /// </summary>
        private void FullScreen_Click(object sender, EventArgs e)
        {
            SendCommand("");
        }
        /// <summary>
        /// Opens the playlist menu just under the header.
        /// </summary>
        private void LibraryPlaylistLabel_ImageClicked(object sender, EventArgs e)
        {
            playlistSelectMenu.Show(libraryPlaylistLabel,new Point(0,libraryPlaylistLabel.Height-1));
        }
        private void PlaylistLabel_ImageClicked(object sender, EventArgs e)
        {
            playlistSelectMenu.Show(playlistLabel, new Point(0, playlistLabel.Height - 1));
        }
        /// <summary>
        /// Sends the state the item is about to take, for example loop@True when it is unchecked,
        /// and flips both copies and saves only if the send succeeds. The Tools copy is set from
        /// the old state before this item flips.
        /// </summary>
        private void Loop_Click(object sender, EventArgs e)
        {
            if (SendCommand("loop@" + (!menuItemLoop.Checked)))
            {
                menuItemToolsLoop.Checked = !menuItemLoop.Checked;
                menuItemLoop.Checked = !menuItemLoop.Checked;
                SaveSettings();
            }
        }
        private void Shuffle_Click(object sender, EventArgs e)
        {
            if (SendCommand("shuffle@" + (!menuItemShuffle.Checked)))
            {
                menuItemToolsShuffle.Checked = !menuItemShuffle.Checked;
                menuItemShuffle.Checked = !menuItemShuffle.Checked;
                SaveSettings();
            }
        }
        /// <summary>
        /// Tools versions of the same toggles. They flip the playlist menu copy first, from the old
        /// state.
        /// </summary>
        private void ToolsLoop_Click(object sender, EventArgs e)
        {
            if (SendCommand("loop@" + (!menuItemToolsLoop.Checked)))
            {
                menuItemLoop.Checked = !menuItemToolsLoop.Checked;
                menuItemToolsLoop.Checked = !menuItemToolsLoop.Checked;
                SaveSettings();
            }
        }
        private void ToolsShuffle_Click( object sender, EventArgs e ) 
        { 
            if (SendCommand("shuffle@" + (!menuItemToolsShuffle.Checked)))
            {
                menuItemShuffle.Checked = !menuItemToolsShuffle.Checked;
                menuItemToolsShuffle.Checked = !menuItemToolsShuffle.Checked;
                SaveSettings();
            }
        } 
        /// <summary>
        /// The marquee items act as a pair; the choice is applied to the label at once and saved.
        /// </summary>
        private void MarqueeOff_Click( object sender, EventArgs e ) 
        { 
            menuItemMarqueeOn.Checked = false;
            menuItemMarqueeOff.Checked = true; 
            marqueeLabel.SetScrolling(false);
            SaveSettings();
        } 
        private void MarqueeOn_Click( object sender, EventArgs e ) 
        { 
            menuItemMarqueeOn.Checked = true;
            menuItemMarqueeOff.Checked = false;
            marqueeLabel.SetScrolling(true);
            SaveSettings();
        } 
        /// <summary>
        /// Loads the three libraries in the order their root indices require, then hides the create
        /// and load panels once the tree has nodes.
        /// </summary>
        private void ReloadLibrary_Click( object sender, EventArgs e ) 
        { 
            LoadMusicLibrary();
            LoadVideoLibrary();
            LoadRadioLibrary();
            createPanel.Visible = (libraryTree.Nodes.Count == 0);
            loadPanel.Visible = (libraryTree.Nodes.Count == 0);
        }
        /// <summary>
        /// Shows the creation stage and asks the server to build the library. Progress arrives as
        /// percent lines, and completion as librarycomplete, which requests the files.
        /// </summary>
        private void CreateLibrary_Click( object sender, EventArgs e )
        {
            debugTextBox.Text += "create"+DateTime.Now;
            SetStatus("beginCreate");
            SendCommand("createlibrary");
        }
        /// <summary>
        /// Same as ReloadLibrary_Click, started from the load panel's button.
        /// </summary>
        private void LoadLibrary_Click( object sender, EventArgs e ) 
        {
            LoadMusicLibrary();
            LoadVideoLibrary();
            LoadRadioLibrary();
            createPanel.Visible = (libraryTree.Nodes.Count == 0);
            loadPanel.Visible = (libraryTree.Nodes.Count == 0);
        }
        /// <summary>
        /// Picture-button copy of CreateLibrary_Click.
        /// </summary>
        private void CreateButton_Click( object sender, EventArgs e ) 
        {
            debugTextBox.Text += "create" + DateTime.Now;
            SetStatus("beginCreate");
            SendCommand("createlibrary");
        }
        /// <summary>
        /// Saves the server and port, shows the disconnected state while connecting, and opens a
        /// control connection. OnConnected sets the connected state later.
        /// </summary>
        private void Connect_Click( object sender, EventArgs e )
        { 
            string functionName = "3";
            try
            {
                Cursor.Current=Cursors.WaitCursor;
                SaveSettings();
                SetDisconnected(true);
                int index = Connect(1, serverTextBox.Text, portTextBox.Text);
                Cursor.Current=Cursors.Default; 
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
                MessageBox.Show(ex.Message);
                SetDisconnected(true);
            }
        }
        /// <summary>
        /// Closes the socket of each listed connection and empties its slot; this method leaves the
        /// list rows in place.
        /// </summary>
        private void Disconnect_Click( object sender, EventArgs e )
        { 
            string functionName = "2a";
            try
            {
                int index;
                foreach (ListViewItem item in connectionList.Items)
                {
                    index = Convert.ToInt32(item.SubItems[0].Text);
                    sockets[index].Close2();
                    sockets[index] = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("GetSock :" + ex.Message);
                Logger.WriteLog(functionName+ ex.Message);
            }
        } 
        /// <summary>
        /// Runs the registration dialog. A successful registration stores and saves the key, sets
        /// the registered state and closes the form, which ends the program, so the new state takes
        /// effect on the next start. Otherwise the state is set to a string that differs from the
        /// marker string, which leaves the features locked.
        /// </summary>
        private void Registration_Click( object sender, EventArgs e )
        {
            string functionName = "30 ";

            try
            {
                registrationForm = new InTheHand.Windows.Forms.RegistrationForm(registrationData);
                registrationForm.ShowDialog();

                if(registrationForm.DialogResult != DialogResult.Cancel) 
                {
                    if(registrationForm.IsRegistered) 
                    {
                        registrationCode = registrationForm.Key;

                        SaveSettings();

                        registrationState = System.Text.Encoding.ASCII.GetString(registeredMarker, 0, registeredMarker.Length);

                        MessageBox.Show("Thank you for registering. The remote will automatically shutdown, please restart the remote to use the registered features.");
                        base.Close(); 
                    } 
                    else 
                    {
                        registrationState = (System.Convert.ToString(registeredMarker)) + "a";
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        /// <summary>
        /// The About dialog shows the stored code and is disposed right after it closes.
        /// </summary>
        private void About_Click( object sender, EventArgs e ) 
        { 
            AboutForm form = new AboutForm(settings.RegCode,registrationData);
            form.ShowDialog();
            form.Dispose();                    
        } 

        /// <summary>
        /// Saves at once so the start-up choice is kept.
        /// </summary>
        private void ConnectOnStartup_CheckStateChanged( object sender, EventArgs e ) 
        { 
            // CheckStateChanged
            SaveSettings();
        } 



        /// <summary>
        /// Position slider: dragging sets the thumb's width to between 6 pixels and just under the
        /// track's width. Release only clears the drag flag, and these handlers send no command.
        /// </summary>
        private void Slider_MouseDown(object sender, MouseEventArgs e) 
        {
            sliderDragging = true;
        }
        private void Slider_MouseMove( object sender, MouseEventArgs e ) 
        { 
            string functionName = "9 ";
            try
            {
                if( sliderDragging && e.X < pictureBoxSliderBackground.Width-1 && e.X > 5)
                    pictureBoxSlider.Width = (e.X);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        private void Slider_MouseUp( object sender, MouseEventArgs e ) 
        { 
            string functionName = " 10";
            try
            {
                sliderDragging = false;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 



        private void SliderBackground_MouseDown(object sender, MouseEventArgs e) 
        { 
            sliderDragging = true;
        } 
        /// <summary>
        /// On the track, the upper limit is the track's full width of 190.
        /// </summary>
        private void SliderBackground_MouseMove( object sender, MouseEventArgs e ) 
        { 
            string functionName = " 10";
            try
            {
                if( sliderDragging && e.X < pictureBoxSliderBackground.Width && e.X > 5)
                    pictureBoxSlider.Width = (e.X);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 
        private void SliderBackground_MouseUp(object sender, MouseEventArgs e) 
        {
            string functionName = " ps10";
            try
            {
                sliderDragging = false;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(functionName + ex.Message);
            }
        } 

    }
}
