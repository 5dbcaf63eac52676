/*
 * Holds a set of TextAssets on a GameObject and serves their contents by index or by asset name,
 * either as a managed byte array or as a copy in unmanaged memory. Name lookups use the dictionary
 * built by Init, which ResourceLoader.addResource calls.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Runtime.InteropServices;

namespace Ixrelin.Loader
{
	public class ByteResourceComponent : MonoBehaviour {
		public TextAsset[] byteData;

		Dictionary<string, TextAsset> collection;

		public void Init()
		{
			// Duplicate asset names make Add throw; name lookups before Init hit a null
			// dictionary.
			collection = new Dictionary<string, TextAsset>();
			for (int i = 0; i < GetResourceCount(); ++i)
			{
				collection.Add(byteData[i].name, byteData[i]);
			}
		}

		public int GetResourceCount()
		{
			return byteData.Length;
		}

		public static IntPtr CreateMarshalMemory( TextAsset itme )
		{
			// The caller owns the returned block and must release it with Marshal.FreeHGlobal.
			IntPtr memory = Marshal.AllocHGlobal( itme.GetDataSize() );
			itme.TransferDataToPtr( memory );

			return memory;
		}

		public IntPtr GetResourceMarshal( int index )
		{
			return CreateMarshalMemory( byteData[index ]);
		}

		public IntPtr GetResourceMarshal(string name)
		{
			TextAsset bt;
			if (collection.TryGetValue(name, out bt))
			{
				return CreateMarshalMemory(bt);
			}
			// An unknown name returns IntPtr.Zero here, and null from the byte-array version.
			return IntPtr.Zero;
		}

		public byte[] GetResourceByte(int index)
		{
			return byteData[index].bytes;
		}

		public byte[] GetResourceByte(string name)
		{
			TextAsset bt;
			if (collection.TryGetValue(name, out bt))
			{
				return bt.bytes;
			}
			return null;
		}

		public string GetResourceName(int index)
		{
			return byteData[index].name;
		}
	}
}
