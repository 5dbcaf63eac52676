/*
 * Builds the pieces of a TLS-style record layer. HandshakeHasher keeps two SHA-256 digests over
 * the handshake messages, and P_hash expands an HMAC key and seed into a byte stream in the manner
 * of the TLS PRF. TlsRecordLayer MACs records with HMAC-SHA1 and encrypts them with AES-CBC using
 * a random IV that leads each record. Its sequence number must advance in step with the peer's,
 * because it is part of every MAC. NoCloseMemoryStream collects the ciphertext behind a
 * CryptoStream.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Ionic.Zlib;

namespace Ixrelin.Network
{
	/// <summary>
	/// Closing a CryptoStream also closes the stream beneath it, so Close does nothing until
	/// Closable is set to true.
	/// </summary>
	class NoCloseMemoryStream : MemoryStream
	{
		private bool m_Closable;

		public NoCloseMemoryStream() : base() {
			m_Closable = false;
		}

		public bool Closable {
			get { return m_Closable; }
			set { m_Closable = value; }
		}

		public override void Close() {
			if(m_Closable)
				base.Close();
		}
	}

	class HandshakeHasher {
		private SHA256 m_ClientHasher;
		private SHA256 m_ServerHasher;
		private bool m_ClientDone;
		private bool m_ServerDone;

		public HandshakeHasher() {
			m_ClientDone = m_ServerDone = false;
			m_ClientHasher = SHA256.Create();
			m_ServerHasher = SHA256.Create();
		}

		/// <summary>
		/// The client digest takes data only until its first finalization, while the server digest
		/// keeps absorbing every block.
		/// </summary>
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			if(!m_ClientDone) {
				m_ClientHasher.TransformBlock(inputBuffer, inputOffset, inputCount, null, 0);
			}
			return m_ServerHasher.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		/// <summary>
		/// The first call ends the client digest, and its final chunk still goes into the server
		/// digest. The second call ends the server digest, so the order of calls fixes which
		/// messages each hash covers.
		/// </summary>
		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
			if(!m_ClientDone) {
				m_ClientDone = true;
				m_ServerHasher.TransformBlock(inputBuffer, inputOffset, inputCount, null, 0);
				return m_ClientHasher.TransformFinalBlock(new byte[0], 0, 0);
			} else {
				m_ServerDone = true;
				return m_ServerHasher.TransformFinalBlock(new byte[0], 0, 0);
			}
		}

		public byte[] Hash {
			get {
				if(m_ServerDone) {
					return m_ServerHasher.Hash;
				} else {
					return m_ClientHasher.Hash;
				}
			}
		}
	}

	/// <summary>
	/// The HMAC must already carry the secret as its key. The constructor computes A(1)=HMAC(seed)
	/// and fills the buffer with HMAC(A(1)||seed).
	/// </summary>
	class P_hash {
		private HMAC m_Hasher;
		private byte[] m_Seed;
		private byte[] m_A;
		private byte[] m_Buffer;
		private int m_Pos;

		public P_hash(HMAC hasher, byte[] seed) {
			m_Hasher = hasher;
			m_Seed = seed;
			m_Pos = 0;
			m_A = m_Hasher.ComputeHash(seed);
			m_Hasher.Initialize();
			m_Hasher.TransformBlock(m_A, 0, m_A.Length, null, 0);
			m_Hasher.TransformFinalBlock(m_Seed, 0, m_Seed.Length);
			m_Buffer = m_Hasher.Hash;
		}

		/// <summary>
		/// Hands out one byte at a time. With HMAC-SHA256 the 33rd call refills the 32-byte buffer.
		/// </summary>
		public byte Next() {
			if(m_Pos == m_Buffer.Length)
				FillBuffer();
			return m_Buffer[m_Pos++];
		}

		/// <summary>
		/// Advances A to HMAC(A) and refills the buffer with HMAC(A||seed).
		/// </summary>
		private void FillBuffer() {
			m_Hasher.Initialize();
			m_Hasher.ComputeHash(m_A);
			m_A = m_Hasher.ComputeHash(m_A);
			m_Hasher.Initialize();
			m_Hasher.TransformBlock(m_A, 0, m_A.Length, null, 0);
			m_Hasher.TransformFinalBlock(m_Seed, 0, m_Seed.Length);
			m_Buffer = m_Hasher.Hash;
			m_Pos = 0;
		}
	}

	class TlsRecord {
		public byte type;
		public byte version_major;
		public byte version_minor;
		public byte[] fragment;
	}

	class TlsRecordLayer {
		private UInt64 m_Seq;
		private byte[] m_Secret;
		private RijndaelManaged m_Aes;
		private bool m_Deflated;
		private bool m_IsOld;

		public TlsRecordLayer() {
			m_Seq = 0;
			m_Secret = null;
			m_Aes = null;
			m_Deflated = false;
			m_IsOld = false;
		}

		/// <summary>
		/// In this mode, Compress and Decompress deflate the data, and the PKCS7 transform adds and
		/// strips padding, so Encrypt and Decrypt handle no padding by hand.
		/// </summary>
		public TlsRecordLayer(byte[] secret, byte[] key) {
			m_Seq = 0;
			m_Secret = secret;
			m_Aes = new RijndaelManaged();
			m_Aes.BlockSize = 128;
			m_Aes.KeySize = key.Length * 8;
			m_Aes.Key = key;
			m_Aes.Mode = CipherMode.CBC;
			m_Aes.Padding = PaddingMode.PKCS7;
			m_Deflated = true;
			m_IsOld = true;
		}

		/// <summary>
		/// Switches to padding written by hand and turns compression off. Setting the sequence
		/// number to 0 starts a new keyed epoch.
		/// </summary>
		public void Reset(byte[] secret, byte[] key) {
			m_Seq = 0;
			m_Secret = secret;
			m_Aes = new RijndaelManaged();
			m_Aes.BlockSize = 128;
			m_Aes.KeySize = key.Length * 8;
			m_Aes.Key = key;
			m_Aes.Mode = CipherMode.CBC;
			m_Aes.Padding = PaddingMode.None;
			m_Deflated = false;
			m_IsOld = false;
		}

		public byte[] Compress(byte[] fragment) {
			if(!m_Deflated)
				return fragment;
			return DeflateStream.CompressBuffer(fragment);
		}

		public byte[] Decompress(byte[] fragment) {
			if(!m_Deflated)
				return fragment;
			return DeflateStream.UncompressBuffer(fragment);
		}

		/// <summary>
		/// With no cipher set, the record passes through unchanged, but the sequence number still
		/// advances.
		/// </summary>
		public byte[] Encrypt(TlsRecord rec) {
			if(m_Aes == null) {
				++m_Seq;
				return rec.fragment;
			}
			
			m_Aes.GenerateIV();
			
			// The 13-byte MAC header holds the 64-bit sequence number in big-endian order, the
			// type, the version and a 16-bit plaintext length.
			byte[] padded = new byte[13];
			padded[0] = (byte) ((m_Seq >> 56) & 0xff);
			padded[1] = (byte) ((m_Seq >> 48) & 0xff);
			padded[2] = (byte) ((m_Seq >> 40) & 0xff);
			padded[3] = (byte) ((m_Seq >> 32) & 0xff);
			padded[4] = (byte) ((m_Seq >> 24) & 0xff);
			padded[5] = (byte) ((m_Seq >> 16) & 0xff);
			padded[6] = (byte) ((m_Seq >> 8) & 0xff);
			padded[7] = (byte) ((m_Seq) & 0xff);
			padded[8] = rec.type;
			padded[9] = rec.version_major;
			padded[10] = rec.version_minor;
			padded[11] = (byte) ((rec.fragment.Length >> 8) & 0xff);
			padded[12] = (byte) ((rec.fragment.Length) & 0xff);
			
			HMACSHA1 hasher = new HMACSHA1(m_Secret);
			hasher.TransformBlock(padded, 0, padded.Length, null, 0);
			hasher.TransformFinalBlock(rec.fragment, 0, rec.fragment.Length);
			byte[] hash = hasher.Hash;
			
			NoCloseMemoryStream transformStream = new NoCloseMemoryStream();
			transformStream.Write(m_Aes.IV, 0, m_Aes.IV.Length);
			transformStream.Closable = false;
			CryptoStream encryptor = new CryptoStream(transformStream, m_Aes.CreateEncryptor(), CryptoStreamMode.Write);
			encryptor.Write(rec.fragment, 0, rec.fragment.Length);
			encryptor.Write(hash, 0, hash.Length);
			// Pads plaintext and MAC to whole blocks with padSize bytes, each holding padSize-1.
			// For example, 10 plaintext bytes plus a 20-byte MAC make 30 bytes, 30 mod 16 is 14,
			// so 2 bytes of value 1 follow. An exact multiple of 16 gets a full block of value 15.
			if(!m_IsOld) {
				int blockSize = (m_Aes.BlockSize + 7) / 8;
				int padSize = blockSize - ((rec.fragment.Length + hash.Length) % blockSize);
				byte paddingValue = (byte) (padSize - 1);
				for(int i = 0; i < padSize; ++i)
					encryptor.WriteByte(paddingValue);
			}
			encryptor.Close();
			transformStream.Closable = true;
			
			++m_Seq;
			
			return transformStream.ToArray();
		}

		public byte[] Decrypt(TlsRecord rec) {
			if(m_Aes == null) {
				++m_Seq;
				return rec.fragment;
			}
			
			HMACSHA1 hasher = new HMACSHA1(m_Secret);
			int hashBytes = (hasher.HashSize + 7) / 8;
			
			if(rec.fragment.Length < 16)
				throw new Exception("Invalid HMAC");
			
			// The first 16 bytes of the record are the IV that Encrypt prepended.
			byte[] iv = new byte[16];
			Buffer.BlockCopy(rec.fragment, 0, iv, 0, 16);
			m_Aes.IV = iv;
			ICryptoTransform decryptor = m_Aes.CreateDecryptor();
			byte[] decrypted = decryptor.TransformFinalBlock(rec.fragment, 16, rec.fragment.Length - 16);
			int fragLen = decrypted.Length;
			if(fragLen < hashBytes + (m_IsOld ? 0 : 1))
				throw new Exception("Invalid HMAC");
			int diff = 0;
			// The last byte plus one gives the pad length. For example, 48 decrypted bytes ending
			// in 1 mean 2 pad bytes, leaving 46 bytes, and after the 20-byte MAC 26 bytes of
			// plaintext. A padding error is folded into diff rather than thrown, so the MAC check
			// still runs and every failure raises the same exception.
			if(!m_IsOld) {
				int pad = ((int) decrypted[fragLen - 1]) + 1;
				if(pad > fragLen - hashBytes) {
					diff = 1;
					pad = 1;
				}
				for(int i = 0; i < pad; ++i)
					diff |= decrypted[fragLen - 1 - i] ^ (pad - 1);
				fragLen -= pad;
			}
			fragLen -= hashBytes;
			
			byte[] fragment = new byte[fragLen];
			Buffer.BlockCopy(decrypted, 0, fragment, 0, fragLen);
			byte[] padded = new byte[13];
			padded[0] = (byte) ((m_Seq >> 56) & 0xff);
			padded[1] = (byte) ((m_Seq >> 48) & 0xff);
			padded[2] = (byte) ((m_Seq >> 40) & 0xff);
			padded[3] = (byte) ((m_Seq >> 32) & 0xff);
			padded[4] = (byte) ((m_Seq >> 24) & 0xff);
			padded[5] = (byte) ((m_Seq >> 16) & 0xff);
			padded[6] = (byte) ((m_Seq >> 8) & 0xff);
			padded[7] = (byte) ((m_Seq) & 0xff);
			padded[8] = rec.type;
			padded[9] = rec.version_major;
			padded[10] = rec.version_minor;
			padded[11] = (byte) ((fragLen >> 8) & 0xff);
			padded[12] = (byte) ((fragLen) & 0xff);
			
			hasher.TransformBlock(padded, 0, padded.Length, null, 0);
			hasher.TransformFinalBlock(fragment, 0, fragment.Length);
			byte[] hash = hasher.Hash;
			
			// The received MAC starts right after the plaintext, at fragLen.
			for(int i = 0; i < hash.Length; ++i) {
				diff |= hash[i] ^ decrypted[fragLen + i];
			}
			if(diff != 0)
				throw new Exception("Invalid HMAC");
			
			// The sequence number advances only after a record verifies, so a rejected record
			// leaves it unchanged.
			++m_Seq;
			
			return fragment;
		}
	}
}
