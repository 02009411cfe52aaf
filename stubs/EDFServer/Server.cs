// Stand-in for the EDF message-board server, which can't be had here. It keeps its users,
// folders and messages in memory, listens on 127.0.0.1 only, and answers the requests the client
// sends, with the project's own EDF reader and nodes.
//   EDFServer.exe PORT [--user NAME:PASSWORD]... [--folder NAME]...
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EDF;

namespace EDFServer
{
	class User
	{
		public int id;
		public string name, password, statusmsg;
		public Session session;		// null while offline
	}

	class Folder
	{
		public int id;
		public string name;
	}

	class Message
	{
		public int id;
		public Folder folder;
		public User from;
		public string toname, subject, text;
		public Message parent;
		public ArrayList replies = new ArrayList();
		public ArrayList attachments = new ArrayList();
		public Hashtable readBy = new Hashtable();	// users who have read it
	}

	class Session
	{
		public TcpClient client;
		public User user;			// null until logged in
		public int status;
		public string location;

		public void Send(EDFNode node)
		{
			byte[] data = Encoding.UTF8.GetBytes(node.MakeEDFString());
			lock (this)
			{
				try
				{
					client.GetStream().Write(data, 0, data.Length);
				}
				catch (Exception)
				{
					// its reader sees the connection gone and drops the session
				}
			}
		}
	}

	class Server
	{
		static ArrayList users = new ArrayList();
		static ArrayList folders = new ArrayList();
		static ArrayList messages = new ArrayList();
		static object state = new object();

		static void Main(string[] args)
		{
			for (int i = 1; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--user")
				{
					User u = new User();
					u.id = users.Count + 1;
					u.name = args[i + 1].Substring(0, args[i + 1].IndexOf(':'));
					u.password = args[i + 1].Substring(u.name.Length + 1);
					users.Add(u);
				}
				else if (args[i] == "--folder")
				{
					Folder f = new Folder();
					f.id = folders.Count + 1;
					f.name = args[i + 1];
					folders.Add(f);
				}
			}

			TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("EDF stand-in server listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				Session s = new Session();
				s.client = listener.AcceptTcpClient();
				new Thread(new ParameterizedThreadStart(Serve)).Start(s);
			}
		}

		static void Serve(object o)
		{
			Session s = (Session)o;
			EDFParser parser = new EDFParser();
			try
			{
				ArrayList requests;
				while ((requests = parser.Read(s.client.GetStream())) != null)
				{
					foreach (EDFNode request in requests)
					{
						lock (state)
						{
							s.Send(Handle(s, request));
							if (request.val == "user_logout")
								s.client.Close();
						}
					}
				}
			}
			catch (Exception)
			{
			}
			lock (state)
			{
				Drop(s, "Connection lost");
			}
			s.client.Close();
		}

		static EDFNode Reply(string val)
		{
			return new EDFNode("reply", val, false);
		}

		static int Number(EDFNode node, string name)
		{
			string v = node.GetOnlyChildValue(name);
			return v == null ? 0 : int.Parse(v);
		}

		static void Announce(EDFNode node, Session except)
		{
			node.name = "announcement";
			foreach (User u in users)
			{
				if (u.session != null && u.session != except)
					u.session.Send(node);
			}
		}

		/// <summary>
		/// Ends the session's login, telling the others
		/// </summary>
		static void Drop(Session s, string text)
		{
			if (s.user == null || s.user.session != s)
				return;
			EDFNode a = new EDFNode(null, "user_logout", false);
			a.AddChildNumber("userid", s.user.id);
			a.AddChild("username", s.user.name);
			a.AddChild("text", text);
			s.user.session = null;
			s.user = null;
			Announce(a, s);
		}

		static User FindUser(string name, int id)
		{
			foreach (User u in users)
			{
				if (u.name == name || u.id == id)
					return u;
			}
			return null;
		}

		static Folder FindFolder(string name, int id)
		{
			foreach (Folder f in folders)
			{
				if (f.name == name || f.id == id)
					return f;
			}
			return null;
		}

		static Message FindMessage(int id)
		{
			return id >= 1 && id <= messages.Count ? (Message)messages[id - 1] : null;
		}

