/*
 * Main window of a Windows CE client that logs in to a server over an EDF socket and shows log,
 * user, folder, message and per-user pager tabs. Requests go out through StartRPC, which queues a
 * response handler before sending. GotEDFData moves every incoming node onto the form's thread; a
 * node named reply then pops the oldest handler, and any other node is dispatched as a broadcast
 * by its value. The form is a singleton reached through Instance(), so tabs and dialogs call back
 * into it for logging, RPCs and font changes. bLoggedIn gates several menu commands; it is set by
 * a successful login reply and cleared when the socket reports an error.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using OpenNETCF.Net.Sockets;
using OpenNETCF.Net;
using Microsoft.WindowsCE.Forms; // for inputPanel1
using EDF;

namespace nUAnCE
{
	/// <summary>
	/// Main application window.
	/// </summary>
	public class formMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Fixed tabs, created in Init and added to the tab control in this order: log, users,
		/// folders, messages, message.
		/// </summary>
		public LogTab tabLog;
		public UsersTab tabUsers;
		public MessagesTab tabMessages;
		public FoldersTab tabFolders;
		public MessageTab tabMsg;

		public System.Windows.Forms.MenuItem MenuItemGetReadMessages;

		private string ourUserid;
		public	bool bStartup = true;
		public bool bLoggedIn = false;
		ArrayList fontChangeItems = new ArrayList();

		/// <summary>
		/// Handlers are matched to replies purely by order. Each StartRPC enqueues one entry and
		/// each reply node dequeues the oldest, so replies must come back in the order the requests
		/// were sent.
		/// </summary>
		public Queue incomingResponseFunctions = new Queue(); //FIFO to handle responses to function calls
		public Queue incomingBroadcastData = new Queue();  //FIFO queue for incoming data that doesn't look like a reply to a fn call
		
		public EDFSocket edfSocket = new EDFSocket();
		/// <summary>
		/// Carries the received node from GotEDFData across the Invoke call to AsynchEDFReceiver.
		/// It is still set while reply handlers run.
		/// </summary>
		private EDFNode InvokedDataHolder = null; //hack hack hack
		/// <summary>
		/// Error text from the socket's error event, handed to AsynchBarfReceiver in the same way.
		/// </summary>
		public string sSocketBarfHolder  = "No message!"; //another hack
		/// <summary>
		/// Holds one pager tab per sender name, which PagerTabForUser reuses.
		/// </summary>
		public Hashtable userTabs = new Hashtable(); // contains string usernames, PagerTab objects

		public TabControl tabControl;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		public System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// theInstance is set before InitializeComponent and Init because the tabs' Init methods
		/// call Instance(); for example, LogTab.Init registers its list box for font changes.
		/// </summary>
		public formMain()
		{

			// For singleton
			theInstance = this;

			InitializeComponent();
			Init();
			
			// Until this point AddFontChangeControl only records controls, and Init's final
			// ChangeFont call sets the font on all of them at once.
			bStartup = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formMain));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.imageList = new System.Windows.Forms.ImageList();
			// 
			// tabControl
			// 
			this.tabControl.Location = new System.Drawing.Point(3, 9);
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(234, 271);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.Images.Clear();
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images1"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images2"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images3"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images4"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images5"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("imageList.Images6"))));
			// 
			// formMain
			// 
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.tabControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Text = "nUAnCE";
			this.Load += new System.EventHandler(this.formMain_Load);
			this.Resize += new System.EventHandler(this.formMain_Resize);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new formMain());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			Log("Form loaded");
		}


		/// <summary>
		/// Runs inside AsynchEDFReceiver, so InvokedDataHolder still holds the reply node here. The
		/// program shuts down whatever arrives; a node not named reply only adds a warning first.
		/// </summary>
		private void LogoutReceiptFunction(EDF.EDFNode response, string s, Object userdata)
		{																							
			EDFNode node = InvokedDataHolder;
			if (node.name!="reply")
				MessageBox.Show("Logout is broken, exiting anyway");
			Shutdown();
		}

		/// <summary>
		/// Handles a message_add broadcast: it raises the unread count of the named folder, passes
		/// the message to the messages tab, and then logs it.
		/// </summary>
		private void ProcessMessageAdd(EDFNode node)
		{
			string id = node.GetOnlyChildValue("messageid");
			string foldername = node.GetOnlyChildValue("foldername");
			string fromname = node.GetOnlyChildValue("fromname");
			string subject = node.GetOnlyChildValue("subject");

			tabFolders.IncrementUnreadCount(foldername);
			tabMessages.HandleMessageAdd(id, foldername, subject); 

			Log("MessageAdd "+foldername+"-"+fromname+"-"+subject);
		}

		#region connection mngmt

		/// <summary>
		/// Exits without sending a logout. When logged in, the user must confirm first, and No is
		/// the default button.
		/// </summary>
		private void menuFileExit_Click(object sender, System.EventArgs e)
		{	
			if (bLoggedIn)
			{
				if (MessageBox.Show("Are you sure you want to drop the connection?", "Exit nUAnCE", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
					== DialogResult.No)
					return; //I mean it
			}
			Shutdown();
		}


		/// <summary>
		/// When not logged in it exits at once. Otherwise it sends user_logout with an empty text
		/// child and leaves Shutdown to LogoutReceiptFunction when the reply comes.
		/// </summary>
		private void menuFileLogout_Click(object sender, System.EventArgs e)
		{
			if (!bLoggedIn)
				Shutdown();
			else
			{
				if (MessageBox.Show("Are you sure you want to logout?", "Exit nUAnCE", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
					== DialogResult.No)
					return; //I mean it

				EDFNode node = new EDFNode();
				node.AddChild("text", "");
				Log("Sending logout");
				StartRPC(node, "user_logout", new ResponseFunction(this.LogoutReceiptFunction), "", null); //just so we can Shutdown when done
				Log("Waiting for logout confirmation");
			}
		}

		
		private void ProcessLoginNode(EDFNode node)
		{
			bLoggedIn = true;
		}

		private void menuFileSaveConfig_Click(object sender, System.EventArgs e)
		{
			ConfigData.SaveConfig();
		}

		/// <summary>
		/// Returns false only when the socket connect throws a SocketException. True means the
		/// login request was sent, not that it succeeded; the outcome arrives later in
		/// UserLoginResponseHandler.
		/// </summary>
		public bool ConnectAsConfigured()
		{
			inputPanel1.Enabled = false;

			Log("Connecting socket");

			ourUserid = ConfigData.username;
			// Requests sent while disconnected, or still waiting when the last connection dropped,
			// never get a reply. Their handlers would take this connection's replies, so drop them.
			incomingResponseFunctions.Clear();

			try
			{
				edfSocket.Connect(ConfigData.server, ConfigData.port);
			}
			catch (System.Net.Sockets.SocketException ex) //surely should not be this object...?
			{
				MessageBox.Show(ex.Message, "Socket Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				return false;
			}

			// Status flag bits for the login request. The status child is sent only when at least
			// one bit is set; for example, a shadow connection gives 256.
			int iStatus = 0;
	
			EDFNode node = new EDFNode();
			node.AddChild("name", ConfigData.username);
			node.AddChild("password", ConfigData.password);
			node.AddChild("client", @"nUAnCE-1.1");
			if (ConfigData.forceLogin)
				node.AddChild("force", "1");
			
			if (ConfigData.shadowConnection)
				iStatus+=256;

			if (iStatus!=0)
				node.AddChildNumber("status", iStatus); //FLAGS_SHADOWED OR FLAGS_ENABLE_MSG_POLLING

			Log("Sending login");
			StartRPC(node, "user_login", new ResponseFunction(UserLoginResponseHandler), "", null);
			return true;
		}

		/// <summary>
		/// Shows the connection dialog. Focus returns to the form and the input panel is hidden
		/// whether or not the user confirmed.
		/// </summary>
		public bool PromptForConnectionDetails()
		{
			FormConnectionDetails dlg = new FormConnectionDetails();
			bool bRet = dlg.ShowConnectionDetails();
			base.Focus();
			inputPanel1.Enabled = false;
			if (!bRet)
				return false;

			return true;
		}

		/// <summary>
		/// Does nothing beyond a log line when already logged in; otherwise it connects only if the
		/// dialog was confirmed.
		/// </summary>
		private void menuFileConnect_Click(object sender, System.EventArgs e)
		{
			if (bLoggedIn)
			{
				Log("You are already logged in");
				return;
			}

			if (PromptForConnectionDetails())
				ConnectAsConfigured();
		}

		/// <summary>
		/// Only a user_login value counts as success, which sets bLoggedIn and starts fetching
		/// users and folders. Every other value is just logged, leaving bLoggedIn false so Connect
		/// can be tried again.
		/// </summary>
		private void UserLoginResponseHandler(EDFNode response, string s, Object userdata)
		{																							
			if (response.val=="user_login")
			{
				ProcessLoginNode(response);
				tabUsers.GetUserListStart();
				tabFolders.GetFolderListStart();
			}
			else if (response.val == "user_login_invalid")
			{
				Log("Sorry - Invalid login details");
			}
			else if (response.val == "user_login_already_on")
			{
				Log("Sorry - User already logged in");
			} 
			else
			{
				Log("Unrecognised response");
				Log("[" + response.val + "]");
			}
		}


		#endregion

		public void Log(string s)
		{
			tabLog.Log(s);
		}

		/// <summary>
		/// Stops the socket before asking the message loop to end.
		/// </summary>
		public void Shutdown()
		{
			if (edfSocket!=null)
				edfSocket.Stop();
			Application.Exit(); 	// is this how we die?
		}

		protected override void OnClosed(EventArgs e)
		{
			Shutdown();
			base.OnClosed(e);
		}



		#region message receiving

		/// <summary>
		/// The handler entry is queued before the request is sent, so it is already waiting when
		/// the reply arrives. s and o are handed back unchanged to the handler as its second and
		/// third arguments.
		/// </summary>
		public void StartRPC(EDFNode node, string requestName, ResponseFunction f, string s, object o)
		{
			RPCResponseData r = new RPCResponseData();
			r.responseFunction = f;
			r.stringData = s;
			r.userData = o;

			incomingResponseFunctions.Enqueue(r);
			edfSocket.SendRequest(requestName, node);
		}

		private void RPCDataReceiver(EDFNode node)
		{
			// Takes the oldest pending handler. A reply arriving with no handler queued makes
			// Queue.Dequeue throw InvalidOperationException.
			RPCResponseData r = (RPCResponseData)incomingResponseFunctions.Dequeue();
			r.responseFunction.Invoke(node, r.stringData, r.userData);
		}

		/// <summary>
		/// Routes unsolicited nodes by value. Pages open or reuse a pager tab; user logins, logouts
		/// and status changes update the users tab; message_add updates folders and messages;
		/// anything else is only logged.
		/// </summary>
		private void BroadcastDataReceiver(EDFNode node)
		{
			if (node.val == "user_page")
			{
				ProcessIncomingPage(node);
			}

			else if (node.val == "user_logout") //or someone else might have logged off
			{
				Log ("Logout : " + node.GetOnlyChildValue("username") + " - " + node.GetOnlyChildValue("text"));
				tabUsers.DeleteUserItem(node);
			}
			else if (node.val == "user_login") //or new someone logged on!
			{
				Log ("Login : " + node.GetOnlyChildValue("username"));
				tabUsers.AddUserItem(node);
			}	
			else if (node.val == "user_status") //or new someone logged on!
			{
				tabUsers.UpdateUserItem(node);
			}	
			else if (node.val == "message_add") //new message
			{
				ProcessMessageAdd(node);
			}	
			else
				Log("Unhandled : " + node.val);
		}

		/// <summary>
		/// Runs on the form's thread through Invoke. The node name reply separates answers to this
		/// client's requests from broadcasts.
		/// </summary>
		private void AsynchEDFReceiver(object o, EventArgs arg)
		{
			EDFNode node = InvokedDataHolder;
			if (node.name == @"reply")
				RPCDataReceiver(node);
			else
				BroadcastDataReceiver(node);
		}
		
		/// <summary>
		/// Control.Invoke runs AsynchEDFReceiver on the form's thread and waits for it to finish.
		/// The node therefore stays in InvokedDataHolder for the whole dispatch, and the field is
		/// cleared only afterwards.
		/// </summary>
		private void GotEDFData(Object sender, EDFNode node)
		{
			InvokedDataHolder = node;
			base.Invoke(new EventHandler(AsynchEDFReceiver));
			InvokedDataHolder = null;
		}

		#endregion


		/// <summary>
		/// Uses the same hand-off as GotEDFData: the message goes into a field and the UI work runs
		/// through Invoke.
		/// </summary>
		private void edfSocket_SocketBarfHandler(string sMessage)
		{
			sSocketBarfHolder = sMessage;
			base.Invoke(new EventHandler(AsynchBarfReceiver));
		}

		/// <summary>
		/// Shows the error, stops the socket and clears bLoggedIn so that Connect is accepted
		/// again.
		/// </summary>
		private void AsynchBarfReceiver(object o, EventArgs arg)
		{
			if (sSocketBarfHolder == null)
				sSocketBarfHolder = "Unknown error";
			MessageBox.Show(sSocketBarfHolder,
				"Network problems");
			edfSocket.Stop();
			bLoggedIn = false;
		}

		private MenuItem AddMenu(MainMenu parent, string name)
		{
			MenuItem item = new MenuItem();
			item.Text = name;
			parent.MenuItems.Add(item);
			return item;
		}

		/// <summary>
		/// Each helper creates an item, appends it to parent and returns it, so MakeMenu can keep a
		/// reference such as MenuItemGetReadMessages.
		/// </summary>
		private MenuItem AddMenuItem(MenuItem parent, string name, EventHandler e)
		{
			MenuItem item = new MenuItem();
			item.Text = name;
			item.Click += e;
			parent.MenuItems.Add(item);
			return item;
		}

		private MainMenu MakeMenu()
		{
			MainMenu menuMain = new MainMenu();

			MenuItem itemFile = AddMenu(menuMain, "File");
			AddMenuItem(itemFile, "Connect", new EventHandler(menuFileConnect_Click));
			AddMenuItem(itemFile, "Save Config", new EventHandler(menuFileSaveConfig_Click));
			AddMenuItem(itemFile, "Exit (logout)", new EventHandler(menuFileLogout_Click));
			AddMenuItem(itemFile, "Exit (just die)", new EventHandler(menuFileExit_Click));

			MenuItem itemView = AddMenu(menuMain, "View");
			AddMenuItem(itemView, "Font", new EventHandler(menuViewFont_Click));
			AddMenuItem(itemView, "Clear Log", new EventHandler(menuClearLog_Click));
			AddMenuItem(itemView, "Connection Status", new EventHandler(menuViewConnectionStatus_Click));
			MenuItemGetReadMessages = AddMenuItem(itemView, "Get Unread", new EventHandler(this.menuGetUnread_Click));

			MenuItem itemEdit = AddMenu(menuMain, "Edit");
			AddMenuItem(itemEdit, "Copy", new EventHandler(menuEditCopy_Click));
			AddMenuItem(itemEdit, "Paste", new EventHandler(menuEditPaste_Click));
			AddMenuItem(itemEdit, "Refresh Folders", new EventHandler(menuRefreshFolders_Click));
			AddMenuItem(itemEdit, "Refresh Users", new EventHandler(menuRefreshUsers_Click));
			AddMenuItem(itemEdit, "New Message", new EventHandler(menuNewMessage_Click));
			AddMenuItem(itemEdit, "Status (doesn't work!)", new EventHandler(menuStatus_Click));

			// This top-level item has no sub-items; its own Click runs menuItemNext_Click.
			MenuItem itemNext = AddMenu(menuMain, "Next Unread");
			itemNext.Click += new EventHandler(this.menuItemNext_Click);

			return menuMain;
		}

		/// <summary>
		/// Hooks the socket's data and error events before any connect, then adds each tab to the
		/// control before calling its Init. Config is loaded once the tabs exist, and the chosen
		/// font is applied last to every control registered during the tab Inits.
		/// </summary>
		private void Init()
		{
			this.Menu = MakeMenu();
			edfSocket.Listener += new EDFSocket.EDFListener(this.GotEDFData);
			edfSocket.SocketBarfHandler += new EDFSocket.OnSocketBarfHandler(edfSocket_SocketBarfHandler);
		
			tabLog = new LogTab();
			tabUsers = new UsersTab();
			tabFolders = new FoldersTab();
			tabMessages = new MessagesTab();
			tabMsg = new MessageTab();
			
			tabLog.Text="Log";
			tabControl.TabPages.Add(tabLog);
			tabLog.Init();

			tabUsers.Text="Users";
			tabControl.TabPages.Add(tabUsers);
			tabUsers.Init();

			tabFolders.Text="Folders";
			tabControl.TabPages.Add(tabFolders);
			tabFolders.Init();

			tabMessages.Text="Msgs";
			tabControl.TabPages.Add(tabMessages);
			tabMessages.Init();

			tabMsg.Text="Msg";
			tabControl.TabPages.Add(tabMsg);
			tabMsg.Init();
			
			ConfigData.LoadConfig();
			ChangeFont(FontChooser.GetFont());
		}

		/// <summary>
		/// Reuses the tab already open for that user name; otherwise it creates one, registers it
		/// and selects it. The id is used only when a new tab is created, so a later page from the
		/// same name with a different id lands in the existing tab.
		/// </summary>
		public PagerTab PagerTabForUser(int id, string user)
		{
			if (userTabs.ContainsKey(user))
				return (PagerTab)userTabs[user];

			PagerTab newtab = new PagerTab();
			newtab.Init(id, user);
			tabControl.TabPages.Add(newtab);
			userTabs.Add(user, newtab);
			tabControl.SelectedIndex = tabControl.TabPages.IndexOf(newtab);
			return newtab;
		}

		/// <summary>
		/// fromid must be a decimal integer or int.Parse throws. Escaped quotes in the text are
		/// undone before display.
		/// </summary>
		private void ProcessIncomingPage(EDFNode node)
		{
			string fromname = node.GetOnlyChild("fromname").val;
			int fromid = int.Parse(node.GetOnlyChild("fromid").val);
			string text = StringHelpers.DecodeQuotes(node.GetOnlyChild("text").val);

			PagerTab page = PagerTabForUser(fromid, fromname);
			page.ReceiveText(text);
		}

		private static formMain theInstance = null; //For singleton
		public static formMain Instance()
		{
			return theInstance;
		}

		public void ShowTab(TabPage p)
		{
			tabControl.SelectedIndex = tabControl.TabPages.IndexOf(p);
		}

		public void RemoveFontChangeControl(Control c)
		{
			fontChangeItems.Remove(c);
		}

		/// <summary>
		/// During startup the font is left for Init's ChangeFont call; after startup, a newly added
		/// control gets the current font right away.
		/// </summary>
		public void AddFontChangeControl(Control c)
		{
			fontChangeItems.Add(c);
			if (!bStartup)
				c.Font = FontChooser.GetFont();
		}

		public void ChangeFont(Font newfont)
		{
			for (int i = 0; i<fontChangeItems.Count; i++)
			{
				Control c = (Control)fontChangeItems[i];
				c.Font = newfont;
			}
		}

		private void menuViewFont_Click(object sender, System.EventArgs e)
		{
			FontChooser fc = new FontChooser();
			fc.ShowDialog();
			// When lastFont is null, every registered control keeps its current font.
			if (fc.lastFont!=null)
				ChangeFont(fc.lastFont);
		}

		/// <summary>
		/// Tries the messages tab first. When it returns false, the message view is cleared and the
		/// folders tab is tried; when that also returns false, the message list is cleared and the
		/// log tab is shown.
		/// </summary>
		public void NextUnread()
		{
			if (!tabMessages.GetNextUnread())
			{
				tabMsg.Cleardown();
				if (!tabFolders.GetNextUnread())
				{
					tabMessages.Cleardown();
					ShowTab(tabLog);
				}
			}
		}

		public void MarkAsRead(string foldername, string id)
		{
			tabMessages.MarkAsRead(foldername, id);
		}

		private void formMain_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			Log("Keypress");
		}

		private void menuItemNext_Click(object sender, System.EventArgs e)
		{
			if (!bLoggedIn)
				return;

			NextUnread();
		}

		private void menuRefreshFolders_Click(object sender, System.EventArgs e)
		{
			if (!bLoggedIn)
				return;

			tabFolders.GetFolderListStart();
		}

		private void menuEditCopy_Click(object sender, System.EventArgs e)
		{
			// Copy and paste act only on a tab that is a ClipboardSupporter and that returns a
			// non-null text box.
			if (tabControl.TabPages[tabControl.SelectedIndex] is nUAnCE.ClipboardSupporter)
			{
				ClipboardSupporter c = (ClipboardSupporter)tabControl.TabPages[tabControl.SelectedIndex];
				TextBox t = c.GetTextbox();
				if (t != null)
					OpenNETCF.Windows.Forms.Clipboard.SetText(t.SelectedText);
			}
		}

		private void menuEditPaste_Click(object sender, System.EventArgs e)
		{
			if (tabControl.TabPages[tabControl.SelectedIndex] is nUAnCE.ClipboardSupporter)
			{
				ClipboardSupporter c = (ClipboardSupporter)tabControl.TabPages[tabControl.SelectedIndex];
				TextBox t = c.GetTextbox();
				string s = OpenNETCF.Windows.Forms.Clipboard.GetText();

				// Replaces the selection with the clipboard text and leaves the pasted text
				// selected. For example, "hello" with characters 1-2 selected and clipboard "XY"
				// becomes "hXYlo" with XY selected.
				if ((s != null)&&(t != null))
				{
					string before = t.Text;
					int position = t.SelectionStart;

					string start = before.Substring(0, position);
					string end = before.Substring(position + t.SelectionLength);

					t.Text = start + s + end;
					t.SelectionStart = position;
					t.SelectionLength = s.Length;

				}
			}
		}

		private void menuRefreshUsers_Click(object sender, System.EventArgs e)
		{
			if (!bLoggedIn)
				return;

			tabUsers.GetUserListStart();
		}

		public ComposeTab MakeNewComposeTab()
		{
			ComposeTab newtab = new ComposeTab();
			tabControl.TabPages.Add(newtab);
			newtab.Text = "Post";

			// The new post tab targets whatever folder name the messages tab label shows at that
			// moment.
			string foldername = tabMessages.labelFolderName.Text;
			newtab.Init(foldername, "", "", "", "");
			tabControl.SelectedIndex = tabControl.TabPages.IndexOf(newtab);

			return newtab;
		}

		private void menuStatus_Click(object sender, System.EventArgs e)
		{
			FormStatusMessage status = new FormStatusMessage();
			status.ShowDialog();

		}

		private void menuNewMessage_Click(object sender, System.EventArgs e)
		{
			if (!bLoggedIn)
				return;

			MakeNewComposeTab();
		}

		private void menuClearLog_Click(object sender, System.EventArgs e)
		{
			tabLog.Reset();
		}

		private void menuGetUnread_Click(object sender, System.EventArgs e)
		{
			// Only toggles the check mark; the item is kept in MenuItemGetReadMessages so its
			// state can be read.
			MenuItemGetReadMessages.Checked = !MenuItemGetReadMessages.Checked;
		}

		private void menuViewConnectionStatus_Click(object sender, System.EventArgs e)
		{
			FormConnectionStatus c = new FormConnectionStatus();
			c.ShowDialog();
		}

		private void formMain_Load(object sender, System.EventArgs e)
		{
			if (PromptForConnectionDetails())
				ConnectAsConfigured();
		}

		private void formMain_Resize(object sender, System.EventArgs e)
		{
			//spoof resize message so that tabPages move with tabControl
			//this shouldn't be needed, I think. Hmm.
			int height = ClientSize.Height; //ugh
			// Keeps the tab control filling the form's whole client area after every resize.
			tabControl.Size = new Size(ClientSize.Width, height);
		}
	}
}
