using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EDF;
using nUAnCE;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace nUAnCE.Tests
{
	/// <summary>
	/// The stand-in server in its own process on a free loopback port, and the program on a UI
	/// thread of its own, driven the way a user would through its forms and dialogs.
	/// </summary>
	public class Board : IDisposable
	{
		public static readonly string ConfigFile = Path.Combine(Path.GetDirectoryName(typeof(formMain).Assembly.Location), "nUAnCE.cfg");

		public readonly int Port;
		public formMain Main;
		private readonly Process server;
		private static readonly BlockingCollection<Board> starts = new BlockingCollection<Board>();
		private static Thread ui;
		private static Control pump;
		private readonly ManualResetEvent loaded = new ManualResetEvent(false);
		private readonly ManualResetEvent exited = new ManualResetEvent(true);

		public Board()
		{
			File.Delete(ConfigFile);
			Random random = new Random();
			// Above 32767, so a port that a short would not hold; below the usual ephemeral range.
			do
				Port = random.Next(61000, 65000);
			while (!PortIsFree(Port));

			ProcessStartInfo info = new ProcessStartInfo("mono", "EDFServer.exe " + Port
				+ " --user alice:secret --user bob:secret --user carol:secret --folder general --folder chat");
			info.WorkingDirectory = Path.GetDirectoryName(typeof(Board).Assembly.Location);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			server = Process.Start(info);
			server.StandardOutput.ReadLine();	// it is listening
		}

		private static bool PortIsFree(int port)
		{
			try
			{
				TcpListener l = new TcpListener(IPAddress.Loopback, port);
				l.Start();
				l.Stop();
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		/// <summary>
		/// Starts the program; it opens the Connection Details dialog. Every start runs on one
		/// UI thread, as Mono's forms keep state of their own per thread.
		/// </summary>
		public FormConnectionDetails Start()
		{
			lock (starts)
			{
				if (ui == null)
				{
					ui = new Thread(() =>
					{
						pump = new Control();
						pump.CreateControl();
						foreach (Board board in starts.GetConsumingEnumerable())
							board.Run();
					});
					ui.SetApartmentState(ApartmentState.STA);
					ui.IsBackground = true;
					ui.Start();
				}
			}
			formMain before = formMain.Instance();
			Main = null;
			loaded.Reset();
			exited.Reset();
			starts.Add(this);
			Assert.True(Until(() => formMain.Instance() != before && formMain.Instance().IsHandleCreated), "the program did not start");
			Main = formMain.Instance();
			return Dialog<FormConnectionDetails>();
		}

		private void Run()
		{
			formMain program = new formMain();
			program.Shown += delegate { loaded.Set(); };
			Application.Run(program);
			exited.Set();
		}

		/// <summary>
		/// Starts the program and logs in through the Connection Details dialog.
		/// </summary>
		public void StartLoggedIn(string user)
		{
			Fill(Start(), user, "secret", false, false);
			Assert.True(Until(() => Log().Contains("Folders loaded")), "no login: " + string.Join(" | ", Log()));
		}

		public void Fill(FormConnectionDetails dlg, string user, string password, bool force, bool shadow)
		{
			OnUI(() =>
			{
				Field<TextBox>(dlg, "textServer").Text = "127.0.0.1";
				Field<TextBox>(dlg, "textPort").Text = Port.ToString();
				Field<TextBox>(dlg, "textUser").Text = user;
				Field<TextBox>(dlg, "textPassword").Text = password;
				Field<CheckBox>(dlg, "checkForceLogin").Checked = force;
				Field<CheckBox>(dlg, "checkShadowConnection").Checked = shadow;
			});
			Click(dlg, "buttonOK");
		}

		/// <summary>
		/// Waits until the main form has loaded, past its Connection Details dialog.
		/// </summary>
		public void WaitLoaded()
		{
			Assert.True(loaded.WaitOne(10000), "the main form did not load");
		}

		public bool Running
		{
			get { return !exited.WaitOne(0); }
		}

		/// <summary>
		/// Waits for the program to end, for ten seconds at most.
		/// </summary>
		public bool Exited()
		{
			// Mono now and then loses the quit message of Application.Exit once the main form is gone:
			// the program's part is done then, and the loop is ended through a control of the harness.
			for (int i = 0; i < 100 && !exited.WaitOne(100); i++)
			{
				if (i == 20 && Main.IsDisposed)
					pump.BeginInvoke(new MethodInvoker(Application.ExitThread));
			}
			return exited.WaitOne(0);
		}

		public void Dispose()
		{
			// Closes the dialogs, then the main form once it has shown, until the program ends.
			for (int i = 0; i < 100 && Running && Main.IsHandleCreated; i++)
			{
				Main.BeginInvoke(new MethodInvoker(() =>
				{
					Form[] dialogs = Application.OpenForms.Cast<Form>().Where(f => f != Main && f.Visible).Reverse().ToArray();
					foreach (Form f in dialogs)
						f.Close();
					if (dialogs.Length == 0 && loaded.WaitOne(0))
						Main.Close();
				}));
				exited.WaitOne(100);
			}
			server.Kill();
			File.Delete(ConfigFile);
		}

		/// <summary>
		/// Polls the condition on the UI thread until it holds, for ten seconds at most.
		/// </summary>
		public bool Until(Func<bool> condition)
		{
			for (int i = 0; i < 200; i++)
			{
				if (Main == null ? condition() : OnUI(condition))
					return true;
				Thread.Sleep(50);
			}
			return false;
		}

		/// <summary>
		/// Runs on the UI thread through the harness's control: while the main form's Load shows the
		/// Connection Details dialog, Mono has not yet noted the form's thread, and its Invoke would
		/// run on the caller's.
		/// </summary>
		public T OnUI<T>(Func<T> f)
		{
			return (T)pump.Invoke(f);
		}

		public void OnUI(Action a)
		{
			pump.Invoke(a);
		}

		/// <summary>
		/// Clicks the button that the field holds, later, on the UI thread: a click that opens a
		/// modal dialog only returns when the dialog closes.
		/// </summary>
		public void Click(object owner, string button)
		{
			Main.BeginInvoke(new MethodInvoker(Field<Button>(owner, button).PerformClick));
		}

		public void Menu(params string[] path)
		{
			Main.BeginInvoke(new MethodInvoker(() =>
			{
				System.Windows.Forms.Menu.MenuItemCollection items = Main.Menu.MenuItems;
				MenuItem item = null;
				foreach (string name in path)
				{
					item = items.Cast<MenuItem>().First(m => m.Text == name);
					items = item.MenuItems;
				}
				item.PerformClick();
			}));
		}

		/// <summary>
		/// Shows the tab, selects a row of its list view and activates it, as a double click does
		/// </summary>
		public void Activate(TabPage owner, string list, int row)
		{
			OnUI(() =>
			{
				Main.tabControl.SelectedTab = owner;
				ListView l = Field<ListView>(owner, list);
				l.SelectedItems.Clear();
				l.Items[row].Selected = true;
				typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l, new object[] { EventArgs.Empty });
			});
		}

		public T Dialog<T>() where T : Form
		{
			T form = null;
			Assert.True(Until(() => (form = Application.OpenForms.OfType<T>().LastOrDefault()) != null && form.Visible), typeof(T).Name + " did not open");
			return form;
		}

		/// <summary>
		/// Waits for a message box, presses one of its buttons and returns its caption and text.
		/// </summary>
		public string MessageBox(string button)
		{
			Form box = null;
			Assert.True(Until(() => (box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null && box.Visible), "no message box");
			string text = OnUI(() => box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
			Main.BeginInvoke(new MethodInvoker(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
			// Its handle goes only once its modal loop has ended, so the code that showed it runs on before
			// the next step is posted. Read from this thread, as that code may close the program.
			Assert.True(SpinWait.SpinUntil(() => !box.IsHandleCreated, 10000), "the message box stayed open");
			return text;
		}

		public TextBox MessageTextBox()
		{
			return Field<TextBox>(Main.tabMsg, "textMsgContent");
		}

		public string MessageText()
		{
			return OnUI(() => MessageTextBox().Text);
		}

		/// <summary>
		/// Opens the first folder and reads its first message, as a user activating both
		/// </summary>
		public void ReadFirstMessage()
		{
			Activate(Main.tabFolders, "listFolders", 0);
			Assert.True(Until(() => Rows(Main.tabMessages, "listMessages").FirstOrDefault(r => r.StartsWith("1|")) != null));
			Activate(Main.tabMessages, "listMessages", 0);
			Assert.True(Until(() => MessageText().StartsWith("ID:1")));
		}

		public string[] Log()
		{
			return OnUI(() => Main.tabLog.listBoxLog.Items.Cast<string>().ToArray());
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// The rows of a list view, its cells joined with '|'
		/// </summary>
		public string[] Rows(object owner, string list)
		{
			return OnUI(() => Field<ListView>(owner, list).Items.Cast<ListViewItem>()
				.Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).ToArray());
		}
	}

	/// <summary>
	/// Another user of the board, on the program's own EDFSocket
	/// </summary>
	public class Peer : IDisposable
	{
		public readonly BlockingCollection<EDFNode> Nodes = new BlockingCollection<EDFNode>();
		private readonly EDFSocket socket = new EDFSocket();

		public Peer(Board board, string user)
		{
			socket.Listener += (sender, node) => Nodes.Add(node);
			socket.Connect("127.0.0.1", board.Port);
			EDFNode login = new EDFNode();
			login.AddChild("name", user);
			login.AddChild("password", "secret");
			Assert.Equal("user_login", Request("user_login", login).val);
		}

		public EDFNode Request(string name, EDFNode node)
		{
			socket.SendRequest(name, node);
			return Next("reply");
		}

		/// <summary>
		/// The next node of that name (reply or announcement) or value, passing over others
		/// </summary>
		public EDFNode Next(string name)
		{
			EDFNode node;
			while (Nodes.TryTake(out node, 10000))
			{
				if (node.name == name || node.val == name)
					return node;
			}
			throw new TimeoutException("no " + name);
		}

		public int Post(string folder, string subject, string text, int replyid = 0)
		{
			EDFNode node = new EDFNode();
			node.AddChild("foldername", folder);
			node.AddChild("subject", subject);
			node.AddChild("text", text);
			if (replyid != 0)
				node.AddChildNumber("replyid", replyid);
			return int.Parse(Request("message_add", node).GetOnlyChildValue("messageid"));
		}

		public void Dispose()
		{
			socket.Stop();
		}
	}
}
