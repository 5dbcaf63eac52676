/*
 * Holds the party's battle state in fixed-size arrays, with four rows for party slots and eight
 * for enemies, plus header counters and a seed. GetArrays lists the arrays in one fixed order, and
 * Clear, CopyFrom, getSnapData and setSnapData all walk that order, so it is the snapshot's byte
 * layout. The enemy spec-id strings sit outside that list and follow the arrays. getSnapData and
 * setSnapData undo each other, and IsMatchSnap compares two states by their serialized bytes.
 */
using System;

namespace Ixrelin.Db
{
	public partial class DbManager
	{
		//================================================================================================================
		//	MultiBattleData: the battle state shared by the party (BattleManager.SaveMultiData / RestoreMultiData),
		//	for the four party slots and the eight enemies, sent to the others as a snapshot.
		//================================================================================================================
		public partial class MultiBattleData
		{
			//プレイヤー情報（パーティスロット毎）
			public int []		playerHp						= new int	[4];
			public byte []		playerActionNum					= new byte	[4];
			public byte []		playerNormalAttackNum			= new byte	[4];
			public ushort []	prevUseCardAbilityAttributeBit	= new ushort[4];
			public byte []		playerActionOrder				= new byte	[4];
			public bool [,]		autoAbilityPinchFlags			= new bool	[4, 16];
			public int [,]		statusEffectIds					= new int	[4, 16];
			public sbyte [,]	statusEffectTurns				= new sbyte	[4, 16];
			public byte [,]		statusEffectStates				= new byte	[4, 16];
			public int [,]		statusEffectParams				= new int	[4, 16];
			public sbyte [,]	cardAbilityChargeTurns			= new sbyte	[4, 5];
			public ushort [,]	cardAbilityUseCounts			= new ushort[4, 5];
			public byte []		unRecoveryNum					= new byte	[4];
			public int [,]		manaElements					= new int	[4, 16];	// -1 is an empty slot
			public int [,]		elementalGauge					= new int	[4, 8];
			public int []		manaUseNum						= new int	[4];
			public int [,]		playerRevengeDamages			= new int	[4, 3];
			public byte []		playerActionType				= new byte	[3];		// the three random counters

			//敵の状態
			public int []		enemyHps						= new int	[8];
			public int []		enemyBps						= new int	[8];
			public int []		enemyBpArmorDamages				= new int	[8];
			public byte []		enemyBreakCounts				= new byte	[8];
			public int [,]		enemyAiCounters					= new int	[8, 8];
			public int [,]		enemyAiCounters2				= new int	[8, 8];
			public int []		enemyAiFlags					= new int	[8];
			public int []		enemyAiSpCounters				= new int	[8];
			public byte []		enemyAiTakeDamageBit			= new byte	[8];
			public byte []		enemyAiTakeDamageAttributeBit	= new byte	[8];
			public ushort []	enemyAttributeBit				= new ushort[8];
			public bool []		enemyUnknownAttribute			= new bool	[8];
			public ushort []	enemyAbsorbAttributeBit			= new ushort[8];
			public ushort []	enemyChangeAttributeBit			= new ushort[8];
			public int [,]		enemyStatusEffectIds			= new int	[8, 16];
			public sbyte [,]	enemyStatusEffectTurns			= new sbyte	[8, 16];
			public byte [,]		enemyStatusEffectStates			= new byte	[8, 16];
			public int [,]		enemyStatusEffectParams			= new int	[8, 16];
			public byte [,]		enemyDebuffInvalidCounts		= new byte	[8, 16];
			public byte []		enemyBoss						= new byte	[8];		// 1 when the enemy must be beaten to win
			public short []		enemyAiCommonCounters			= new short	[4];
			public int []		enemyEscapeActionIndex			= new int	[32];		// -1 is an unused slot
			public bool [,]		enemyEscapeCharaFlags			= new bool	[32, 8];
			public string []	enemyChangeBtCharaSpecId		= new string[8];

			/// <summary>
			/// Every array except the strings, in snapshot order.
			/// </summary>
			private Array[] GetArrays()
			{
				// Both sides of a snapshot depend on this order, so reordering, adding or resizing
				// an array changes the byte layout. Strings stay out because Buffer.ByteLength and
				// Buffer.BlockCopy accept only arrays of primitive types.
				return new Array[] {
					playerHp, playerActionNum, playerNormalAttackNum, prevUseCardAbilityAttributeBit, playerActionOrder,
					autoAbilityPinchFlags, statusEffectIds, statusEffectTurns, statusEffectStates, statusEffectParams,
					cardAbilityChargeTurns, cardAbilityUseCounts, unRecoveryNum, manaElements, elementalGauge, manaUseNum,
					playerRevengeDamages, playerActionType,
					enemyHps, enemyBps, enemyBpArmorDamages, enemyBreakCounts, enemyAiCounters, enemyAiCounters2,
					enemyAiFlags, enemyAiSpCounters, enemyAiTakeDamageBit, enemyAiTakeDamageAttributeBit, enemyAttributeBit,
					enemyUnknownAttribute, enemyAbsorbAttributeBit, enemyChangeAttributeBit, enemyStatusEffectIds,
					enemyStatusEffectTurns, enemyStatusEffectStates, enemyStatusEffectParams, enemyDebuffInvalidCounts,
					enemyBoss, enemyAiCommonCounters, enemyEscapeActionIndex, enemyEscapeCharaFlags,
				};
			}

			public void Init()
			{
				Clear();
			}

