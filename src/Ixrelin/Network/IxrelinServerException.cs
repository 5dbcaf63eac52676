using System;

namespace Ixrelin.Network
{
	/// <summary>
	/// An error the game server answered with, instead of a result.
	/// </summary>
	public class IxrelinServerException : Exception
	{
		private ErrorCode m_Code;

		public IxrelinServerException(ErrorCode code, string message) : base(message)
		{
			m_Code = code;
		}

		public ErrorCode Code
		{
			get { return m_Code; }
		}
	}
}
