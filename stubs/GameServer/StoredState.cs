// What the stand-in server keeps between runs (a JSON file, when a state path is given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
	public sealed class StoredState
	{
		public List<Account> Accounts { get; set; } = new List<Account>();
		public Dictionary<string, Guid> SecretCodes { get; set; } = new Dictionary<string, Guid>();
		public Dictionary<string, string> PresentCodes { get; set; } = new Dictionary<string, string>();
		public Dictionary<string, long> Counters { get; set; } = new Dictionary<string, long>();
		/// <summary>The handshake's RSA key pair (PKCS#1, base64), made when the server first starts.</summary>
		public string RsaKey { get; set; }

		public static StoredState Load(string path)
		{
			if (path == null || !File.Exists(path))
			{
				return new StoredState();
			}
			return JsonSerializer.Deserialize<StoredState>(File.ReadAllText(path));
		}

		public void Store(string path)
		{
			if (path != null)
			{
				File.WriteAllText(path, JsonSerializer.Serialize(this));
			}
		}
	}
}
