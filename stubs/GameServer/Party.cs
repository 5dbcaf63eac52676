// A party of the stand-in server for the calls of src/Ixrelin/Network/IxrelinPartyClient.cs, kept
// in memory while anyone is in it, and written in the forms the client decodes
// (src/Ixrelin/Party/): PartyHeaderSaveData ending in its PartyCommonSaveData block, a
// FindPartyIdList ahead of the headers it lists, and PartySaveData (a battle snapshot). It keeps
// the members, their readiness, stamps, exits and the last snapshot sent. It runs no battle, so
// the turn fields stay zero, and it keeps no decks (the server does not keep CardDeck), so the
// members' deck records are empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GameServer
{
	internal sealed class Party
	{
		public const int Members = 4;
		public const int Listed = 6;					// FindPartyIdList.FIND_PARTYID_LIST_MAX
		public const uint SlotMy = 10, SlotClosed = 11;	// PARTY_SLOT_TYPE of the host's own slot and of a closed one
		private const uint NoSnap = 0x03000000;			// PartySaveData's magic before any snapshot
		private const int SnapBuffer = 4096;			// the client's snapshot buffer: zeros read as an empty snapshot

		public int Id;
		public string QuestId = string.Empty;
		public string Comment = string.Empty;
		public uint Level, Step;
		public readonly uint[] Roles = new uint[Members];
		public ulong CreateTime, ReadyTime;
		public int Host;
		public readonly Account[] Member = new Account[Members];
		public readonly bool[] PayStamina = new bool[Members];
		public readonly ulong[] AccessTime = new ulong[Members], ReadyPartyTime = new ulong[Members], StampTime = new ulong[Members];
		public readonly uint[] ReadyDecide = new uint[Members], StampId = new uint[Members];
		public readonly byte[] Exit = new byte[Members];
		public byte[] Snap;
		public ulong SnapTime;
		public uint SnapMagic = NoSnap;

		public static ulong Now { get { return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		public int SlotOf(Account account) { return Array.IndexOf(Member, account); }

		/// <summary>
		/// A free slot open to players (PartyHeaderSaveData.IsEmptyYourSlot) while the host is in
		/// the party and it has not started.
		/// </summary>
		public bool CanJoin(int slot)
		{
			return Step == 0 && Member[Host] != null && slot < Members && Member[slot] == null && Roles[slot] != SlotMy && Roles[slot] != SlotClosed;
		}

		public bool IsOpen { get { return Enumerable.Range(0, Members).Any(CanJoin); } }

		/// <summary>
		/// A member who joins is asked to get ready (readyDecide 0 with a ready time: READY).
		/// </summary>
		public void Join(int slot, Account account, bool payStamina)
		{
			Member[slot] = account;
			PayStamina[slot] = payStamina;
			AccessTime[slot] = ReadyPartyTime[slot] = Now;
			ReadyDecide[slot] = 0;
		}

		public void Leave(int slot)
		{
			Member[slot] = null;
			PayStamina[slot] = false;
			AccessTime[slot] = ReadyPartyTime[slot] = StampTime[slot] = 0;
			ReadyDecide[slot] = StampId[slot] = Exit[slot] = 0;
		}

		/// <summary>
		/// The member's poll: seen now, with its stamp unless 0xffffffff (none).
		/// </summary>
		public void Update(int slot, uint stamp)
		{
			AccessTime[slot] = Now;
			if (stamp != uint.MaxValue)
			{
				StampTime[slot] = Now;
				StampId[slot] = stamp;
			}
		}

		public byte[] Header() { return Write(WriteHeader); }

		public byte[] Common() { return Write(WriteCommon); }

		public byte[] CommonAndSnap()
		{
			return Write(w =>
			{
				WriteCommon(w);
				w.Write(SnapTime);
				w.Write(SnapMagic);
				w.Write(0u);
				w.Write(Snap ?? new byte[SnapBuffer]);
			});
		}

		/// <summary>
		/// A count, 4 unread bytes, six ids, 128 unread bytes, then each party's header.
		/// </summary>
		public static byte[] List(IList<Party> parties)
		{
			return Write(w =>
			{
				w.Write((uint)parties.Count);
				w.Write(0u);
				for (int i = 0; i < Listed; ++i)
				{
					w.Write(i < parties.Count ? (uint)parties[i].Id : 0u);
				}
				w.Write(new byte[128]);
				foreach (Party party in parties)
				{
					party.WriteHeader(w);
				}
			});
		}

		private void WriteHeader(BinaryWriter w)
		{
			w.Write((uint)Id);
			w.Write(0u);						// version
			w.Write(CreateTime);
			w.Write(Step);
			w.Write((uint)Host);
			w.Write(Level);
			w.Write(0u);						// battle time
			w.Write(ReadyTime);
			foreach (Account m in Member)
			{
				w.Write(m == null ? (ushort)0 : BitConverter.ToUInt16(m.Save, SaveData.JobLevelOffset));
			}
			Fixed(w, Encoding.ASCII.GetBytes(QuestId), 16);
			foreach (uint role in Roles)
			{
				w.Write(role);
			}
			Fixed(w, Encoding.UTF8.GetBytes(Comment), 128);
			foreach (Account m in Member)
			{
				Fixed(w, m == null ? Array.Empty<byte>() : Convert.FromHexString(m.PlayerId), 8);
			}
			w.Write(new byte[Members * 32]);	// device ids: none kept
			foreach (Account m in Member)
			{
				Fixed(w, m == null ? Array.Empty<byte>() : m.Save.AsSpan(SaveData.CommentOffset, SaveData.CommentLength).ToArray(), 128);
			}
			foreach (Account m in Member)
			{
				Fixed(w, m == null ? Array.Empty<byte>() : m.Save.AsSpan(SaveData.NameOffset, SaveData.NameLength).ToArray(), 48);
			}
			foreach (bool pay in PayStamina)
			{
				w.Write(pay ? 1u : 0u);
			}
			foreach (ulong[] times in new[] { AccessTime, ReadyPartyTime })
			{
				foreach (ulong time in times)
				{
					w.Write(time);
				}
			}
			foreach (uint decide in ReadyDecide)
			{
				w.Write(decide);
			}
			// 32 unread bytes; each member's deck (a job card of 80 bytes, 4 cards of 32), its 2
			// equipment words, equipment flags and 16 unread bytes
			w.Write(new byte[32 + Members * (80 + 4 * 32 + 4 + 4 + 16)]);
			WriteCommon(w);
		}

		private void WriteCommon(BinaryWriter w)
		{
			foreach (ulong time in AccessTime)
			{
				w.Write(time);
			}
			w.Write(new byte[16 + Members * 4]);	// update time, unread, snapshot magic each member saw
			foreach (ulong time in StampTime)
			{
				w.Write(time);
			}
			foreach (uint id in StampId)
			{
				w.Write(id);
			}
			w.Write(SnapTime);
			// turn time and magic, battle step, seed, limits, start, hp, elements, revivals, deaths
			w.Write(new byte[40 + 176]);
			w.Write(Exit);
			w.Write(new byte[Members + 8 + Members * (8 + 4 + 3 * 16 * 2)]);	// snap revivals, sequence, commands
		}

		private static void Fixed(BinaryWriter w, byte[] data, int length)
		{
			var field = new byte[length];
			Array.Copy(data, field, Math.Min(length, data.Length));
			w.Write(field);
		}

		private static byte[] Write(Action<BinaryWriter> write)
		{
			var stream = new MemoryStream();
			write(new BinaryWriter(stream));
			return stream.ToArray();
		}
	}
}
