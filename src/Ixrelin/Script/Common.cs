/*
 * Static script helpers: a numeric check built on double.TryParse and a random integer.
 */
using System;
using System.Linq;

namespace Ixrelin.Script
{
    public class Common
    {
        public Common()
        {
        }

		public static bool IsNumeric( string stTarget )
        {
			double dResult;
	
            // Accepts any number style in the current culture; a null or unparsable string gives
            // false.
            return double.TryParse( stTarget, System.Globalization.NumberStyles.Any, null, out dResult );
        }
		
		public static bool IsNumeric( object oTarget )
        {
			// oTarget must not be null, because ToString is called on it.
			return IsNumeric( oTarget.ToString() );
        }
		public static int GetRandom( int hogechan )
		{
			System.Random r = new System.Random ();
			// Returns 0 to hogechan minus 1, and 0 when hogechan is 0; a negative value throws.
			return r.Next (hogechan);
		}
    }
}
