/*
 * Pairs a character with a command code and dispatches commands through a switch; the only command
 * defined, FieldCommand_NONE, does nothing, and the two arguments are not read.
 */
using System;
using UnityEngine;

namespace Ixrelin.Field
{
	/// <summary>
	/// コマンドヘッダー管理クラス
	/// </summary>
	public class FieldCommandHeader
	{
		public Character		character;
		public FieldCommand.Command		command;
	}

	/// <summary>
	/// フィールドコマンドクラス
	/// </summary>
	public class FieldCommand
	{
		public enum Command
		{
			FieldCommand_NONE = 0,
		};

		public static void	ExecCommand( Character character, Command command, System.Object arg1, System.Object arg2 )
		{
			switch( command )
			{
			case Command.FieldCommand_NONE:
				break;
			}
		}
	}
}
