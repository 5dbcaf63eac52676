/*
 * Holds a generic mutable value holder and a process-wide static switch that is off by default.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;

namespace Ixrelin.Network
{
	public class Reference<T> {
		public T Value;
	}
	
	public class SocketConfig
	{
		
		public static bool UseNative = false;
	}
}
