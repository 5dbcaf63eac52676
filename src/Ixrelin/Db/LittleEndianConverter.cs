using System;

namespace Ixrelin.Db
{
	/// <summary>
	/// Every overload writes or reads the least significant byte first, starting at byteIndex or
	/// startIndex, whatever BitConverter.IsLittleEndian says about the host. Each GetBytes returns
	/// the number of bytes written so callers can advance their offset. The destination must
	/// already have that much room.
	/// </summary>
	public static class LittleEndianConverter
	{
		/// <summary>
		/// Names the byte order of the stored layout, not of the host; host order is
		/// BitConverter.IsLittleEndian.
		/// </summary>
		public static readonly bool IsLittleEndian = true;

		public static int GetBytes(bool value, byte[] bytes, int byteIndex) {
			// Writes 1 for true. Reading back through ToBoolean treats any nonzero byte as true.
			bytes[byteIndex] = (value ? (byte) 1 : (byte) 0);
			return 1;
		}

		public static int GetBytes(sbyte value, byte[] bytes, int byteIndex) {
			bytes[byteIndex] = (byte) value;
			return 1;
		}

		public static int GetBytes(char value, byte[] bytes, int byteIndex) {
			// A char is written as its 16-bit UTF-16 code unit, two bytes.
			return GetBytes((Int16) value, bytes, byteIndex);
		}

		public static int GetBytes(Int16 value, byte[] bytes, int byteIndex) {
			return GetBytes((UInt16) value, bytes, byteIndex);
		}

		public static int GetBytes(Int32 value, byte[] bytes, int byteIndex) {
			// The cast keeps the two's-complement bits, so -1 is written as FF FF FF FF.
			return GetBytes((UInt32) value, bytes, byteIndex);
		}

		public static int GetBytes(Int64 value, byte[] bytes, int byteIndex) {
			return GetBytes((UInt64) value, bytes, byteIndex);
		}

		public static int GetBytes(byte value, byte[] bytes, int byteIndex) {
			bytes[byteIndex] = value;
			return 1;
		}

		public static int GetBytes(UInt16 value, byte[] bytes, int byteIndex) {
			bytes[byteIndex + 1] = (byte) ((value >> 8) & 0xFF);
			bytes[byteIndex] = (byte) (value & 0xFF);
			return 2;
		}

		public static int GetBytes(UInt32 value, byte[] bytes, int byteIndex) {
			// The highest byte goes last. Example: 0x12345678 is written as 78 56 34 12.
			bytes[byteIndex + 3] = (byte) ((value >> 24) & 0xFF);
			bytes[byteIndex + 2] = (byte) ((value >> 16) & 0xFF);
			bytes[byteIndex + 1] = (byte) ((value >> 8) & 0xFF);
			bytes[byteIndex] = (byte) (value & 0xFF);
			return 4;
		}

		public static int GetBytes(UInt64 value, byte[] bytes, int byteIndex) {
			bytes[byteIndex + 7] = (byte) ((value >> 56) & 0xFF);
			bytes[byteIndex + 6] = (byte) ((value >> 48) & 0xFF);
			bytes[byteIndex + 5] = (byte) ((value >> 40) & 0xFF);
			bytes[byteIndex + 4] = (byte) ((value >> 32) & 0xFF);
			bytes[byteIndex + 3] = (byte) ((value >> 24) & 0xFF);
			bytes[byteIndex + 2] = (byte) ((value >> 16) & 0xFF);
			bytes[byteIndex + 1] = (byte) ((value >> 8) & 0xFF);
			bytes[byteIndex] = (byte) (value & 0xFF);
			return 8;
		}