		static EDFNode Handle(Session s, EDFNode req)
		{
			if (req.val == "user_login")
				return Login(s, req);
			if (s.user == null)
				return Reply("user_not_logged_in");

			switch (req.val)
			{
				case "user_logout":
					Drop(s, req.GetOnlyChildValue("text"));
					return Reply("user_logout");
				case "user_list":
					return UserList();
				case "folder_list":
					return FolderList(s.user);
				case "message_list":
					if (req.GetOnlyChild("messageid") != null)
						return ReadMessage(s.user, Number(req, "messageid"));
					return MessageList(s.user, FindFolder(null, Number(req, "folderid")), req.GetOnlyChildValue("read") == "0");
				case "message_add":
					return MessageAdd(s, req);
				case "message_edit":
					return MessageEdit(s.user, req);
				case "user_contact":
					return Contact(s.user, req);
				case "user_edit":
					return UserEdit(s, req);
			}
			return Reply("request_invalid");
		}

		static EDFNode Login(Session s, EDFNode req)
		{
			User u = FindUser(req.GetOnlyChildValue("name"), 0);
			if (u == null || u.password != req.GetOnlyChildValue("password"))
				return Reply("user_login_invalid");
			if (u.session != null)
			{
				if (req.GetOnlyChildValue("force") != "1")
					return Reply("user_login_already_on");
				Session old = u.session;
				Drop(old, "Connection killed by a new login");
				old.client.Close();
			}

			s.user = u;
			u.session = s;
			s.status = 2 | (Number(req, "status") & 256);
			s.location = ((IPEndPoint)s.client.Client.RemoteEndPoint).Address.ToString();

			EDFNode a = new EDFNode(null, "user_login", false);
			a.AddChildNumber("userid", u.id);
			a.AddChild("username", u.name);
			a.AddChildNumber("status", s.status);
			a.AddChildNumber("timeoff", 0);
			a.AddChild("location", s.location);
			Announce(a, s);
			return Reply("user_login");
		}

		static EDFNode UserList()
		{
			EDFNode reply = Reply("user_list");
			foreach (User u in users)
			{
				if (u.session == null)
					continue;
				EDFNode un = reply.AddChildNumber("user", u.id);
				un.AddChild("name", u.name);
				EDFNode login = un.AddChild(new EDFNode("login", null, false));
				login.AddChildNumber("status", u.session.status);
				login.AddChildNumber("timeoff", 0);
				login.AddChild("location", u.session.location);
			}
			return reply;
		}

		static EDFNode FolderList(User user)
		{
			EDFNode reply = Reply("folder_list");
			foreach (Folder f in folders)
			{
				int unread = 0;
				foreach (Message m in messages)
				{
					if (m.folder == f && !m.readBy.Contains(user))
						unread++;
				}
				EDFNode fn = reply.AddChildNumber("folder", f.id);
				fn.AddChild("name", f.name);
				fn.AddChildNumber("unread", unread);
			}
			return reply;
		}

		static EDFNode MessageList(User user, Folder f, bool unreadOnly)
		{
			if (f == null)
				return Reply("folder_not_exist");
			EDFNode reply = Reply("message_list");
			reply.AddChildNumber("folderid", f.id);
			reply.AddChild("foldername", f.name);
			foreach (Message m in messages)
			{
				if (m.parent == null || m.parent.folder != f)
					ListMessage(reply, m, f, user, unreadOnly);
			}
			return reply;
		}

		/// <summary>
		/// Adds the message with its replies nested under it. A message left out for being read
		/// hands its replies to the node above.
		/// </summary>
		static void ListMessage(EDFNode parent, Message m, Folder f, User user, bool unreadOnly)
		{
			if (m.folder != f)
				return;
			bool read = m.readBy.Contains(user);
			if (!unreadOnly || !read)
			{
				parent = parent.AddChildNumber("message", m.id);
				parent.AddChild("subject", m.subject);
				parent.AddChildNumber("read", read ? 1 : 0);
			}
			foreach (Message r in m.replies)
				ListMessage(parent, r, f, user, unreadOnly);
		}