			/// <summary>
			/// Zeroes everything; empty mana and escape slots are -1 and the elemental gauges start
			/// at JOB_CARD_INFO_MAX, as in BattleData.Clear.
			/// </summary>
			public void Clear()
			{
				version = 0;
				step = 0;
				randSeed = 0;
				turnNum = 0;
				chainNum = 0;
				breakNum = 0;
				deadNum = 0;
				foreach (Array a in GetArrays())
				{
					// Array.Length counts every element of a two-dimensional array, so this zeroes
					// it whole.
					Array.Clear(a, 0, a.Length);
				}
				Array.Clear(enemyChangeBtCharaSpecId, 0, enemyChangeBtCharaSpecId.Length);
				// The outer bound comes from manaElements alone but also drives the elementalGauge
				// rows, which holds because both have four rows.
				for (int i = 0; i < manaElements.GetLength(0); ++i)
				{
					for (int j = 0; j < manaElements.GetLength(1); ++j)
					{
						manaElements[i, j] = -1;
					}
					for (int j = 0; j < elementalGauge.GetLength(1); ++j)
					{
						elementalGauge[i, j] = JOB_CARD_INFO_MAX;
					}
				}
				for (int i = 0; i < enemyEscapeActionIndex.Length; ++i)
				{
					enemyEscapeActionIndex[i] = -1;
				}
			}

			public void CopyFrom(MultiBattleData from)
			{
				version = from.version;
				step = from.step;
				randSeed = from.randSeed;
				turnNum = from.turnNum;
				chainNum = from.chainNum;
				breakNum = from.breakNum;
				deadNum = from.deadNum;
				Array[] dst = GetArrays();
				Array[] src = from.GetArrays();
				for (int i = 0; i < dst.Length; ++i)
				{
					// Array.Copy treats multi-dimensional arrays as flat, so a [4,16] array copies
					// all 64 elements. Both lists come from the same declarations, so their
					// lengths agree.
					Array.Copy(src[i], dst[i], dst[i].Length);
				}
				Array.Copy(from.enemyChangeBtCharaSpecId, enemyChangeBtCharaSpecId, enemyChangeBtCharaSpecId.Length);
			}

			/// <summary>
			/// Writes the snapshot into buffer (little endian: the header values, every array in
			/// GetArrays order, then the strings) and returns a copy of the bytes written.
			/// </summary>
			public byte[] getSnapData(byte[] buffer)
			{
				// A MemoryStream over a caller's array cannot grow, so a snapshot larger than
				// buffer throws NotSupportedException. The arrays alone take 3815 bytes. Adding
				// the 25-byte header that setSnapData reads and one length byte per empty name
				// gives 3848, which leaves 248 bytes of a 4096-byte buffer for name text.
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer))
				using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream))
				{
					writer.Write(version);
					writer.Write(step);
					writer.Write(randSeed);
					writer.Write(turnNum);
					writer.Write(chainNum);
					writer.Write(breakNum);
					writer.Write(deadNum);
					foreach (Array a in GetArrays())
					{
						// This is a raw memory copy in the machine's byte order: playerHp becomes
						// 16 bytes and autoAbilityPinchFlags becomes 64 one-byte bools.
						byte[] bytes = new byte[Buffer.ByteLength(a)];
						Buffer.BlockCopy(a, 0, bytes, 0, bytes.Length);
						writer.Write(bytes);
					}
					foreach (string id in enemyChangeBtCharaSpecId)
					{
						// BinaryWriter rejects null, so a missing name is written as empty and
						// reads back as an empty string, not null.
						writer.Write(id ?? string.Empty);
					}
					writer.Flush();
					// Position is the length written, and copying that prefix drops the unused
					// tail of buffer.
					byte[] ret = new byte[stream.Position];
					Array.Copy(buffer, ret, ret.Length);
					return ret;
				}
			}

			/// <summary>
			/// Reads a snapshot written by getSnapData from data at offset and returns the offset
			/// after it.
			/// </summary>
			public int setSnapData(byte[] data, int offset)
			{
				// The stream starts at offset, so Position counts bytes from there.
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data, offset, data.Length - offset))
				using (System.IO.BinaryReader reader = new System.IO.BinaryReader(stream))
				{
					// These widths (a byte, an int, a uint, then four ints) must match what
					// getSnapData writes for the header fields, or every array after them shifts.
					version = reader.ReadByte();
					step = reader.ReadInt32();
					randSeed = reader.ReadUInt32();
					turnNum = reader.ReadInt32();
					chainNum = reader.ReadInt32();
					breakNum = reader.ReadInt32();
					deadNum = reader.ReadInt32();
					foreach (Array a in GetArrays())
					{
						// Near the end of data, ReadBytes returns fewer bytes and only those are
						// copied, leaving the rest of the array unchanged.
						byte[] bytes = reader.ReadBytes(Buffer.ByteLength(a));
						Buffer.BlockCopy(bytes, 0, a, 0, bytes.Length);
					}
					for (int i = 0; i < enemyChangeBtCharaSpecId.Length; ++i)
					{
						enemyChangeBtCharaSpecId[i] = reader.ReadString();
					}
					// Returns the absolute index just past the snapshot, so a caller can read what
					// follows in the same buffer.
					return offset + (int)stream.Position;
				}
			}

			/// <summary>
			/// True when both hold the same snapshot.
			/// </summary>
			public bool IsMatchSnap(MultiBattleData other)
			{
				// Comparing serialized bytes treats a null name and an empty one as equal, and
				// each call needs its 4096-byte buffer to hold the whole snapshot.
				byte[] mine = getSnapData(new byte[4096]);
				byte[] theirs = other.getSnapData(new byte[4096]);
				if (mine.Length != theirs.Length)
				{
					return false;
				}
				for (int i = 0; i < mine.Length; ++i)
				{
					if (mine[i] != theirs[i])
					{
						return false;
					}
				}
				return true;
			}
		}
	}
}