        /// <summary>
        /// Returns the specified single-precision floating point value as a byte array.
        /// </summary>
        /// <param name="value"></param><param name="bytes"></param><param name="byteIndex"></param>
        /// <returns>Returns the amount of bytes written, in this case 4</returns>
        public static int GetBytes(float value, byte[] bytes, int byteIndex) {
			// Goes through the double bit pattern. The float widens to double exactly, so every
			// field below can be read off the double and narrowed without rounding. Example: 1.0f
			// has double exponent 1023 and mantissa 0, giving single bits 0x3F800000, written as
			// 00 00 80 3F.
			ulong rawD = (ulong) BitConverter.DoubleToInt64Bits(value);
			ulong s = (rawD >> 63) & 0x1;
			uint e = (uint) ((rawD >> 52) & 0x7ff);
			ulong m = (rawD >> 0) & 0xfffffffffffff;
			// 897 is 1023 - 126, the double exponent of 2^-126, the smallest normal single.
			// Widened single denormals land in 874..896 here.
			if (e != 0 && e < 897) { //Exponents below 1023 - 126 cannot be stored as a normalized Single
				m |= 0x10000000000000UL; //Add implicit bit to mantissa
				// Example: 2^-149 has e = 874 and m = 0. With the implicit bit, m = 1 << 52, and
				// shifting right by 23 gives 1 << 29, so rawM below becomes 1, the smallest single
				// denormal.
				m >>= (897 - (int) e); //Shift to right by the difference
				e = 0; //Since the number is now smaller than the minimum Single value, convert to a denormalized number (set all bits of exponent to 0)
			}

			// Rebias from 1023 to 127. Since e is at least 897 on this path, the result is at
			// least 1, and a value that came from a float stays at or below 254. Exponent 0x7ff
			// keeps its all-ones meaning, so infinities and NaNs survive.
			uint rawF = (uint) ((e == 0 ? 0 : e == 0x7ff ? 0xff : e - 1023 + 127) << 23);
			// Drops the 29 low mantissa bits a double has beyond a single's 23; for a widened
			// float they are zero.
			uint rawM = (uint) (m >> 29);
			uint raw =(uint)((s << 31) | rawF | rawM);
			return LittleEndianConverter.GetBytes(raw, bytes, byteIndex);
        }

        /// <summary>
        /// Returns the specified double-precision floating point value as a byte array.
        /// </summary>
        /// <param name="value"></param><param name="bytes"></param><param name="byteIndex"></param>
        /// <returns>Returns the amount of bytes written, in this case 8</returns>
        public static int GetBytes(double value, byte[] bytes, int byteIndex) {
            // Writes the raw double bits through the Int64 overload, so no field conversion is
            // needed.
            return LittleEndianConverter.GetBytes(BitConverter.DoubleToInt64Bits(value), bytes, byteIndex);
		}

        /// <summary>
        /// Returns a byte array containing the specified Boolean array.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bytes"></param>
        /// <param name="byteIndex"></param>
        /// <returns>Returns the amount of bytes written</returns>
		public static int GetBytes(bool[] value, byte[] bytes, int byteIndex) {
			// A bool takes one byte in the array's storage, so the byte count equals Length.
			Buffer.BlockCopy(value, 0, bytes, byteIndex, value.Length);
			return value.Length;
		}

        /// <summary>
        /// Returns a byte array containing the specified SByte array.
        /// </summary>
        public static int GetBytes(sbyte[] value, byte[] bytes, int byteIndex) {
			Buffer.BlockCopy(value, 0, bytes, byteIndex, value.Length);
			return value.Length;
		}

        /// <summary>
        /// Returns a byte array containing the specified Char array.
        /// </summary>
        public static int GetBytes(char[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				// Buffer.BlockCopy copies host-order bytes and counts bytes, not elements, hence 2
				// * Length. It is used only on little-endian hosts, where that order already
				// matches the stored layout.
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 2 * value.Length);
			}else {
				// On big-endian hosts each element is split by shifting, which gives the same
				// layout as the copy above.
				for (int i = 0; i < value.Length; i++) {
					UInt16 raw = (UInt16) (Int16) (value[i]);
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 2;
				}
			}
			return 2 * value.Length;
		}

