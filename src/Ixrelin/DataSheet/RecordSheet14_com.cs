/*
 * Defines a row type with a string key, nineteen integer fields and one hundred text fields, all
 * filled by Unity serialization and exposed only through read accessors. It also defines a struct
 * that resolves a key to a row lazily. RecordEntryRef stores only an id and calls
 * RecordSheet14.Find the first time GetData runs. It then reuses that row until the value from
 * Api.GetDsPackIndex changes or the cached row is null. Register calls init on each row and then
 * indexes the row by GetKey.
 */
#pragma warning disable 1591

using System;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	public partial class RecordSheet14
	{
		/// <summary>
		/// Because this is a struct, the cache lives in the copy that GetData is called on. Calling
		/// it through a copy or a readonly field updates only that copy, so each such call searches
		/// again.
		/// </summary>
		public struct RecordEntryRef
		{
			private string m_id;
			/// <summary>
			/// Starts at -1, so the first GetData compares unequal unless the pack index itself is
			/// -1. The null m_ds check covers that case too.
			/// </summary>
			private int    m_dsPackIndex;
			private RecordEntry  m_ds;

			/// <summary>
			/// A null or empty id makes every GetData return null, because Find rejects it before
			/// searching.
			/// </summary>
			public RecordEntryRef(string id)
			{
				m_id      = id;
				m_dsPackIndex     = -1;
				m_ds              = null;
			}
			
			/// <summary>
			/// Returns the same RecordEntry instance that the sheet's dictionary holds, so all refs
			/// to one id share one object.
			/// </summary>
			public RecordEntry GetData()
			{
				// A miss leaves m_ds null, so the next call searches every registered sheet again
				// instead of caching the absence. A changed pack index forces a fresh search even
				// when a row is cached.
				if ((m_ds == null) || (m_dsPackIndex != Api.GetDsPackIndex()))
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet14.Find(m_id);
				}
				return m_ds;
			}
		}

		/// <summary>
		/// Being a class, a row found through Find is the same instance that dataLines and the
		/// sheet dictionary hold.
		/// </summary>
		[Serializable]
		public class RecordEntry
		{
			/// <summary>
			/// Set only by init, from this object's GetHashCode result.
			/// </summary>
			private int _hashCode;
			/// <summary>
			/// The key that Register passes to the sheet dictionary through GetKey.
			/// </summary>
			[SerializeField]
			private string m_key;
			/// <summary>
			/// Fields come in blocks: four numbers and fourteen texts, then four repeats of three
			/// numbers and fourteen texts, then three numbers and thirty texts. That gives 4 + 12 +
			/// 3 = 19 numbers and 14 + 56 + 30 = 100 texts.
			/// </summary>
			[SerializeField]
			private int m_number01;
			[SerializeField]
			private int m_number02;
			[SerializeField]
			private int m_number03;
			[SerializeField]
			private int m_number04;
			[SerializeField]
			private string m_text01;
			[SerializeField]
			private string m_text02;
			[SerializeField]
			private string m_text03;
			[SerializeField]
			private string m_text04;
			[SerializeField]
			private string m_text05;
			[SerializeField]
			private string m_text06;
			[SerializeField]
			private string m_text07;
			[SerializeField]
			private string m_text08;
			[SerializeField]
			private string m_text09;
			[SerializeField]
			private string m_text10;
			[SerializeField]
			private string m_text11;
			[SerializeField]
			private string m_text12;
			[SerializeField]
			private string m_text13;
			[SerializeField]
			private string m_text14;
			[SerializeField]
			private int m_number05;
			[SerializeField]
			private int m_number06;
			[SerializeField]
			private int m_number07;
			[SerializeField]
			private string m_text15;
			[SerializeField]
			private string m_text16;
			[SerializeField]
			private string m_text17;
			[SerializeField]
			private string m_text18;
			[SerializeField]
			private string m_text19;
			[SerializeField]
			private string m_text20;
			[SerializeField]
			private string m_text21;
			[SerializeField]
			private string m_text22;
			[SerializeField]
			private string m_text23;
			[SerializeField]
			private string m_text24;
			[SerializeField]
			private string m_text25;
			[SerializeField]
			private string m_text26;
			[SerializeField]
			private string m_text27;
			[SerializeField]
			private string m_text28;
			[SerializeField]
			private int m_number08;
			[SerializeField]
			private int m_number09;
			[SerializeField]
			private int m_number10;
			[SerializeField]
			private string m_text29;
			[SerializeField]
			private string m_text30;
			[SerializeField]
			private string m_text31;
			[SerializeField]
			private string m_text32;
			[SerializeField]
			private string m_text33;
			[SerializeField]
			private string m_text34;
			[SerializeField]
			private string m_text35;
			[SerializeField]
			private string m_text36;
			[SerializeField]
			private string m_text37;
			[SerializeField]
			private string m_text38;
			[SerializeField]
			private string m_text39;
			[SerializeField]
			private string m_text40;
			[SerializeField]
			private string m_text41;
			[SerializeField]
			private string m_text42;
			[SerializeField]
			private int m_number11;
			[SerializeField]
			private int m_number12;
			[SerializeField]
			private int m_number13;
			[SerializeField]
			private string m_text43;
			[SerializeField]
			private string m_text44;
			[SerializeField]
			private string m_text45;
			[SerializeField]
			private string m_text46;
			[SerializeField]
			private string m_text47;
			[SerializeField]
			private string m_text48;
			[SerializeField]
			private string m_text49;
			[SerializeField]
			private string m_text50;
			[SerializeField]
			private string m_text51;
			[SerializeField]
			private string m_text52;
			[SerializeField]
			private string m_text53;
			[SerializeField]
			private string m_text54;
			[SerializeField]
			private string m_text55;
			[SerializeField]
			private string m_text56;
			[SerializeField]
			private int m_number14;
			[SerializeField]
			private int m_number15;
			[SerializeField]
			private int m_number16;
			[SerializeField]
			private string m_text57;
			[SerializeField]
			private string m_text58;
			[SerializeField]
			private string m_text59;
			[SerializeField]
			private string m_text60;
			[SerializeField]
			private string m_text61;
			[SerializeField]
			private string m_text62;
			[SerializeField]
			private string m_text63;
			[SerializeField]
			private string m_text64;
			[SerializeField]
			private string m_text65;
			[SerializeField]
			private string m_text66;
			[SerializeField]
			private string m_text67;
			[SerializeField]
			private string m_text68;
			[SerializeField]
			private string m_text69;
			[SerializeField]
			private string m_text70;
			/// <summary>
			/// This is the last number block; the run of texts after it ends at m_text100.
			/// </summary>
			[SerializeField]
			private int m_number17;
			[SerializeField]
			private int m_number18;
			[SerializeField]
			private int m_number19;
			[SerializeField]
			private string m_text71;
			[SerializeField]
			private string m_text72;
			[SerializeField]
			private string m_text73;
			[SerializeField]
			private string m_text74;
			[SerializeField]
			private string m_text75;
			[SerializeField]
			private string m_text76;
			[SerializeField]
			private string m_text77;
			[SerializeField]
			private string m_text78;
			[SerializeField]
			private string m_text79;
			[SerializeField]
			private string m_text80;
			[SerializeField]
			private string m_text81;
			[SerializeField]
			private string m_text82;
			[SerializeField]
			private string m_text83;
			[SerializeField]
			private string m_text84;
			[SerializeField]
			private string m_text85;
			[SerializeField]
			private string m_text86;
			[SerializeField]
			private string m_text87;
			[SerializeField]
			private string m_text88;
			[SerializeField]
			private string m_text89;
			[SerializeField]
			private string m_text90;
			[SerializeField]
			private string m_text91;
			[SerializeField]
			private string m_text92;
			[SerializeField]
			private string m_text93;
			[SerializeField]
			private string m_text94;
			[SerializeField]
			private string m_text95;
			[SerializeField]
			private string m_text96;
			[SerializeField]
			private string m_text97;
			[SerializeField]
			private string m_text98;
			[SerializeField]
			private string m_text99;
			[SerializeField]
			private string m_text100;

			/// <summary>
			/// Folds a 32-bit value into 16 bits by adding its low half to its sign-keeping shifted
			/// high half and then masking. For example, 0x00030005 gives 5 + 3 = 8, and -1 gives
			/// 0xFFFF + (-1) = 0xFFFE. 0x7FFFFFFF gives 0xFFFF + 0x7FFF = 0x17FFE, which the mask
			/// cuts to 0x7FFE.
			/// </summary>
			private ushort getHash( int value )
			{
                return (ushort)((((value & 0xffff) + (value >> 16)) & 0xffff));
			}
			
			/// <summary>
			/// Register calls this on each row just before indexing it by key.
			/// </summary>
			public void init()
			{
				_hashCode = GetHashCode();
			}
			
			/// <summary>
			/// If this returns null, Register's Dictionary.Add throws ArgumentNullException.
			/// </summary>
			public string GetKey()
			{
				return m_key;
			}			
			/// <summary>
			/// Changes only this row; a sheet that has already registered it still maps the
			/// previous key until Register rebuilds the dictionary.
			/// </summary>
			public void setKey( string id )
			{
				m_key = id;
			}
			/// <summary>
			/// Number accessors return the stored field with no defaults or conversion, so an int
			/// that nothing assigned reads as 0.
			/// </summary>
			public int GetNumber01()
			{
				return m_number01;
			}
			public int GetNumber02()
			{
				return m_number02;
			}
			public int GetNumber03()
			{
				return m_number03;
			}
			public int GetNumber04()
			{
				return m_number04;
			}
			/// <summary>
			/// Text accessors return the field as loaded, which is null if nothing assigned it, so
			/// callers check before use.
			/// </summary>
			public string GetText01()
			{
				return m_text01;
			}
			public string GetText02()
			{
				return m_text02;
			}
			public string GetText03()
			{
				return m_text03;
			}
			public string GetText04()
			{
				return m_text04;
			}
			public string GetText05()
			{
				return m_text05;
			}
			public string GetText06()
			{
				return m_text06;
			}
			public string GetText07()
			{
				return m_text07;
			}
			public string GetText08()
			{
				return m_text08;
			}
			public string GetText09()
			{
				return m_text09;
			}
			public string GetText10()
			{
				return m_text10;
			}
			public string GetText11()
			{
				return m_text11;
			}
			public string GetText12()
			{
				return m_text12;
			}
			public string GetText13()
			{
				return m_text13;
			}
			public string GetText14()
			{
				return m_text14;
			}
			/// <summary>
			/// Accessors follow field order, so GetNumber05 comes after GetText14 just as
			/// m_number05 follows m_text14 in the layout.
			/// </summary>
			public int GetNumber05()
			{
				return m_number05;
			}
			public int GetNumber06()
			{
				return m_number06;
			}
			public int GetNumber07()
			{
				return m_number07;
			}
			public string GetText15()
			{
				return m_text15;
			}
			public string GetText16()
			{
				return m_text16;
			}
			public string GetText17()
			{
				return m_text17;
			}
			public string GetText18()
			{
				return m_text18;
			}
			public string GetText19()
			{
				return m_text19;
			}
			public string GetText20()
			{
				return m_text20;
			}
			public string GetText21()
			{
				return m_text21;
			}
			public string GetText22()
			{
				return m_text22;
			}
			public string GetText23()
			{
				return m_text23;
			}
			public string GetText24()
			{
				return m_text24;
			}
			public string GetText25()
			{
				return m_text25;
			}
			public string GetText26()
			{
				return m_text26;
			}
			public string GetText27()
			{
				return m_text27;
			}
			public string GetText28()
			{
				return m_text28;
			}
			public int GetNumber08()
			{
				return m_number08;
			}
			public int GetNumber09()
			{
				return m_number09;
			}
			public int GetNumber10()
			{
				return m_number10;
			}
			public string GetText29()
			{
				return m_text29;
			}
			public string GetText30()
			{
				return m_text30;
			}
			public string GetText31()
			{
				return m_text31;
			}
			public string GetText32()
			{
				return m_text32;
			}
			public string GetText33()
			{
				return m_text33;
			}
			public string GetText34()
			{
				return m_text34;
			}
			public string GetText35()
			{
				return m_text35;
			}
			public string GetText36()
			{
				return m_text36;
			}
			public string GetText37()
			{
				return m_text37;
			}
			public string GetText38()
			{
				return m_text38;
			}
			public string GetText39()
			{
				return m_text39;
			}
			public string GetText40()
			{
				return m_text40;
			}
			public string GetText41()
			{
				return m_text41;
			}
			public string GetText42()
			{
				return m_text42;
			}
			/// <summary>
			/// Fourth number block, which sits between GetText42 and GetText43.
			/// </summary>
			public int GetNumber11()
			{
				return m_number11;
			}
			public int GetNumber12()
			{
				return m_number12;
			}
			public int GetNumber13()
			{
				return m_number13;
			}
			public string GetText43()
			{
				return m_text43;
			}
			public string GetText44()
			{
				return m_text44;
			}
			public string GetText45()
			{
				return m_text45;
			}
			public string GetText46()
			{
				return m_text46;
			}
			public string GetText47()
			{
				return m_text47;
			}
			public string GetText48()
			{
				return m_text48;
			}
			public string GetText49()
			{
				return m_text49;
			}
			public string GetText50()
			{
				return m_text50;
			}
			public string GetText51()
			{
				return m_text51;
			}
			public string GetText52()
			{
				return m_text52;
			}
			public string GetText53()
			{
				return m_text53;
			}
			public string GetText54()
			{
				return m_text54;
			}
			public string GetText55()
			{
				return m_text55;
			}
			public string GetText56()
			{
				return m_text56;
			}
			public int GetNumber14()
			{
				return m_number14;
			}
			public int GetNumber15()
			{
				return m_number15;
			}
			public int GetNumber16()
			{
				return m_number16;
			}
			public string GetText57()
			{
				return m_text57;
			}
			public string GetText58()
			{
				return m_text58;
			}
			public string GetText59()
			{
				return m_text59;
			}
			public string GetText60()
			{
				return m_text60;
			}
			public string GetText61()
			{
				return m_text61;
			}
			public string GetText62()
			{
				return m_text62;
			}
			public string GetText63()
			{
				return m_text63;
			}
			public string GetText64()
			{
				return m_text64;
			}
			public string GetText65()
			{
				return m_text65;
			}
			public string GetText66()
			{
				return m_text66;
			}
			public string GetText67()
			{
				return m_text67;
			}
			public string GetText68()
			{
				return m_text68;
			}
			public string GetText69()
			{
				return m_text69;
			}
			public string GetText70()
			{
				return m_text70;
			}
			/// <summary>
			/// Final number block; the accessors from GetText71 through GetText100 below cover the
			/// closing run of thirty texts.
			/// </summary>
			public int GetNumber17()
			{
				return m_number17;
			}
			public int GetNumber18()
			{
				return m_number18;
			}
			public int GetNumber19()
			{
				return m_number19;
			}
			public string GetText71()
			{
				return m_text71;
			}
			public string GetText72()
			{
				return m_text72;
			}
			public string GetText73()
			{
				return m_text73;
			}
			public string GetText74()
			{
				return m_text74;
			}
			public string GetText75()
			{
				return m_text75;
			}
			public string GetText76()
			{
				return m_text76;
			}
			public string GetText77()
			{
				return m_text77;
			}
			public string GetText78()
			{
				return m_text78;
			}
			public string GetText79()
			{
				return m_text79;
			}
			public string GetText80()
			{
				return m_text80;
			}
			public string GetText81()
			{
				return m_text81;
			}
			public string GetText82()
			{
				return m_text82;
			}
			public string GetText83()
			{
				return m_text83;
			}
			public string GetText84()
			{
				return m_text84;
			}
			public string GetText85()
			{
				return m_text85;
			}
			public string GetText86()
			{
				return m_text86;
			}
			public string GetText87()
			{
				return m_text87;
			}
			public string GetText88()
			{
				return m_text88;
			}
			public string GetText89()
			{
				return m_text89;
			}
			public string GetText90()
			{
				return m_text90;
			}
			public string GetText91()
			{
				return m_text91;
			}
			public string GetText92()
			{
				return m_text92;
			}
			public string GetText93()
			{
				return m_text93;
			}
			public string GetText94()
			{
				return m_text94;
			}
			public string GetText95()
			{
				return m_text95;
			}
			public string GetText96()
			{
				return m_text96;
			}
			public string GetText97()
			{
				return m_text97;
			}
			public string GetText98()
			{
				return m_text98;
			}
			public string GetText99()
			{
				return m_text99;
			}
			/// <summary>
			/// Last accessor, matching m_text100, the final serialized field of a row.
			/// </summary>
			public string GetText100()
			{
				return m_text100;
			}
			
		}
	}
}

#pragma warning restore 1591
