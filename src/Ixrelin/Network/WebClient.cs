/*
 * Event arguments for downloads: the completion arguments add the downloaded bytes to the standard
 * error, cancellation and user state, and the progress arguments add received and expected byte
 * counts to the percentage. Both constructors are internal, so only this assembly creates these
 * objects.
 */
using UnityEngine;
using System;
using System.Net;
using Ionic.Zlib;

namespace Ixrelin.Network
{
	public class DownloadDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private byte[] m_Result;
		internal DownloadDataCompletedEventArgs(byte[] result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState)
		{
			this.m_Result = result;
		}

		/// <summary>
		/// Returns the stored array as is, which may be null, without checking Error or Cancelled
		/// first.
		/// </summary>
		public byte[] Result
		{
			get { return this.m_Result; }
		}
	}

	public class DownloadProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
	{
		private long m_BytesReceived;
		private long m_TotalBytesToReceive;

		internal DownloadProgressChangedEventArgs(int progressPercentage, object userToken, long bytesReceived, long totalBytesToReceive) : base(progressPercentage, userToken)
		{
			this.m_BytesReceived = bytesReceived;
			this.m_TotalBytesToReceive = totalBytesToReceive;
		}

		public long BytesReceived
		{
			get { return this.m_BytesReceived; }
		}

		public long TotalBytesToReceive
		{
			get { return this.m_TotalBytesToReceive; }
		}
	}
}
