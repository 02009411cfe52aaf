/*
 * Holds the connection settings in static fields shared by the whole program, and reads or writes
 * them as key=value lines in nUAnCE.cfg beside the running assembly. LoadConfig leaves a field at
 * its current value when its key is absent, while SaveConfig writes all six.
 */
using System;
using System.IO;
using System.Reflection;

namespace nUAnCE
{
	/// <summary>
	/// The connection settings. They are kept as key=value lines in nUAnCE.cfg beside the
	/// program; without that file the defaults stand.
	/// </summary>
	public class ConfigData
	{
		public static string server = "server.example";
		public static ushort port = 4040;
		public static string username = "";
		public static string password = "";
		public static bool forceLogin = false;
		public static bool shadowConnection = false;

		private static string FileName()
		{
			return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "nUAnCE.cfg");
		}

		public static void LoadConfig()
		{
			if (!File.Exists(FileName()))
				return;

			foreach (string line in File.ReadAllLines(FileName()))
			{
				// Splits at the first '=', so a value may hold '=' itself: "password=a=b" gives
				// a=b. Keys must match exactly, so " port" is ignored.
				int i = line.IndexOf('=');
				if (i < 0)
					continue;
				string value = line.Substring(i + 1);
				switch (line.Substring(0, i))
				{
					case "server": server = value; break;
					// A port that is not a number or is above 65535 throws, which ends the load
					// with the earlier lines already applied.
					case "port": port = Convert.ToUInt16(value); break;
					case "username": username = value; break;
					case "password": password = value; break;
					case "forceLogin": forceLogin = bool.Parse(value); break;
					case "shadowConnection": shadowConnection = bool.Parse(value); break;
				}
			}
		}

		public static void SaveConfig()
		{
			File.WriteAllLines(FileName(), new string[] {
				"server=" + server,
				"port=" + port,
				"username=" + username,
				"password=" + password,
				"forceLogin=" + forceLogin,
				"shadowConnection=" + shadowConnection });
		}
	}
}
