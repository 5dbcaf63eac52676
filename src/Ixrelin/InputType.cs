/*
 * Input kinds counted up from zero with no explicit values.
 */
using UnityEngine;

namespace Ixrelin
{
	namespace App
	{
		// おなじみの、入力タイプのenum
		public enum InputType
		{
			InputType_Circle,
			InputType_Cross,
			InputType_Triangle,
			InputType_Square,
			InputType_RightAxisH,
			InputType_RightAxisV,
			InputType_MouseLeft,
			InputType_TouchEmulate,
			InputType_TouchLeft = InputType_TouchEmulate,
			/// <summary>
			/// Comes after the alias at 7, so MAX is 8, the count of distinct inputs.
			/// </summary>
			InputType_MAX,
		}
	}
}
