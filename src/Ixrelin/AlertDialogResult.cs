/*
 * Result of an alert dialog; None is zero, the default value.
 */
namespace Ixrelin
{
	namespace Common
	{
		//
		//! AlertDialogの結果.
		//
		public enum AlertDialogResult
		{
			None,
			Decide,
		}
	}
}