		static EDFNode ReadMessage(User user, int id)
		{
			Message m = FindMessage(id);
			if (m == null)
				return Reply("message_not_exist");
			m.readBy[user] = true;

			EDFNode reply = Reply("message_list");
			reply.AddChildNumber("folderid", m.folder.id);
			reply.AddChild("foldername", m.folder.name);
			EDFNode mn = reply.AddChildNumber("message", m.id);
			mn.AddChild("fromname", m.from.name);
			mn.AddChildNumber("fromid", m.from.id);
			if (m.toname != null)
				mn.AddChild("toname", m.toname);
			mn.AddChild("subject", m.subject);
			mn.AddChild("text", m.text);
			mn.AddChildNumber("numreplies", m.replies.Count);
			if (m.parent != null)
				mn.AddChildNumber("replyto", m.parent.id).AddChild("fromname", m.parent.from.name);
			foreach (Message r in m.replies)
				mn.AddChildNumber("replyby", r.id).AddChild("fromname", r.from.name);
			foreach (EDFNode a in m.attachments)
				mn.AddChild(a);
			return reply;
		}

		static EDFNode MessageAdd(Session s, EDFNode req)
		{
			Folder f = FindFolder(req.GetOnlyChildValue("foldername"), 0);
			if (f == null)
				return Reply("folder_not_exist");
			Message parent = null;
			if (req.GetOnlyChild("replyid") != null)
			{
				parent = FindMessage(Number(req, "replyid"));
				if (parent == null)
					return Reply("message_not_exist");
			}

			Message m = new Message();
			m.id = messages.Count + 1;
			m.folder = f;
			m.from = s.user;
			m.toname = req.GetOnlyChildValue("toname");
			m.subject = req.GetOnlyChildValue("subject") ?? "";
			m.text = req.GetOnlyChildValue("text") ?? "";
			m.parent = parent;
			m.readBy[s.user] = true;
			messages.Add(m);
			if (parent != null)
				parent.replies.Add(m);

			EDFNode a = new EDFNode(null, "message_add", false);
			a.AddChildNumber("messageid", m.id);
			a.AddChild("foldername", f.name);
			a.AddChild("fromname", s.user.name);
			a.AddChild("subject", m.subject);
			Announce(a, s);

			EDFNode reply = Reply("message_add");
			reply.AddChildNumber("messageid", m.id);
			return reply;
		}

		static EDFNode MessageEdit(User user, EDFNode req)
		{
			Message m = FindMessage(Number(req, "messageid"));
			if (m == null)
				return Reply("message_not_exist");
			EDFNode add = req.GetOnlyChild("attachment");
			if (add == null || add.val != "add")
				return Reply("request_invalid");

			EDFNode a = new EDFNode("attachment", null, false);
			a.AddChild("fromname", user.name);
			a.AddChild("content-type", add.GetOnlyChildValue("content-type"));
			a.AddChild("text", add.GetOnlyChildValue("text"));
			m.attachments.Add(a);
			return Reply("message_edit");
		}

		static EDFNode Contact(User user, EDFNode req)
		{
			User to = FindUser(req.GetOnlyChildValue("toname"), Number(req, "toid"));
			if (to == null || to.session == null)
				return Reply("user_not_on");

			EDFNode page = new EDFNode("announcement", "user_page", false);
			page.AddChild("fromname", user.name);
			page.AddChildNumber("fromid", user.id);
			page.AddChild("text", req.GetOnlyChildValue("text"));
			to.session.Send(page);
			return Reply("user_contact");
		}

		static EDFNode UserEdit(Session s, EDFNode req)
		{
			EDFNode login = req.GetOnlyChild("login");
			if (login == null || login.GetOnlyChild("statusmsg") == null)
				return Reply("request_invalid");

			s.user.statusmsg = login.GetOnlyChildValue("statusmsg");
			EDFNode a = new EDFNode(null, "user_status", false);
			a.AddChildNumber("userid", s.user.id);
			a.AddChild("username", s.user.name);
			a.AddChildNumber("status", s.status);
			a.AddChild("statusmsg", s.user.statusmsg);
			Announce(a, s);
			return Reply("user_edit");
		}
	}
}
