// Plain HTTP/1.1 file serving for the asset and info host: GET (and HEAD) of the files under the
// data folder, one request per connection. Requests naming another host (as a proxy would get
// them) are refused, so nothing is fetched from elsewhere.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace GameServer
{
	internal sealed class FileServer
	{
		private readonly string m_Root;

		public FileServer(string root)
		{
			m_Root = Path.GetFullPath(root);
		}

		public void Serve(TcpClient client)
		{
			using (client)
			using (var stream = client.GetStream())
			{
				string requestLine = ReadLine(stream);
				while (!string.IsNullOrEmpty(ReadLine(stream)))
				{
					// headers are not needed
				}
				string[] parts = requestLine == null ? new string[0] : requestLine.Split(' ');
				if (parts.Length < 2 || (parts[0] != "GET" && parts[0] != "HEAD"))
				{
					Reply(stream, "405 Method Not Allowed", null, false);
					return;
				}
				string target = parts[1];
				if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				{
					var uri = new Uri(target);
					if (!uri.IsLoopback)
					{
						Reply(stream, "403 Forbidden", null, false);
						return;
					}
					target = uri.AbsolutePath;
				}
				int query = target.IndexOf('?');
				if (query >= 0)
				{
					target = target.Substring(0, query);
				}
				string path = Path.GetFullPath(Path.Combine(m_Root, Uri.UnescapeDataString(target).TrimStart('/')));
				if (!path.StartsWith(m_Root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(path))
				{
					Reply(stream, "404 Not Found", null, false);
					return;
				}
				Reply(stream, "200 OK", File.ReadAllBytes(path), parts[0] == "HEAD");
			}
		}

		private static void Reply(Stream stream, string status, byte[] body, bool headOnly)
		{
			body = body ?? new byte[0];
			var header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: "
				+ body.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(header, 0, header.Length);
			if (!headOnly)
			{
				stream.Write(body, 0, body.Length);
			}
			stream.Flush();
		}

		private static string ReadLine(Stream stream)
		{
			var line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n')
			{
				if (b != '\r')
				{
					line.Append((char)b);
				}
			}
			return b < 0 && line.Length == 0 ? null : line.ToString();
		}
	}
}
