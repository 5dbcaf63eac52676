/*
 * Holds one sheet of typed records that Unity deserializes into dataLines, indexes them by record
 * id, and answers lookups across all registered sheets. Register builds each instance's dictionary
 * from dataLines and enters the sheet into a static list shared by every ConfigSheet3. Unregister
 * undoes that once its reference count reaches the last holder. Static Find, GetRecordNum and
 * GetRecords walk that shared list, so they only see sheets that are currently registered.
 * SheetRecordRef caches the result of static Find for one id and repeats the lookup when
 * Api.GetDsPackIndex returns a different value than at the last lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    /// <summary>
    /// Each instance owns its own dataLines and dictionary. What all instances share is the static
    /// list below, which Register and Unregister maintain.
    /// </summary>
    [Serializable]
    public class ConfigSheet3 : DatasheetBase
    {
        /// <summary>
        /// Record rows as stored in the serialized data, which nothing indexes until Register runs.
        /// Every element must be non-null and have a distinct, non-null id, because Register calls
        /// init on each and adds each id with Dictionary.Add, which throws on a duplicate or null
        /// key.
        /// </summary>
        public SheetRecord[] dataLines;
        
        /// <summary>
        /// Per-sheet index from record id to record, rebuilt from dataLines by Register and emptied
        /// by the final Unregister. It has no SerializeField attribute, so on a freshly loaded
        /// sheet it is empty and find returns null for every id until Register has run.
        /// </summary>
        private Dictionary<string, SheetRecord> _recordDic = new Dictionary<string, SheetRecord>();
        
        /// <summary>
        /// Counts Register calls not yet matched by Unregister while the sheet is in the shared
        /// list. Example: Register, Register, Unregister leaves it at 1 with the sheet still
        /// listed; one more Unregister takes it to 0 and removes the sheet.
        /// </summary>
        private int _refCounter = 0;

        /// <summary>
        /// Lightweight handle for one record id that caches the resolved record. Because it is a
        /// struct, GetData writes its cache into the copy it is called on. A copy taken before the
        /// first call, or a handle held in a readonly field, does not keep what the lookup found
        /// and repeats it.
        /// </summary>
        public struct SheetRecordRef
        {
            /// <summary>
            /// Id passed to static Find. A default-constructed handle leaves it null, for which
            /// Find returns null.
            /// </summary>
            private string m_id;

            /// <summary>
            /// Value of Api.GetDsPackIndex at the last lookup. The constructor sets it to -1, and
            /// the null cache forces the first lookup regardless.
            /// </summary>
            private int m_dsPackIndex;

            /// <summary>
            /// Cached record. It is null both before the first lookup and after a lookup that did
            /// not find the id.
            /// </summary>
            private SheetRecord m_ds;

            public SheetRecordRef(string id)
            {
                m_id = id;
                m_dsPackIndex = -1;
                m_ds = null;
            }

            public SheetRecord GetData()
            {
                // Looks up again when nothing is cached or when the pack index has changed since
                // the last lookup. Example: the first call sees index 3, stores 3 and runs Find;
                // later calls return the cached record while the index stays 3, and the first call
                // after it becomes 4 runs Find again. A missing id leaves m_ds null, so every call
                // for it repeats the search through all registered sheets.
                if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
                {
                    m_dsPackIndex = Api.GetDsPackIndex();
                    m_ds = Find(m_id);
                }

                return m_ds;
            }
        }
        
        /// <summary>
        /// One row of the sheet: a string id plus one hundred numeric cells, each read through a
        /// getter named after its position.
        /// </summary>
        [Serializable]
        public class SheetRecord
        {
            /// <summary>
            /// Set only by init. It is not serialized, so it holds 0 on a freshly deserialized
            /// record until Register calls init.
            /// </summary>
            private int _HashKey;
            
            /// <summary>
            /// Unity serializes these private fields because of SerializeField and matches stored
            /// values to fields by name, so renaming any of them loses its value in data saved
            /// earlier. This first field is the record id that Register uses as the dictionary key.
            /// </summary>
            [UnityEngine.SerializeField]
            private string mfbcf683c9de9e47e25f257f253aa6f6f;
        
            /// <summary>
            /// The cells after the id follow a repeating six-field pattern of sbyte, int, sbyte,
            /// int, short, short. The pattern appears sixteen full times and then as sbyte, int,
            /// sbyte, int, giving the one hundred cells returned by GetByteCell1 through
            /// GetIntCell100 in declaration order.
            /// </summary>
            [UnityEngine.SerializeField]
            private sbyte m20acdda3ea89e3f44a31b1ad4bf446b2;
        
            [UnityEngine.SerializeField]
            private int m59cc75c657138d9e29837089060f9253;
        
            [UnityEngine.SerializeField]
            private sbyte m13e95ad1ab4dc7c05c8baada74c45aeb;
        
            [UnityEngine.SerializeField]
            private int m590aa1e865b7d3333c87eee61947ed61;
        
            [UnityEngine.SerializeField]
            private short m2eeac0f60a60ec4d1ff1b9ab929ac9ce;
        
            [UnityEngine.SerializeField]
            private short m0d66ac8fb8947139410b8c2bb4775f80;
        
            [UnityEngine.SerializeField]
            private sbyte m1a0c9b5ae96f4b624d4ad9a1dde48205;
        
            [UnityEngine.SerializeField]
            private int m95e8c8fce1b8537fbd7c98a7a479b8f9;
        
            [UnityEngine.SerializeField]
            private sbyte mc48811cce2c0c17a56e1dcd76749bc9c;
        
            [UnityEngine.SerializeField]
            private int m985880cb08f3956ec8c0f213e9d2de56;
        
            [UnityEngine.SerializeField]
            private short m442ee52d00f61681289154b94c5d80bf;
        
            [UnityEngine.SerializeField]
            private short mb81ee12e9fbb1e9599412c37f26ddce9;
        
            [UnityEngine.SerializeField]
            private sbyte m896ceb043f46495acad2cdbe5e4e0f5f;
        
            [UnityEngine.SerializeField]
            private int m64b264648bbb98d3ae26e97f7878590f;
        
            [UnityEngine.SerializeField]
            private sbyte m1eeb30238bc6a597a3b8556a8441fa7b;
        
            [UnityEngine.SerializeField]
            private int md45eb76da3b65706650d6692e8bdc043;
        
            [UnityEngine.SerializeField]
            private short m227e17a0b87b14ad697c7d5eb00fbc79;
        
            [UnityEngine.SerializeField]
            private short m80542c6b94976761ac562829471555f9;
        
            [UnityEngine.SerializeField]
            private sbyte me7738b26ed51959eb315d8cdbf20e958;
        
            [UnityEngine.SerializeField]
            private int m5942e6949333a6ff0276a451da2ee6a1;
        
            [UnityEngine.SerializeField]
            private sbyte m6057e2a669854f80799be8863692031f;
        
            [UnityEngine.SerializeField]
            private int m46a8c884636ba0d41ecc9fe3877892f3;
        
            [UnityEngine.SerializeField]
            private short me2bfd78c9998babf35ab81e79c02d868;
        
            [UnityEngine.SerializeField]
            private short m531d1d20f310dd7b6f4ba5d46999431f;
        
            [UnityEngine.SerializeField]
            private sbyte m74760e9c05a6dfe67a7ad94ed11cc677;
        
            [UnityEngine.SerializeField]
            private int m7450663c8d99b81829f777da9401cdc0;
        
            [UnityEngine.SerializeField]
            private sbyte m3a3d3abcea8c03029970b9a1db65d719;
        
            [UnityEngine.SerializeField]
            private int m9bb6d4aa2f09244fb1e14db234316cb9;
        
            [UnityEngine.SerializeField]
            private short m326c20f544fd97e43db48b7eb643da2b;
        
            [UnityEngine.SerializeField]
            private short me5c1dec837995b00baf3506182f48277;
        
            [UnityEngine.SerializeField]
            private sbyte m5a1898a774a5ad002de6e872e40ccd60;
        
            [UnityEngine.SerializeField]
            private int m4da7a86c35a671cfe6cc65839c9c1fc9;
        
            [UnityEngine.SerializeField]
            private sbyte m26d4b5e41d497241025bf84976ac1483;
        
            [UnityEngine.SerializeField]
            private int m7c09df2aed62d40755f486c683205b3d;
        
            [UnityEngine.SerializeField]
            private short m21eed3f077b938d7bc27cc0c0c302e71;
        
            [UnityEngine.SerializeField]
            private short m715e6b96c5a7b6a05299224051cc5074;
        
            [UnityEngine.SerializeField]
            private sbyte m2888e063f259c65680f646219a8c7c7e;
        
            [UnityEngine.SerializeField]
            private int m6f8500d69c9c325201154f92bf9b17a2;
        
            [UnityEngine.SerializeField]
            private sbyte m50183e9063599429fd599c7eba310c50;
        
            [UnityEngine.SerializeField]
            private int m3dc5d655f707a69e15b02c601704a7d7;
        
            [UnityEngine.SerializeField]
            private short m053934721e1d0dc321dea219da5a444c;
        
            [UnityEngine.SerializeField]
            private short m2fcb214ce546b0a2749871b72ee7af43;
        
            [UnityEngine.SerializeField]
            private sbyte m8f1c415b553d9fe0117e33ad8c8251f9;
        
            [UnityEngine.SerializeField]
            private int ma8fc8a186438d4933e1b1cf4701b941e;
        
            [UnityEngine.SerializeField]
            private sbyte m341ec450bfc522141359d067842c77a1;
        
            [UnityEngine.SerializeField]
            private int m926e5e917f41095d30d579594da31a3e;
        
            [UnityEngine.SerializeField]
            private short m73f71f64317f060c2caa8f850d52906b;
        
            [UnityEngine.SerializeField]
            private short mf46a9514d258cd33e300fa6316607b26;
        
            [UnityEngine.SerializeField]
            private sbyte m934d285f22a0a80537db38f6a68c6643;
        
            [UnityEngine.SerializeField]
            private int m587fd0543499dcc234405f318c4648d5;
        
            [UnityEngine.SerializeField]
            private sbyte m57ca2440d7b3d85e717ac3bc9b038bc5;
        
            [UnityEngine.SerializeField]
            private int mfafe72c685ea5fe58dbc907001275b42;
        
            [UnityEngine.SerializeField]
            private short m31a7f7df6032568f706da479ac3ccf4e;
        
            [UnityEngine.SerializeField]
            private short m5579063f211ae30afe15cdffb055fc90;
        
            [UnityEngine.SerializeField]
            private sbyte m6e961a564e1024063e01163973ec65b8;
        
            [UnityEngine.SerializeField]
            private int m3744854426a26ceafe6c6c2e80e3e4df;
        
            [UnityEngine.SerializeField]
            private sbyte maec06caa2bcd6d56919db148b47d757a;
        
            [UnityEngine.SerializeField]
            private int m2dd7766d3873f00207d89a24135adb8c;
        
            [UnityEngine.SerializeField]
            private short m0cd95e4e8d6c738d8cb1188fa4d65af9;
        
            [UnityEngine.SerializeField]
            private short m6fb0c5f08dd74d7e83b33db32a2785f1;
        
            [UnityEngine.SerializeField]
            private sbyte mf1ee6d4a37e7be398629c2ebd3ab1227;
        
            [UnityEngine.SerializeField]
            private int m3ac08498c925ab8aee172b59e015bb48;
        
            [UnityEngine.SerializeField]
            private sbyte m948eedb6c32c749233e6449388b1f722;
        
            [UnityEngine.SerializeField]
            private int me560a57ef67740b43d6d1c20dfbbd62a;
        
            [UnityEngine.SerializeField]
            private short m3efaa80ab1c1120f370832ac49fbcf66;
        
            [UnityEngine.SerializeField]
            private short m4f14e640ba85af3620398ee68308eaa8;
        
            [UnityEngine.SerializeField]
            private sbyte mf5ee3c782a045ccb824f7a3346db16eb;
        
            [UnityEngine.SerializeField]
            private int m913168974f03906760262f8887d970be;
        
            [UnityEngine.SerializeField]
            private sbyte m8503ac85356168f30c7d525e0792899c;
        
            [UnityEngine.SerializeField]
            private int m6469cc9e288cd445c6f583a9f47cc533;
        
            [UnityEngine.SerializeField]
            private short m9ce20bf7702b64b1cea1915bf9cd6fbf;
        
            [UnityEngine.SerializeField]
            private short ma931add4bf18c716802cf5eea00006b4;
        
            [UnityEngine.SerializeField]
            private sbyte me8937ec076616d440b0972d21ccf532f;
        
            [UnityEngine.SerializeField]
            private int m2219ad8844d95b89a8a027a71faee761;
        
            [UnityEngine.SerializeField]
            private sbyte m2a547bd0cfe536c8a9ace991ced4f906;
        
            [UnityEngine.SerializeField]
            private int m55d92ef82e6cf2f0aec0a2ac3c71034a;
        
            [UnityEngine.SerializeField]
            private short m68ebf74777c24bc6b4c555d9d0f72fd3;
        
            [UnityEngine.SerializeField]
            private short m80f22e26bc113bb48862a6b29491b789;
        
            [UnityEngine.SerializeField]
            private sbyte mbfdd2d91b043327881154b787d71feef;
        
            [UnityEngine.SerializeField]
            private int madd415ad0b5fbd6b66587d168a4e2648;
        
            [UnityEngine.SerializeField]
            private sbyte mbaa2869100847c6632e2e02bdd9e4a7a;
        
            [UnityEngine.SerializeField]
            private int me2b7b94416357cece7ce9609ce2959b2;
        
            [UnityEngine.SerializeField]
            private short m252e9b371df67a9e01430024d98438eb;
        
            [UnityEngine.SerializeField]
            private short m2c68ef36cf33bac3a432cbab5c8cc913;
        
            [UnityEngine.SerializeField]
            private sbyte m81b6eecbb05e50551c73917dde310eb7;
        
            [UnityEngine.SerializeField]
            private int m180edcdb836df2d8567c71452ad40e5f;
        
            [UnityEngine.SerializeField]
            private sbyte m73dd42dab277f085d24486e420db824a;
        
            [UnityEngine.SerializeField]
            private int m3ff0a7f21251201ec139dd481a18c0e7;
        
            [UnityEngine.SerializeField]
            private short mc4c463812dfe4d2f8cb3eb1406c4e9cf;
        
            [UnityEngine.SerializeField]
            private short m9364757aa92e475b4c5ca5a95d1161ee;
        
            [UnityEngine.SerializeField]
            private sbyte mf07bd6d6896dce436211475f58813026;
        
            [UnityEngine.SerializeField]
            private int mf79359172c27e9f466bc8ece1f71c754;
        
            [UnityEngine.SerializeField]
            private sbyte m04b2b1715f9a751f0d98cf17f5162910;
        
            [UnityEngine.SerializeField]
            private int mdf65b3ee97e527927480d54fad8364d9;
        
            [UnityEngine.SerializeField]
            private short m5764c1d4f81009bf9fe930a2938dd3f3;
        
            [UnityEngine.SerializeField]
            private short mf324c9cb4ddaf79cbf043aa50b373605;
        
            [UnityEngine.SerializeField]
            private sbyte m5ba496b9f879fc6cbbf8f6b3e168517e;
        
            [UnityEngine.SerializeField]
            private int m2cdf8ec99b0eb00d0a9974e9dbc34a48;
        
            [UnityEngine.SerializeField]
            private sbyte m100f7cb4d5118128df8294d7327f6d96;
        
            [UnityEngine.SerializeField]
            private int m5571b3f4316768c75cf0eeebfc5902b1;

            /// <summary>
            /// Folds a 32-bit value into 16 bits by adding its low and high halves and keeping the
            /// low 16 bits of the sum. Example: 0x00012345 gives 0x2345 + 0x0001 = 0x2346. A carry
            /// is dropped: 0x0001FFFF gives 0xFFFF + 1 = 0x10000, masked to 0. The right shift
            /// keeps the sign, so -1 gives 0xFFFF + (-1) = 0xFFFE.
            /// </summary>
            private ushort getHash(int value)
            {
                return (ushort)(((value & 0xffff) + (value >> 0x10)) & 0xffff);
            }

            /// <summary>
            /// Register calls this for each record before indexing it. It stores GetHashCode, which
            /// SheetRecord does not override, so the value comes from object and belongs to this
            /// instance rather than to its cell values.
            /// </summary>
            public void init()
            {
                _HashKey = this.GetHashCode();
            }

            /// <summary>
            /// Returns the id that Register uses as this record's dictionary key.
            /// </summary>
            public string GetRecordId()
            {
                return mfbcf683c9de9e47e25f257f253aa6f6f;
            }

            /// <summary>
            /// Changing the id after Register does not re-key the dictionary. find still answers
            /// under the old id and misses the new one until Register runs again, and that Register
            /// fails in Add if the new id matches another record's.
            /// </summary>
            public void SetRecordId(string id)
            {
                mfbcf683c9de9e47e25f257f253aa6f6f = id;
            }

            /// <summary>
            /// Each GetXxxCellN getter returns the Nth cell field in declaration order with no
            /// conversion. The type word in the name matches the field type: Byte means sbyte, with
            /// range -128 to 127, and Short means short.
            /// </summary>
            public sbyte GetByteCell1()
            {
                return m20acdda3ea89e3f44a31b1ad4bf446b2;
            }

            public int GetIntCell2()
            {
                return m59cc75c657138d9e29837089060f9253;
            }

            public sbyte GetByteCell3()
            {
                return m13e95ad1ab4dc7c05c8baada74c45aeb;
            }

            public int GetIntCell4()
            {
                return m590aa1e865b7d3333c87eee61947ed61;
            }

            public short GetShortCell5()
            {
                return m2eeac0f60a60ec4d1ff1b9ab929ac9ce;
            }

            public short GetShortCell6()
            {
                return m0d66ac8fb8947139410b8c2bb4775f80;
            }

            public sbyte GetByteCell7()
            {
                return m1a0c9b5ae96f4b624d4ad9a1dde48205;
            }

            public int GetIntCell8()
            {
                return m95e8c8fce1b8537fbd7c98a7a479b8f9;
            }

            public sbyte GetByteCell9()
            {
                return mc48811cce2c0c17a56e1dcd76749bc9c;
            }

            public int GetIntCell10()
            {
                return m985880cb08f3956ec8c0f213e9d2de56;
            }

            public short GetShortCell11()
            {
                return m442ee52d00f61681289154b94c5d80bf;
            }

            public short GetShortCell12()
            {
                return mb81ee12e9fbb1e9599412c37f26ddce9;
            }

            public sbyte GetByteCell13()
            {
                return m896ceb043f46495acad2cdbe5e4e0f5f;
            }

            public int GetIntCell14()
            {
                return m64b264648bbb98d3ae26e97f7878590f;
            }

            public sbyte GetByteCell15()
            {
                return m1eeb30238bc6a597a3b8556a8441fa7b;
            }

            public int GetIntCell16()
            {
                return md45eb76da3b65706650d6692e8bdc043;
            }

            public short GetShortCell17()
            {
                return m227e17a0b87b14ad697c7d5eb00fbc79;
            }

            public short GetShortCell18()
            {
                return m80542c6b94976761ac562829471555f9;
            }

            public sbyte GetByteCell19()
            {
                return me7738b26ed51959eb315d8cdbf20e958;
            }

            public int GetIntCell20()
            {
                return m5942e6949333a6ff0276a451da2ee6a1;
            }

            public sbyte GetByteCell21()
            {
                return m6057e2a669854f80799be8863692031f;
            }

            public int GetIntCell22()
            {
                return m46a8c884636ba0d41ecc9fe3877892f3;
            }

            public short GetShortCell23()
            {
                return me2bfd78c9998babf35ab81e79c02d868;
            }

            public short GetShortCell24()
            {
                return m531d1d20f310dd7b6f4ba5d46999431f;
            }

            public sbyte GetByteCell25()
            {
                return m74760e9c05a6dfe67a7ad94ed11cc677;
            }

            public int GetIntCell26()
            {
                return m7450663c8d99b81829f777da9401cdc0;
            }

            public sbyte GetByteCell27()
            {
                return m3a3d3abcea8c03029970b9a1db65d719;
            }

            public int GetIntCell28()
            {
                return m9bb6d4aa2f09244fb1e14db234316cb9;
            }

            public short GetShortCell29()
            {
                return m326c20f544fd97e43db48b7eb643da2b;
            }

            public short GetShortCell30()
            {
                return me5c1dec837995b00baf3506182f48277;
            }

            public sbyte GetByteCell31()
            {
                return m5a1898a774a5ad002de6e872e40ccd60;
            }

            public int GetIntCell32()
            {
                return m4da7a86c35a671cfe6cc65839c9c1fc9;
            }

            public sbyte GetByteCell33()
            {
                return m26d4b5e41d497241025bf84976ac1483;
            }

            public int GetIntCell34()
            {
                return m7c09df2aed62d40755f486c683205b3d;
            }

            public short GetShortCell35()
            {
                return m21eed3f077b938d7bc27cc0c0c302e71;
            }

            public short GetShortCell36()
            {
                return m715e6b96c5a7b6a05299224051cc5074;
            }

            public sbyte GetByteCell37()
            {
                return m2888e063f259c65680f646219a8c7c7e;
            }

            public int GetIntCell38()
            {
                return m6f8500d69c9c325201154f92bf9b17a2;
            }

            public sbyte GetByteCell39()
            {
                return m50183e9063599429fd599c7eba310c50;
            }

            public int GetIntCell40()
            {
                return m3dc5d655f707a69e15b02c601704a7d7;
            }

            public short GetShortCell41()
            {
                return m053934721e1d0dc321dea219da5a444c;
            }

            public short GetShortCell42()
            {
                return m2fcb214ce546b0a2749871b72ee7af43;
            }

            public sbyte GetByteCell43()
            {
                return m8f1c415b553d9fe0117e33ad8c8251f9;
            }

            public int GetIntCell44()
            {
                return ma8fc8a186438d4933e1b1cf4701b941e;
            }

            public sbyte GetByteCell45()
            {
                return m341ec450bfc522141359d067842c77a1;
            }

            public int GetIntCell46()
            {
                return m926e5e917f41095d30d579594da31a3e;
            }

            public short GetShortCell47()
            {
                return m73f71f64317f060c2caa8f850d52906b;
            }

            public short GetShortCell48()
            {
                return mf46a9514d258cd33e300fa6316607b26;
            }

            public sbyte GetByteCell49()
            {
                return m934d285f22a0a80537db38f6a68c6643;
            }

            public int GetIntCell50()
            {
                return m587fd0543499dcc234405f318c4648d5;
            }

            public sbyte GetByteCell51()
            {
                return m57ca2440d7b3d85e717ac3bc9b038bc5;
            }

            public int GetIntCell52()
            {
                return mfafe72c685ea5fe58dbc907001275b42;
            }

            public short GetShortCell53()
            {
                return m31a7f7df6032568f706da479ac3ccf4e;
            }

            public short GetShortCell54()
            {
                return m5579063f211ae30afe15cdffb055fc90;
            }

            public sbyte GetByteCell55()
            {
                return m6e961a564e1024063e01163973ec65b8;
            }

            public int GetIntCell56()
            {
                return m3744854426a26ceafe6c6c2e80e3e4df;
            }

            public sbyte GetByteCell57()
            {
                return maec06caa2bcd6d56919db148b47d757a;
            }

            public int GetIntCell58()
            {
                return m2dd7766d3873f00207d89a24135adb8c;
            }

            public short GetShortCell59()
            {
                return m0cd95e4e8d6c738d8cb1188fa4d65af9;
            }

            public short GetShortCell60()
            {
                return m6fb0c5f08dd74d7e83b33db32a2785f1;
            }

            public sbyte GetByteCell61()
            {
                return mf1ee6d4a37e7be398629c2ebd3ab1227;
            }

            public int GetIntCell62()
            {
                return m3ac08498c925ab8aee172b59e015bb48;
            }

            public sbyte GetByteCell63()
            {
                return m948eedb6c32c749233e6449388b1f722;
            }

            public int GetIntCell64()
            {
                return me560a57ef67740b43d6d1c20dfbbd62a;
            }

            public short GetShortCell65()
            {
                return m3efaa80ab1c1120f370832ac49fbcf66;
            }

            public short GetShortCell66()
            {
                return m4f14e640ba85af3620398ee68308eaa8;
            }

            public sbyte GetByteCell67()
            {
                return mf5ee3c782a045ccb824f7a3346db16eb;
            }

            public int GetIntCell68()
            {
                return m913168974f03906760262f8887d970be;
            }

            public sbyte GetByteCell69()
            {
                return m8503ac85356168f30c7d525e0792899c;
            }

            public int GetIntCell70()
            {
                return m6469cc9e288cd445c6f583a9f47cc533;
            }

            public short GetShortCell71()
            {
                return m9ce20bf7702b64b1cea1915bf9cd6fbf;
            }

            public short GetShortCell72()
            {
                return ma931add4bf18c716802cf5eea00006b4;
            }

            public sbyte GetByteCell73()
            {
                return me8937ec076616d440b0972d21ccf532f;
            }

            public int GetIntCell74()
            {
                return m2219ad8844d95b89a8a027a71faee761;
            }

            public sbyte GetByteCell75()
            {
                return m2a547bd0cfe536c8a9ace991ced4f906;
            }

            public int GetIntCell76()
            {
                return m55d92ef82e6cf2f0aec0a2ac3c71034a;
            }

            public short GetShortCell77()
            {
                return m68ebf74777c24bc6b4c555d9d0f72fd3;
            }

            public short GetShortCell78()
            {
                return m80f22e26bc113bb48862a6b29491b789;
            }

            public sbyte GetByteCell79()
            {
                return mbfdd2d91b043327881154b787d71feef;
            }

            public int GetIntCell80()
            {
                return madd415ad0b5fbd6b66587d168a4e2648;
            }

            public sbyte GetByteCell81()
            {
                return mbaa2869100847c6632e2e02bdd9e4a7a;
            }

            public int GetIntCell82()
            {
                return me2b7b94416357cece7ce9609ce2959b2;
            }

            public short GetShortCell83()
            {
                return m252e9b371df67a9e01430024d98438eb;
            }

            public short GetShortCell84()
            {
                return m2c68ef36cf33bac3a432cbab5c8cc913;
            }

            public sbyte GetByteCell85()
            {
                return m81b6eecbb05e50551c73917dde310eb7;
            }

            public int GetIntCell86()
            {
                return m180edcdb836df2d8567c71452ad40e5f;
            }

            public sbyte GetByteCell87()
            {
                return m73dd42dab277f085d24486e420db824a;
            }

            public int GetIntCell88()
            {
                return m3ff0a7f21251201ec139dd481a18c0e7;
            }

            public short GetShortCell89()
            {
                return mc4c463812dfe4d2f8cb3eb1406c4e9cf;
            }

            public short GetShortCell90()
            {
                return m9364757aa92e475b4c5ca5a95d1161ee;
            }

            public sbyte GetByteCell91()
            {
                return mf07bd6d6896dce436211475f58813026;
            }

            public int GetIntCell92()
            {
                return mf79359172c27e9f466bc8ece1f71c754;
            }

            public sbyte GetByteCell93()
            {
                return m04b2b1715f9a751f0d98cf17f5162910;
            }

            public int GetIntCell94()
            {
                return mdf65b3ee97e527927480d54fad8364d9;
            }

            public short GetShortCell95()
            {
                return m5764c1d4f81009bf9fe930a2938dd3f3;
            }

            public short GetShortCell96()
            {
                return mf324c9cb4ddaf79cbf043aa50b373605;
            }

            public sbyte GetByteCell97()
            {
                return m5ba496b9f879fc6cbbf8f6b3e168517e;
            }

            public int GetIntCell98()
            {
                return m2cdf8ec99b0eb00d0a9974e9dbc34a48;
            }

            public sbyte GetByteCell99()
            {
                return m100f7cb4d5118128df8294d7327f6d96;
            }

            /// <summary>
            /// GetIntCell100 maps to the final field, so adding a cell means adding a field and a
            /// getter together in matching order.
            /// </summary>
            public int GetIntCell100()
            {
                return m5571b3f4316768c75cf0eeebfc5902b1;
            }
        }

        /// <summary>
        /// Instance lookup in this sheet only; it returns null when the id is absent, including
        /// before Register. A null id makes TryGetValue throw ArgumentNullException, which static
        /// Find avoids by rejecting null and empty ids first.
        /// </summary>
        public SheetRecord find(string id)
        {
            _recordDic.TryGetValue(id, out var ds);
            return ds;
        }

        /// <summary>
        /// Number of indexed records, which is 0 before Register and after the final Unregister,
        /// whatever dataLines holds.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Rebuilds the index from scratch on every call, so a repeated Register picks up changes
        /// to dataLines or to ids. It then either enters the sheet into the shared list with count
        /// 1 or, if the sheet is already listed, only raises the count.
        /// </summary>
        public override void Register()
        {
            // Clearing first lets a repeated Register re-add the same ids without Add throwing on
            // keys left from the previous call.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; i++)
            {
                // init runs before the record is added, so every indexed record has its _HashKey
                // set.
                dataLines[i].init();
                // A duplicate id within dataLines throws ArgumentException here. The records
                // before it stay indexed, while the sheet is neither added to the shared list nor
                // counted.
                _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
            }
            
            // The shared list holds each sheet at most once; repeated registration is tracked by
            // the counter rather than by duplicate entries.
            if (!s_SheetList.Contains(this))
            {
                s_SheetList.Add(this);
                _refCounter = 1;
            }
            else
            {
                _refCounter++;
            }
        }
        
        /// <summary>
        /// Undoes one Register. A sheet not in the shared list is left untouched, so extra calls
        /// after the sheet has been removed do nothing.
        /// </summary>
        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                // While more than one registration is outstanding, only the count drops. The index
                // stays filled and the sheet keeps answering lookups.
                if (_refCounter > 1)
                {
                    _refCounter--;
                }
                else
                {
                    // On the final release the sheet leaves the shared list and its index is
                    // emptied, so both static and instance lookups stop finding its records.
                    // dataLines keeps its rows for a later Register.
                    s_SheetList.Remove(this);
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

#region static

        /// <summary>
        /// Registered sheets in registration order, shared by every ConfigSheet3 instance. Static
        /// lookups search only these, so a sheet that was loaded but never registered is invisible
        /// to them.
        /// </summary>
        private static List<ConfigSheet3> s_SheetList = new List<ConfigSheet3>();

        /// <summary>
        /// Searches registered sheets in list order and returns the first match, so when two sheets
        /// hold the same id the one registered earlier wins. Example: with sheet A registered
        /// before sheet B and both holding id "x", Find("x") returns A's record until A's final
        /// Unregister, then B's.
        /// </summary>
        public static SheetRecord Find(string id)
        {
            // Null and empty ids return null at once; a null id would otherwise throw in the
            // dictionary lookup.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < s_SheetList.Count; i++)
            {
                var cfg = s_SheetList[i].find(id);
                if (cfg != null)
                {
                    return cfg;
                }
            }

            return null;
        }

        /// <summary>
        /// Sums each registered sheet's record count. An id present in two sheets is counted twice,
        /// so the total can exceed the number of distinct records that Find can reach.
        /// </summary>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                num += s_SheetList[i].getRecordNum();
            }

            return num;
        }

        /// <summary>
        /// Lazy iterator: sheets and records are read only as the caller advances, sheets in list
        /// order and records in each dictionary's enumeration order. Records that Find never
        /// returns, because an earlier sheet has the same id, are still yielded here.
        /// </summary>
        public static IEnumerable<SheetRecord> GetRecords()
        {
            for (int i = 0; i < s_SheetList.Count; i++)
            {
                // Register, or the final Unregister, changes a sheet's dictionary. A Dictionary
                // enumerator whose dictionary has changed throws InvalidOperationException on its
                // next step, so neither call should happen while this loop is being consumed.
                foreach (var kv in s_SheetList[i]._recordDic)
                {
                    yield return kv.Value;
                }
            }
        }
    }
#endregion
}