        /// <summary>
        /// Returns a byte array containing the specified Int16 array.
        /// </summary>
        public static int GetBytes(Int16[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 2 * value.Length);
			}else {
				for (int i = 0; i < value.Length; i++) {
					UInt16 raw = (UInt16) value[i];
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 2;
				}
			}
			return 2 * value.Length;
		}


		public static int GetBytes(Int32[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 4 * value.Length);
			}else {
				for (int i = 0; i < value.Length; i++) {
					UInt32 raw = (UInt32) value[i];
					bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
					bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 4;
				}
			}
			return 4 * value.Length;
		}


		public static int GetBytes(Int64[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 8 * value.Length);
			}else {
				for (int i = 0; i < value.Length; i++) {
					UInt64 raw = (UInt64) value[i];
					bytes[byteIndex + 7] = (byte) ((raw >> 56) & 0xFF);
					bytes[byteIndex + 6] = (byte) ((raw >> 48) & 0xFF);
					bytes[byteIndex + 5] = (byte) ((raw >> 40) & 0xFF);
					bytes[byteIndex + 4] = (byte) ((raw >> 32) & 0xFF);
					bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
					bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 8;
				}
			}
			return 8 * value.Length;
		}

        /// <summary>
        /// Returns a byte array containing the specified Byte array.
        /// </summary>
        public static int GetBytes(byte[] value, byte[] bytes, int byteIndex) {
			Buffer.BlockCopy(value, 0, bytes, byteIndex, value.Length);
			return value.Length;
		}


		public static int GetBytes(UInt16[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 2 * value.Length);
			}else {
				for (int i = 0; i < value.Length; i++) {
					UInt16 raw = value[i];
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 2;
				}
			}
			return 2 * value.Length;
		}


		public static int GetBytes(UInt32[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 4 * value.Length);
			}else {
				for (int i = 0; i < value.Length; i++) {
					UInt32 raw = value[i];
					bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
					bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 4;
				}
			}
			return 4 * value.Length;
		}


		public static int GetBytes(UInt64[] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 8 * value.Length);
			}else {
				for (int i = 0; i < value.Length; i++) {
					UInt64 raw = value[i];
					bytes[byteIndex + 7] = (byte) ((raw >> 56) & 0xFF);
					bytes[byteIndex + 6] = (byte) ((raw >> 48) & 0xFF);
					bytes[byteIndex + 5] = (byte) ((raw >> 40) & 0xFF);
					bytes[byteIndex + 4] = (byte) ((raw >> 32) & 0xFF);
					bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
					bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
					bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
					bytes[byteIndex] = (byte) (raw & 0xFF);
					byteIndex += 8;
				}
			}
			return 8 * value.Length;
		}


		public static int GetBytes(bool[, ] value, byte[] bytes, int byteIndex) {
			Buffer.BlockCopy(value, 0, bytes, byteIndex, value.Length);
			return value.Length;
		}


		public static int GetBytes(sbyte[, ] value, byte[] bytes, int byteIndex) {
			Buffer.BlockCopy(value, 0, bytes, byteIndex, value.Length);
			return value.Length;
		}


		public static int GetBytes(char[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				// BlockCopy walks a two-dimensional array in row-major order, and the loops below
				// visit [i, j] with j fastest, so both branches produce the same layout. Length is
				// the total element count.
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 2 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt16 raw = (UInt16) (Int16) (value[i, j]);
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 2;
					}

				}

			}
			return 2 * value.Length;
		}


		public static int GetBytes(Int16[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 2 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt16 raw = (UInt16) value[i, j];
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 2;
					}

				}

			}
			return 2 * value.Length;
		}


		public static int GetBytes(Int32[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 4 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt32 raw = (UInt32) value[i, j];
						bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
						bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 4;
					}

				}

			}
			return 4 * value.Length;
		}


		public static int GetBytes(Int64[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 8 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt64 raw = (UInt64) value[i, j];
						bytes[byteIndex + 7] = (byte) ((raw >> 56) & 0xFF);
						bytes[byteIndex + 6] = (byte) ((raw >> 48) & 0xFF);
						bytes[byteIndex + 5] = (byte) ((raw >> 40) & 0xFF);
						bytes[byteIndex + 4] = (byte) ((raw >> 32) & 0xFF);
						bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
						bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 8;
					}

				}

			}
			return 8 * value.Length;
		}


		public static int GetBytes(byte[, ] value, byte[] bytes, int byteIndex) {
			Buffer.BlockCopy(value, 0, bytes, byteIndex, value.Length);
			return value.Length;
		}


		public static int GetBytes(UInt16[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 2 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt16 raw = value[i, j];
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 2;
					}

				}

			}
			return 2 * value.Length;
		}


		public static int GetBytes(UInt32[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 4 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt32 raw = value[i, j];
						bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
						bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 4;
					}

				}

			}
			return 4 * value.Length;
		}


		public static int GetBytes(UInt64[, ] value, byte[] bytes, int byteIndex) {
			if (BitConverter.IsLittleEndian) {
				Buffer.BlockCopy(value, 0, bytes, byteIndex, 8 * value.Length);
			}else {
				int num1 = value.GetLength(0);
				int num2 = value.GetLength(1);

				for (int i = 0; i < num1; i++) {
					for (int j = 0; j < num2; j++) {
						UInt64 raw = value[i, j];
						bytes[byteIndex + 7] = (byte) ((raw >> 56) & 0xFF);
						bytes[byteIndex + 6] = (byte) ((raw >> 48) & 0xFF);
						bytes[byteIndex + 5] = (byte) ((raw >> 40) & 0xFF);
						bytes[byteIndex + 4] = (byte) ((raw >> 32) & 0xFF);
						bytes[byteIndex + 3] = (byte) ((raw >> 24) & 0xFF);
						bytes[byteIndex + 2] = (byte) ((raw >> 16) & 0xFF);
						bytes[byteIndex + 1] = (byte) ((raw >> 8) & 0xFF);
						bytes[byteIndex] = (byte) (raw & 0xFF);
						byteIndex += 8;
					}

				}

			}
			return 8 * value.Length;
		}

        /// <summary>
        /// Converts a 2 byte array to a char
        /// </summary>
        public static Char ToChar(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			// An empty array or an index past the end raises ArgumentOutOfRangeException. An index
			// too close to the end for two bytes raises ArgumentException instead.
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 2) {
				throw new ArgumentException("startIndex");
			}
			// Reads through ToInt16, which repeats the same bounds checks.
			return (char) ToInt16(value, startIndex);
		}

        /// <summary>
        /// Converts a 2 byte array to an int16
        /// </summary>
        public static Int16 ToInt16(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 2) {
				throw new ArgumentException("startIndex");
			}
				return (short) ToUInt16(value, startIndex);
		}

        /// <summary>
        /// Converts a 4 byte array to an int32
        /// </summary>
        public static Int32 ToInt32(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 4) {
				throw new ArgumentException("startIndex");
			}
				return (int) ToUInt32(value, startIndex);
		}


		public static Int64 ToInt64(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 8) {
				throw new ArgumentException("startIndex");
			}
				return (long) ToUInt64(value, startIndex);
		}

        /// <summary>
        /// Converts a 2 byte array to an uint16
        /// </summary>
        public static UInt16 ToUInt16(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 2) {
				throw new ArgumentException("startIndex");
			}
			// Example: bytes 34 12 read as 0x1234.
			return (UInt16) ((value[startIndex + 1] << 8) | value[startIndex]);
		}

        /// <summary>
        /// Converts a 4 byte array to an uint32
        /// </summary>
        public static UInt32 ToUInt32(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 4) {
				throw new ArgumentException("startIndex");
			}
			// Each byte is cast to uint before shifting so the result is built in unsigned
			// arithmetic.
			return ((uint) value[startIndex + 3] << 24) | ((uint) value[startIndex + 2] << 16) | ((uint) value[startIndex + 1] << 8) | value[startIndex];
		}


		public static UInt64 ToUInt64(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 8) {
				throw new ArgumentException("startIndex");
			}
			// Each byte is widened to ulong before shifting, because shifting an int by 32 or more
			// would use only the low five bits of the count.
			return ((ulong) value[startIndex + 7] << 56) |
                    ((ulong) value[startIndex + 6] << 48) |
                    ((ulong) value[startIndex + 5] << 40) |
                    ((ulong) value[startIndex + 4] << 32) |
                    ((ulong) value[startIndex + 3] << 24) |
                    ((ulong) value[startIndex + 2] << 16) |
                    ((ulong) value[startIndex + 1] << 8) |
                    ((ulong) value[startIndex]);
		}

		//use binary search over the bits the find the bit
		static UInt32 Log2(UInt32 x) {
			// Returns floor(log2 x) by testing shifts of 16, 8, 4, 2 and 1, which add up to 31.
			// Example: 64 tests 0, 0, then 4 and 1 as the high parts, so r = 4 + 2 = 6. x must be
			// nonzero, because the loop only stops once x reaches 1.
			UInt32 r = 0;
			UInt32 shift = 16;

			while (x != 1) { 
				UInt32 high = x >> (int) shift; //divide by 2^shift and store result. this allows us to find the value by using divide by 2 operator repeatedly
				if (high != 0) { //if the part is not 0 then the bit we are looking for is in that part
					r += shift; //add the amount of bits we are shifting to the total
					x = high; //move x to the shifted part
				}
				shift /= 2; //reduce the shift value by a binary factor

			}
			return r;
		}

        /// <summary>
        /// Converts an array of bytes to a 32bit float
        /// </summary>
        public static Single ToSingle(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 4) {
				throw new ArgumentException("startIndex");
			}
			uint rawF = ToUInt32(value, startIndex);
			uint s = (rawF >> 31) & 0x1;
			uint e = (rawF >> 23) & 0xff;
			uint m = (rawF >> 0) & 0x7fffff;
			// Rebias from 127 to 1023 for normal numbers. Exponent 0xff maps to 0x7ff so
			// infinities and NaNs keep their meaning.
			uint rawE = (uint) (e == 0 ? 0 : e == 0xff ? 0x7ff : e - 127 + 1023);
			// A single denormal has value m * 2^-149 and no implicit bit, but a double can hold it
			// as a normal number, so it is renormalized here. Zero (e and m both 0) skips this and
			// keeps rawE at 0, giving a signed zero.
			if (e == 0 && m != 0) { //special case for denormalized numbers
				// Log2 must get a nonzero argument, which the m != 0 test guarantees.
				uint m_shift = 23 - Log2(m); //normalize by the highest set bit
				// The shift moves the top set bit to bit 23, and the mask removes it because a
				// normal double keeps that bit implicit.
				m = (m << (int) m_shift) & 0x7fffff;
				// With k = Log2(m), the value is 2^(k-149) times 1.fraction, so the double
				// exponent is 1023 + k - 149 = 1023 - 126 - (23 - k). Example: m = 1 gives k = 0,
				// shift 23, masked m 0 and rawE 874, which is 2^-149.
				rawE = 1023U - 126U - m_shift;
			}
			ulong rawM = (ulong) m << (52 - 23);
			ulong raw = (ulong) (((ulong) s << 63) | ((ulong) rawE << 52) | rawM);
			double result = BitConverter.Int64BitsToDouble((long) raw);
			// The double was built from single fields, so narrowing it gives back the same value.
			return (float) result; //result can't be anything else than float, so conversion is safe.
                            
        }

        /// <summary>
        /// Converts a 8 byte array to a 64bit float
        /// </summary>
        public static Double ToDouble(Byte[] value, Int32 startIndex) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}
			if (startIndex < 0 || startIndex >= value.Length) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (startIndex > value.Length - 8) {
				throw new ArgumentException("startIndex");
			}
			// Mirrors GetBytes(double): the eight bytes are the raw IEEE double bits, so NaN
			// payloads and negative zero round-trip.
			return BitConverter.Int64BitsToDouble(ToInt64(value, startIndex));
		}

        /// <summary>
        /// Converts the given range of a byte array to its hexadecimal string representation.
        /// </summary>
        /// <param name="value">An array.</param>
        /// <param name="startIndex">The starting position within the value parameter.</param>
        /// <param name="length">The number of bytes to convert.</param>
		public static String ToString(Byte[] value, Int32 startIndex, Int32 length) {
            // BitConverter.ToString gives hex pairs joined by hyphens in array order, such as
            // "78-56-34-12".
            return BitConverter.ToString(value, startIndex, length);
		}

        public static String ToString(Byte[] value) {
			return BitConverter.ToString(value);
		}

        public static String ToString(Byte[] value, Int32 startIndex) {
            return BitConverter.ToString(value, startIndex);
		}

        /// <summary>
        /// Converts the value of a 1-byte array (starting at the startIndex position) to its equivalent Boolean value.
        /// </summary>
        /// <param name="value">An array.</param>
        /// <param name="startIndex">The starting position within the value parameter.</param>
        public static Boolean ToBoolean(byte[] value, int startIndex) {
            return BitConverter.ToBoolean(value, startIndex);
        }

        /// <summary>
        /// Converts the specified value into a 64-bit integer that is IEEE 754-2008 compliant.
        /// </summary>
        /// <param name="value">A double precision floating point value.</param>
        public static Int64 DoubleToInt64Bits(Double value) {
			return BitConverter.DoubleToInt64Bits(value);
		}

        /// <summary>
        /// Converts the specified IEEE 754-2008 64-bit integer into a double precision floating point value.
        /// </summary>
        /// <param name="value">A 64-bit signed integer.</param>
        public static Double Int64BitsToDouble(Int64 value) {
			return BitConverter.Int64BitsToDouble(value);
		}

    }
}
