/*
 * Manages a flat list of playlist names that is shown in a TreeView and stored in playlist.xml
 * beside the executable. Loading the form fills the tree through LoadData. New and Rename put a
 * name into the textbox and set pendingAction, and the edit is committed when the textbox loses
 * focus or the form closes. Every commit or confirmed delete goes through UpdateTree, which
 * records a command string in lastCommand, rewrites the whole file through SaveData and raises
 * PlaylistChanged. Editing is allowed only when registrationKey equals the ASCII text of meta;
 * otherwise the unregistered message is shown.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Data.OleDb;
using Microsoft.WindowsCE.Forms;
using Client.Logging;

namespace App.Controls
{
	public delegate void ArgsHandler(object[] o);

	/// <summary>
	/// Signature of PlaylistChanged; UpdateTree raises it with a new plain object as sender and
	/// empty EventArgs.
	/// </summary>
	public delegate void PlaylistChangedHandler(object sender, EventArgs e );

	public class PlaylistForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Backing delegate for PlaylistChanged; it is null while nobody is subscribed, so
		/// UpdateTree checks it before invoking.
		/// </summary>
		private PlaylistChangedHandler playlistChanged;


		/// <summary>
		/// Set by UpdateTree to "pl_add@name", "pl_delete@name" or "pl_rename@old@new"; renaming
		/// "Rock" to "Jazz" gives "pl_rename@Rock@Jazz".
		/// </summary>
		public string lastCommand="";
        /// <summary>
        /// Every gated handler compares registrationKey with the ASCII string of these bytes, and
        /// OnFormLoad uses the same comparison to decide on its hint.
        /// </summary>
        private byte[] meta = { 114, 101, 103, 105 };
		/// <summary>
		/// Cleared after the first hint, so OnFormLoad shows that message at most once per form
		/// instance.
		/// </summary>
		private bool startEvent = true;


		/// <summary>
		/// Holds the formName given to the constructor; it is the value checked against meta.
		/// </summary>
		public string registrationKey;
		/// <summary>
		/// Either "new", "rename" or empty; set by the New and Rename handlers, then consumed and
		/// cleared by OnTextChanged or OnClosing.
		/// </summary>
		public string pendingAction;
		/// <summary>
		/// Captured when Rename is pressed, so the commit renames that node; OnClosing also stores
		/// the final selection here.
		/// </summary>
		public TreeNode selectedNode;
		public string unregisteredMessage;      
		

		private System.Windows.Forms.TextBox EntryLocationTextbox;
		private System.Windows.Forms.Button RenameButton;
		private System.Windows.Forms.Button DeleteButton;
		private System.Windows.Forms.Button NewButton;
		private System.Windows.Forms.MainMenu FormMenu;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TreeView DataTreeView;

		/// <summary>
		/// The controls must exist before FormInit attaches handlers to them, hence this order.
		/// </summary>
		public PlaylistForm(string formName)
		{
			InitializeComponent();
			FormInit(formName);
		}   

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region UI Code
		private void InitializeComponent()
		{
			this.EntryLocationTextbox = new System.Windows.Forms.TextBox();
			this.RenameButton = new System.Windows.Forms.Button();
			this.DeleteButton = new System.Windows.Forms.Button();
			this.NewButton = new System.Windows.Forms.Button();
			this.DataTreeView = new System.Windows.Forms.TreeView();
			this.FormMenu = new System.Windows.Forms.MainMenu();
			this.label1 = new System.Windows.Forms.Label();
			
			this.EntryLocationTextbox.Location = new System.Drawing.Point(11, 48);
			this.EntryLocationTextbox.Size = new System.Drawing.Size(218, 26);
			this.EntryLocationTextbox.Text = "";

			this.RenameButton.Location = new System.Drawing.Point(82, 24);
			this.RenameButton.Size = new System.Drawing.Size(74, 22);
			this.RenameButton.Text = "Rename";
			
			this.DeleteButton.Location = new System.Drawing.Point(163, 24);
			this.DeleteButton.Size = new System.Drawing.Size(66, 22);
			this.DeleteButton.Text = "Delete";
			
			this.NewButton.Location = new System.Drawing.Point(11, 24);
			this.NewButton.Size = new System.Drawing.Size(64, 22);
			this.NewButton.Text = "New";
			
			this.DataTreeView.ImageIndex = -1;
			this.DataTreeView.Location = new System.Drawing.Point(11, 74);
			this.DataTreeView.SelectedImageIndex = -1;
			this.DataTreeView.Size = new System.Drawing.Size(218, 184);      
			
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(192)));
			this.label1.Location = new System.Drawing.Point(12, 4);
			this.label1.Size = new System.Drawing.Size(218, 16);
			this.label1.Text = "Playlist Manager";
			// 
			// PlaylistForm
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.EntryLocationTextbox);
			this.Controls.Add(this.RenameButton);
			this.Controls.Add(this.DeleteButton);
			this.Controls.Add(this.NewButton);
			this.Controls.Add(this.DataTreeView);
			this.Menu = this.FormMenu;
			this.Text = "Tortavo Remote";
		} 
		#endregion

		#region UserCode

		private void FormInit(string formName)
		{
			unregisteredMessage = "The product is unregistered. If you would like to create,rename or delete playlists register " +
				"the application with Handango or PocketGear. Press OK to continue.";

			// Delete and Rename stay disabled until SetSelectedList sees a selection, because both
			// act on the selected node.
			DeleteButton.Enabled = false;
			RenameButton.Enabled= false;
			NewButton.Enabled = true;

			DataTreeView.AfterSelect += new TreeViewEventHandler(SetSelectedList);

			//create input panel
			inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();

			//attach events
			EntryLocationTextbox.LostFocus +=new EventHandler(OnTextChanged);
			
			//save form name
			registrationKey=formName;

			RenameButton.Click += new EventHandler(OnRenamePress);
			DeleteButton.Click+=new EventHandler(OnDeletePress);
			NewButton.Click+=new EventHandler(OnNewPress);
			this.Closing +=new System.ComponentModel.CancelEventHandler(OnClosing);
			// The tree is filled on Load, not in the constructor.
			this.Load +=new EventHandler(OnFormLoad);
		}

		//on new button or menu
		private void OnNewPress(object sender, System.EventArgs e)
		{
			//if registered then
			if (registrationKey == Encoding.ASCII.GetString(meta, 0, meta.Length))
				
			{
				// A default name is suggested and selected, so typing replaces it.
				EntryLocationTextbox.Text = "Tortavo100";
				pendingAction="new";
				
				EntryLocationTextbox.Focus();
				EntryLocationTextbox.SelectAll();
				inputPanel.Enabled=true;

				// All buttons stay disabled while an edit is pending; OnTextChanged enables New
				// again.
				DeleteButton.Enabled = false;
				RenameButton.Enabled= false;
				NewButton.Enabled = false;
				
			}
			else
			{
				MessageBox.Show(unregisteredMessage);
			}
		}

		private void OnRenamePress(object sender, System.EventArgs e)
		{
            try
            {

                if (registrationKey == Encoding.ASCII.GetString(meta, 0, meta.Length))
                {
                    pendingAction = "rename";
                    // Rename is enabled only after a selection; if SelectedNode is still null, the
                    // next line throws and the catch reports it.
                    selectedNode = DataTreeView.SelectedNode;
                    EntryLocationTextbox.Text = DataTreeView.SelectedNode.Text;
                    EntryLocationTextbox.Focus();
                    EntryLocationTextbox.SelectAll();
                    inputPanel.Enabled = true;

                    NewButton.Enabled = false;
                    DeleteButton.Enabled = false;
                    RenameButton.Enabled = false;
                }
                else
                {
                    MessageBox.Show(unregisteredMessage);
                }
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and appended to the log file through Logger.
                MessageBox.Show(ex.Message);
                Logger.WriteLog(ex.Message);

            }

		}

		//on delete
		private void OnDeletePress(object sender, System.EventArgs e)
		{
            try
            {
                if (registrationKey == Encoding.ASCII.GetString(meta, 0, meta.Length))
                {
                    if (MessageBox.Show("The playlist will be permantly deleted. Continue?", "TortavoRemote", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        // A node with a null name means delete in UpdateTree.
                        UpdateTree(DataTreeView.SelectedNode, null);
                        NewButton.Enabled = true;
                        DeleteButton.Enabled = false;
                        RenameButton.Enabled = false;
                    }
                }
                else
                {
                    MessageBox.Show(unregisteredMessage);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Logger.WriteLog(ex.Message);
            }
		}

		/// <summary>
		/// The mode comes from the arguments: a null node adds nodeName, a node with a null name
		/// deletes it, and a node with a name renames it. In each case the tree is saved and
		/// PlaylistChanged is raised afterwards. An exception skips both and is reported.
		/// </summary>
		private void UpdateTree(TreeNode SelectedNode,string nodeName)
		{
            try
            {

                if (SelectedNode == null)
                {
                    //Add New Node
                    DataTreeView.Nodes.Add(nodeName);

                    // Nodes.Add appends, so the new node is the last one.
                    selectedNode = DataTreeView.Nodes[DataTreeView.Nodes.Count - 1];

                    lastCommand = "pl_add@" + selectedNode.Text;
                }
                else
                {
                    // Delete or rename node
                    if (nodeName == null)
                    {
                        // The command text uses the tree's current selection, which is the node
                        // passed in when called from OnDeletePress.
                        lastCommand = "pl_delete@" + DataTreeView.SelectedNode.Text;
                        // The selection is cleared before removal, so the view no longer points at
                        // the removed node.
                        DataTreeView.SelectedNode = null;
                        SelectedNode.Remove();

                    }
                    else
                    {

                        lastCommand = "pl_rename@" + SelectedNode.Text + "@" + nodeName;
                        SelectedNode.Text = nodeName;
                        selectedNode = SelectedNode;

                    }
                }

                //Save
                SaveData();  

                //Playlist Changed Event - Update Application
                object sender=new object();
                // The event carries no data; the description of the change is in lastCommand.
                EventArgs args=new EventArgs();
                
                if(playlistChanged!=null)
                {playlistChanged(sender,args);}               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Logger.WriteLog(ex.Message);
            }
		}

		/// <summary>
		/// Rebuilds the tree from playlist.xml with one node per direct child of the root element
		/// that has attributes, named by its name attribute. The file SaveData writes, playlists
		/// containing playlist name="A" and name="B", gives nodes A and B.
		/// </summary>
		private void LoadData()
		{
            XmlTextReader XmlTree_r = null;
            
            
            try
            {
                DataTreeView.Nodes.Clear();
                DataTreeView.BeginUpdate();

                XmlTree_r = new XmlTextReader(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\playlist.xml");
                // With no resolver, the reader does not fetch external resources such as DTDs.
                XmlTree_r.XmlResolver = null;

                //create treenode working variable
                TreeNode tmp = new TreeNode();
               
                //Get xml document values inserting into tree view as we go
                while (XmlTree_r.Read())
                {
                    // Depth 1 means children of the root element; HasAttributes skips end tags and
                    // whitespace at that depth.
                    if (XmlTree_r.Depth == 1 && XmlTree_r.HasAttributes)
                    {
                        //Create Root Node and append to treeview
                        tmp = new TreeNode(XmlTree_r["name"]);                                              
                        DataTreeView.Nodes.Add(tmp);
                    }          
                }  
            }
            catch (FileNotFoundException fex)
            {
                // A missing file leaves the tree empty and is only logged, with no message box.
                Logger.WriteLog("LoadData:" + fex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("LoadData " + ex.Message);
                Logger.WriteLog("LoadData:" + ex.Message);
               
            }
            finally
            {
                XmlTree_r.Close();
                XmlTree_r = null;
                // Pairs with BeginUpdate, so the tree redraws once after loading.
                DataTreeView.EndUpdate();
            }
		}
		//save file
		private void SaveData()
		{
            // Rewrites the whole file from the tree on each call, in the format LoadData reads.
            XmlTextWriter XmlTree_r = null;

            try
            {
                XmlTree_r = new XmlTextWriter(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)+"\\playlist.xml", Encoding.UTF8);

                int Index = 0;
                XmlTree_r.WriteStartDocument();
                XmlTree_r.WriteStartElement("playlists");

                // Writes one playlist element per top-level node, in tree order.
                for (; Index < DataTreeView.Nodes.Count; Index++)
                {
                    XmlTree_r.WriteStartElement("playlist");
                    XmlTree_r.WriteAttributeString("name", DataTreeView.Nodes[Index].Text);
                    XmlTree_r.WriteEndElement();
                }
                XmlTree_r.WriteEndElement();
                XmlTree_r.WriteEndDocument();
            }
            catch (Exception ex)
            {
                MessageBox.Show("LoadData:" + ex.Message);
                Logger.WriteLog("LoadData:" + ex.Message);

            }
            finally
            {
                // Closing flushes and releases the file; the null check covers a writer that
                // failed to open.
                if (XmlTree_r != null) XmlTree_r.Close();
                XmlTree_r = null;
            }
		}

		//on entered data from input

		private void OnTextChanged(object sender, System.EventArgs e)
		{
            // Runs on LostFocus; with no pending action the switch does nothing and only the reset
            // below takes effect.
            if (registrationKey == Encoding.ASCII.GetString(meta, 0, meta.Length))
            {
                // Hides the soft keyboard that New and Rename showed.
                inputPanel.Enabled = false;
                switch (pendingAction)
                {
                    case "rename":
                        UpdateTree(selectedNode, EntryLocationTextbox.Text);
                        break;
                    case "new":
                        UpdateTree(null, EntryLocationTextbox.Text);
                        break;

                }
            }
            else
            {
                MessageBox.Show(unregisteredMessage);
            }


			// The reset runs even when the key check fails and returns the form to idle, where
			// only New is enabled.
			pendingAction="";
			EntryLocationTextbox.Text ="";
			
			NewButton.Enabled = true;
			DeleteButton.Enabled= false;
			RenameButton.Enabled = false;
		}

		/// <summary>
		/// Any selection enables both node actions.
		/// </summary>
		private void SetSelectedList(object sender, TreeViewEventArgs e)
		{
			DeleteButton.Enabled = true;
			RenameButton.Enabled = true;
		}

		/// <summary>
		/// An edit still pending at close is committed, so a typed name is kept. Otherwise the
		/// current selection is kept in selectedNode.
		/// </summary>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		//true if trying to rename or create a new playlist
			switch(pendingAction)
			{
				case "rename":
					UpdateTree(selectedNode,EntryLocationTextbox.Text);
					break;
				case "new":
					UpdateTree(null,EntryLocationTextbox.Text);
					break;
				default:
					selectedNode = DataTreeView.SelectedNode;
				break;
			}
			pendingAction="";
		}

		private void OnFormLoad(object sender, System.EventArgs e)
		{
			LoadData();
			ActiveControl = DataTreeView;
			// The hint appears only for a key that fails the meta check, and only on the first
			// load.
			if (startEvent==true && registrationKey!=Encoding.ASCII.GetString(meta, 0, meta.Length))
			{
				MessageBox.Show("To select a different playlist, select from the list below and click the OK.");
				startEvent=false;
			}
		}


		/// <summary>
		/// The accessors forward subscriptions to the private delegate that UpdateTree invokes.
		/// </summary>
		public event PlaylistChangedHandler PlaylistChanged
		{
			add
			{
				playlistChanged += value;
			}
			remove
			{
				playlistChanged -= value;
			}
		}

		#endregion
	}
}
