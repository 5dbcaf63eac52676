/*
 * Holds two public static, writable values: a state pool index and a gadget name.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	public class StatePoolManager
	{
		public static uint sc_SystemGadgetStatePoolIndex = 95;
		public static string sc_SystemGadgetName = "SystemGadget";

	}
}
