/*
 * Seedable xorshift128 generator with a shared default instance. Static helpers hash a single uint
 * or a string to a number without touching any generator state. The instance has no locking, so
 * every caller of GetInstance draws from one shared sequence.
 */
namespace Ixrelin.Common
{
	//
	// 疑似乱数.
	// 
	// XS128 xorshift128 アルゴリズムを採用した. リニア法よりも優れた特性が期待できる.
	// 
	public class Random
	{
	
		private uint state0;
		private uint state1;
		private uint state2;
		private uint state3;

		public Random()
		{
			// The fixed default seed gives every unseeded generator the same sequence.
			Initialize( 0xAAAAAAAAU );
		}

		public Random( uint seed )
		{
			Initialize( seed );
		}
		
		private static Random s_instance = new Random();

		public static Random GetInstance()
		{
			return s_instance;
		}
	
		public static float GetSingleFloat( uint value )
		{
			// Keeps the top 23 bits and scales them by 2^-23, so the result lies in [0, 1) and
			// never reaches 1.
			return 0.00000011920928955078125f * ( value >> 9 );
		}

		public static uint GetUnsignedInteger( uint value )
		{
			uint x = 123456789U ^ value;
			uint y = 88675123U ^ value;
			
			// 種子に応じてそれっぽく変換.
			x = x ^ ( x << 11);
			uint w = (y ^ (y >> 19)) ^ (x ^ (x >> 8));
			
			// 更に変換.
			w = w ^ (w >> 11);
			w = w ^ ((w << 7) & 0x9D2C5680U);
			w = w ^ ((w << 15) & 0xEFC60000U);
			w = w ^ (w >> 18);
			return w;
		}
		
		public static uint GetUnsignedInteger( string sentence )
		{
			uint result = 0x811c9dc5U;
			for ( int i=0; i<sentence.Length; ++i)
			{
				// Each UTF-16 code unit is mixed in after a multiply; an empty string returns the
				// starting value unchanged.
				result = (result * 0x01000193U) ^ (sentence[i] & 0xFFFFU);
			}
			return result;
		}

		public static float GetSingleFloat( string sentence )
		{
			return GetSingleFloat( GetUnsignedInteger( GetUnsignedInteger( sentence ) ) );
		}

		public void SetSeed( uint seed )
		{
			Initialize( seed );
		}

		public uint GetUnsignedInteger()
		{
			return Get();
		}

		public float GetSingleFloat()
		{
			return GetSingleFloat( Get() );
		}

		/// <summary>
		/// Each state word XORs the seed with its own constant, so no seed can make all four words
		/// zero.
		/// </summary>
		private void Initialize( uint seed )
		{
			state0 = 123456789U ^ seed;
			state1 = 362436069U ^ seed;
			state2 = 521288629U ^ seed;
			state3 = 88675123U ^ seed;
		}
		
		private uint Get()
		{
	  		uint t = state0 ^ (state0 << 11);
			
			
			state0 = state1;
			state1 = state2;
			state2 = state3;
			
			// The words shift down one place, and the newest word, which is also the return value,
			// mixes the oldest word with the last one.
			state3 = (state3 ^ (state3 >> 19)) ^ (t ^ (t >> 8));
			
			return state3;
		}
	}
}
