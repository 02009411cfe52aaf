using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EDF
{
	/// <summary>
	/// One TCP connection to an EDF server. Requests are written straight away; a reader thread of
	/// the socket's own parses what arrives and raises Listener for each top-level node.
	/// </summary>
	public class EDFSocket
	{
		public delegate void EDFListener(object sender, EDFNode node);
		public delegate void OnSocketBarfHandler(string message);

		public event EDFListener Listener;
		/// <summary>
		/// Raised from the reader thread when the connection fails or the server closes it, but not
		/// after Stop.
		/// </summary>
		public event OnSocketBarfHandler SocketBarfHandler;

		private TcpClient client;
		private NetworkStream stream;
		private string host = "";
		private int port;
		private int nodesSent, nodesReceived;

		/// <summary>
		/// Drops any previous connection first. Throws SocketException when the server can't be
		/// reached.
		/// </summary>
		public void Connect(string host, int port)
		{
			Stop();
			this.host = host;
			this.port = port;
			nodesSent = nodesReceived = 0;

			TcpClient c = new TcpClient();
			c.Connect(host, port);
			client = c;
			stream = c.GetStream();

			Thread reader = new Thread(new ParameterizedThreadStart(ReadLoop));
			reader.IsBackground = true;
			reader.Start(c);
		}

		public void SendRequest(string requestName, EDFNode node)
		{
			node.name = "request";
			node.val = requestName;
			NetworkStream s = stream;
			if (s == null)
			{
				Barf("Not connected");
				return;
			}

			byte[] data = Encoding.UTF8.GetBytes(node.MakeEDFString());
			try
			{
				s.Write(data, 0, data.Length);
				nodesSent++;
			}
			catch (Exception)
			{
				// The reader thread sees the same failure and reports it.
			}
		}

		/// <summary>
		/// Closes the connection, if any. Safe to call more than once.
		/// </summary>
		public void Stop()
		{
			TcpClient c = client;
			client = null;
			stream = null;
			if (c != null)
				c.Close();
		}

		public string GetStatus()
		{
			return "  Connected : " + (client != null ? "yes" : "no") + "\r\n"
				+ "  Server : " + host + ":" + port + "\r\n"
				+ "  Nodes sent : " + nodesSent + "\r\n"
				+ "  Nodes received : " + nodesReceived + "\r\n";
		}

		private void Barf(string message)
		{
			if (SocketBarfHandler != null)
				SocketBarfHandler(message);
		}

		private void ReadLoop(object o)
		{
			TcpClient c = (TcpClient)o;
			EDFParser parser = new EDFParser();
			string error = "The server closed the connection";
			try
			{
				ArrayList nodes;
				while ((nodes = parser.Read(c.GetStream())) != null)
				{
					foreach (EDFNode node in nodes)
					{
						if (c != client)
							return;
						nodesReceived++;
						try
						{
							if (Listener != null)
								Listener(this, node);
						}
						catch (Exception ex)
						{
							// A failing handler must not take the connection down with it.
							Console.Error.WriteLine(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}

			if (c == client)
				Barf(error);
		}
	}
}
