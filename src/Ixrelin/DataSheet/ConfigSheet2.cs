/*
 * Holds the rows of a Unity-serialized data table and finds them by id across every registered
 * sheet. Each Record keeps its columns next to 16-bit check values that init() builds from a
 * per-instance seed. Most getters recompute that check on every read and return 0 or an empty
 * string when it no longer matches. Register() initializes each row, indexes it by id in a
 * per-sheet dictionary, and adds the sheet to a static list with a reference count; Unregister()
 * reverses this when the last reference is released. The static Find, GetRecordNum and GetRecords
 * walk that list in registration order, and RecordRef caches one Find result until
 * Api.GetDsPackIndex() returns a different value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
    /// <summary>
    /// Serializable lets Unity serialize dataLines and the [SerializeField] members of each Record.
    /// </summary>
    [Serializable]
    public class ConfigSheet2 : DatasheetBase
    {
        /// <summary>
        /// Register() walks this array in order, so the array and every element must be non-null,
        /// and every element needs a non-null id that is unique within the sheet.
        /// </summary>
        public ConfigSheet2.Record[] dataLines;

        /// <summary>
        /// A light handle to a row by id. Because it is a struct, its cache lives in whichever copy
        /// GetData() is called on. A copy, such as one read through a readonly field or a property,
        /// refreshes only itself, so calls made through copies repeat the lookup.
        /// </summary>
        public struct RecordRef
        {
            string _id;
            /// <summary>
            /// Stays at -1 until the first GetData(); it is then compared with Api.GetDsPackIndex()
            /// to decide whether the cached row is stale.
            /// </summary>
            int _packIndex;
            /// <summary>
            /// The cached result of ConfigSheet2.Find. It is null both before the first lookup and
            /// after a lookup that found nothing.
            /// </summary>
            ConfigSheet2.Record _dataBuf;

            /// <summary>
            /// Only stores the id; no lookup happens until GetData().
            /// </summary>
            public RecordRef(string id)
            {
                _id = id;
                _packIndex = (-1);
                _dataBuf = null;
            }

            /// <summary>
            /// Returns the cache unless it is empty or the pack index has changed since the fetch.
            /// A miss is not remembered: while Find keeps returning null, every call searches all
            /// registered sheets again. Example: the first call under index 3 fetches and stores 3,
            /// later calls under 3 return the cache, and once the index reads 4 the row is fetched
            /// again.
            /// </summary>
            public ConfigSheet2.Record GetData()
            {
                if (_dataBuf == null || _packIndex != Api.GetDsPackIndex())
                {
                    // The index is stored together with the new result, so the next call compares
                    // against the index this result was fetched under.
                    _packIndex = Api.GetDsPackIndex();
                    // A null or empty _id, as in default(RecordRef), makes Find return null at
                    // once.
                    _dataBuf = ConfigSheet2.Find(_id);
                }
                return _dataBuf;
            }
        }

        /// <summary>
        /// One table row. The serialized fields come from Unity. The unserialized ushort companions
        /// are written only by init(), and a getter that has a companion compares
        /// getHash(field.GetHashCode() * _seed) against it before returning the field.
        /// </summary>
        [Serializable]
        public class Record
        {
            /// <summary>
            /// Set by init() to this object's own GetHashCode(). Before init() it is 0 and so is
            /// every companion, so getHash(x * 0) = 0 matches and the checked getters return raw
            /// values. Reading a null checked string still throws, though.
            /// </summary>
            int _seed;
            /// <summary>
            /// The dictionary key used by Register(). It has no companion, so GetId returns it as
            /// stored.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("m573ecc244335933dce344caea1d84570")] [SerializeField] string _id;
            [UnityEngine.Serialization.FormerlySerializedAs("mf058b678ede544ad6a51a2f303ca7c35")] [SerializeField] string _key;
            /// <summary>
            /// The companion of _key. Each *Hash field pairs with the serialized field declared
            /// just before it.
            /// </summary>
            ushort _keyHash;
            /// <summary>
            /// _title, _description, _displayName, _category, _assetPath and _weight have no
            /// companion; their getters return them unchecked.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("m7f78b39db541e3e7dd8c6602c2569087")] [SerializeField] string _title;
            [UnityEngine.Serialization.FormerlySerializedAs("m74e9979f4f9b7ba7e6eade472a9ba5fd")] [SerializeField] string _description;
            [UnityEngine.Serialization.FormerlySerializedAs("m743df9caf2736af1910d67a70d49d2fe")] [SerializeField] string _displayName;
            [UnityEngine.Serialization.FormerlySerializedAs("mc05b75a6478f7395a7ad149fead72709")] [SerializeField] string _category;
            [UnityEngine.Serialization.FormerlySerializedAs("mb6cbf46594b4d07b550dce8b538bc0f7")] [SerializeField] string _assetPath;
            [UnityEngine.Serialization.FormerlySerializedAs("m74eb7fbe1faf2661c0fa14fbdaa1a2ea")] [SerializeField] float _weight;
            [UnityEngine.Serialization.FormerlySerializedAs("m789fd9c35bbe5f4605aa13ac19b4e62d")] [SerializeField] string _label;
            ushort _labelHash;
            [UnityEngine.Serialization.FormerlySerializedAs("mb32f8168fc42358caf22cd7fe2ae7589")] [SerializeField] int _level;
            ushort _levelHash;
            [UnityEngine.Serialization.FormerlySerializedAs("m568c35ac9f40fcb281b884993b9140df")] [SerializeField] int _cost;
            ushort _costHash;
            [UnityEngine.Serialization.FormerlySerializedAs("m55db34ea4759009d8bb6d3ad483a07ee")] [SerializeField] short _rank;
            ushort _rankHash;
            [UnityEngine.Serialization.FormerlySerializedAs("m8e6a0dc628cd599e64ab7888add3b3a8")] [SerializeField] byte _tier;
            ushort _tierHash;
            [UnityEngine.Serialization.FormerlySerializedAs("mdd3ad7c2bbc45265447089b182d75b89")] [SerializeField] byte _flags;
            ushort _flagsHash;
            [UnityEngine.Serialization.FormerlySerializedAs("m757fb7db616a1869d018ce174e7fdb2e")] [SerializeField] sbyte _param1;
            ushort _param1Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mea1deadc4b6addaba7b2d2c57a5a162e")] [SerializeField] sbyte _param2;
            ushort _param2Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m142b2c065859513248b3db01f6047e28")] [SerializeField] sbyte _param3;
            ushort _param3Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m634c3414b762ca69592775a2a1150272")] [SerializeField] sbyte _param4;
            ushort _param4Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m7924d481ba9fb9cbea1114174ae4ecdc")] [SerializeField] sbyte _param5;
            ushort _param5Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m6d9136a39c96af21ffe9b6b5cbfd6882")] [SerializeField] sbyte _param6;
            ushort _param6Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("md3af872a5091776704af9e17f7877db5")] [SerializeField] sbyte _param7;
            ushort _param7Hash;
            /// <summary>
            /// _param8 has no companion, and GetParam8 returns it as stored.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("ma2a0a63217cc1386abdc343f017e285d")] [SerializeField] sbyte _param8;
            [UnityEngine.Serialization.FormerlySerializedAs("m593199aac77e9011e251893eb90ce0d2")] [SerializeField] sbyte _param9;
            ushort _param9Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("ma39799001c1b45b79b9dfad6e6001e2a")] [SerializeField] sbyte _param10;
            ushort _param10Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("me49346c477c1bd965297956232f90c17")] [SerializeField] sbyte _param11;
            ushort _param11Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("me211b89812e4967475365506fb5c19b3")] [SerializeField] sbyte _param12;
            ushort _param12Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m50cd467e1b9c7f393731d4596637fe26")] [SerializeField] sbyte _param13;
            ushort _param13Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m3cf7807ad8904b3a5ec5cf6895eead77")] [SerializeField] string _text1;
            ushort _text1Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mcdf42dc4fdac2d939df127a7a6e9d1ea")] [SerializeField] string _text2;
            ushort _text2Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m8bccfef468b3477e640bc521a9699180")] [SerializeField] string _text3;
            ushort _text3Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m4790a351c4efb2fa8cfa75e2e9019373")] [SerializeField] string _text4;
            ushort _text4Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m99cad4b1bfd326d238dd61314e0e72a6")] [SerializeField] string _text5;
            ushort _text5Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m0364475f7f40f08344d8e8ade92f984f")] [SerializeField] string _text6;
            ushort _text6Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mb68e6041868213201b0d6abe4fef38af")] [SerializeField] string _text7;
            ushort _text7Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mc332fab219485173ba62fb50b9a8491a")] [SerializeField] string _text8;
            ushort _text8Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m5228c20f36b0363f0d899e6783a5f58f")] [SerializeField] string _text9;
            ushort _text9Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("macfb4004dc2a0871981715f3cb613852")] [SerializeField] string _text10;
            ushort _text10Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m7a7b85cf887acfbcf59d8d487e505fc2")] [SerializeField] string _text11;
            ushort _text11Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("ma7847d008f79cf1fb005a9edb5beedec")] [SerializeField] string _text12;
            ushort _text12Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mcec1f1ddb09962e16d08277eba526f3f")] [SerializeField] string _text13;
            ushort _text13Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m3da7f9595259f93334a757f6eb57b71e")] [SerializeField] string _text14;
            ushort _text14Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m023b1fe27419c26e7f6b76189e7a4804")] [SerializeField] string _text15;
            ushort _text15Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mcfc8a3e79bfebd21a1d99eca4a77fa86")] [SerializeField] string _text16;
            ushort _text16Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mc6cb4ec71f265f56b29b1d21d3aae78b")] [SerializeField] string _text17;
            ushort _text17Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m378ad7f9ed146e14836c3b8a63e5c849")] [SerializeField] string _text18;
            ushort _text18Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m9848922729de7d2080e80651b97b6e4e")] [SerializeField] string _text19;
            ushort _text19Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("me051baaaf94e34c88459474567ecbc5d")] [SerializeField] string _text20;
            ushort _text20Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m17bc40fac3d56012aa9aa7149404af45")] [SerializeField] string _text21;
            ushort _text21Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m5bcf7e50c0213179cf88d6dd83e2742f")] [SerializeField] string _text22;
            ushort _text22Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m8f8810391e05a6171902b0ae6bc213f3")] [SerializeField] string _text23;
            ushort _text23Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mdfde698d9106b130a763327cf1edc482")] [SerializeField] string _text24;
            ushort _text24Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mceebe260a2250f86f13179d03458239d")] [SerializeField] string _text25;
            ushort _text25Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m014fcee2ca29ed872a6ccc02ded0f52b")] [SerializeField] string _text26;
            ushort _text26Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m2297990372c841376cc654456ac14987")] [SerializeField] string _text27;
            ushort _text27Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mce441b0f314b3ec24625ef7d16e338d7")] [SerializeField] string _text28;
            ushort _text28Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m213347bfbaa90cf1570e5a715fce500e")] [SerializeField] string _text29;
            ushort _text29Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m168ce5b0bcef0297207be1fa43602561")] [SerializeField] string _text30;
            ushort _text30Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m6c09a6c2ef4c62d72fb78568c5a88d34")] [SerializeField] string _text31;
            ushort _text31Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m1123743781517d39927e3bf5f3d7ab95")] [SerializeField] string _text32;
            ushort _text32Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m4aaf2df4ed76a0264d835ac44dd1ee29")] [SerializeField] string _text33;
            ushort _text33Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mb51fc14f571552d8b6080f7bc395f10f")] [SerializeField] sbyte _option1;
            ushort _option1Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m2b1ee47ddccbace5501aaaf8266c19f1")] [SerializeField] sbyte _option2;
            ushort _option2Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m89db860ed0e287f02839c1b6d66b3953")] [SerializeField] sbyte _option3;
            ushort _option3Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m30ca7813442eae01a5b270692a0e3485")] [SerializeField] sbyte _option4;
            ushort _option4Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m180cf821bbc205cf2cafcff58930adf1")] [SerializeField] sbyte _option5;
            ushort _option5Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m3978bc3f86b26229bf303086c0c15c1a")] [SerializeField] sbyte _option6;
            ushort _option6Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mf4248100b029e9e7afe65fe38387026b")] [SerializeField] sbyte _option7;
            ushort _option7Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m1e9499e28c040910a1ca1a404614613b")] [SerializeField] sbyte _option8;
            ushort _option8Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m1bce901aeb95cc6a5dea34a5b0514c36")] [SerializeField] sbyte _option9;
            ushort _option9Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("mac97214d94373a3aeca677339775fbb7")] [SerializeField] sbyte _option10;
            ushort _option10Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m91628cac704387d751ae0e2a31938d5d")] [SerializeField] sbyte _option11;
            ushort _option11Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("me7840ca0945a7e506eedc635d9ed4b9c")] [SerializeField] sbyte _option12;
            ushort _option12Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m1cc12b87732b41cfe2b583817931425e")] [SerializeField] sbyte _option13;
            ushort _option13Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("me76e820c3721a3df546c969a560b40db")] [SerializeField] sbyte _option14;
            ushort _option14Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m0d04dcfae4e058f8176395eaad3e250a")] [SerializeField] sbyte _option15;
            ushort _option15Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m7b4037ffa40142b8c5575d6445cc7bba")] [SerializeField] sbyte _option16;
            ushort _option16Hash;
            [UnityEngine.Serialization.FormerlySerializedAs("m5cf5ec9fa9b4b71205897bf49e7eca44")] [SerializeField] string _name;
            ushort _nameHash;
            /// <summary>
            /// _flagA, _flagB and _flagC have no companions and are returned as stored.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("md6b411e736ca2f43466cbd9522dd7160")] [SerializeField] sbyte _flagA;
            [UnityEngine.Serialization.FormerlySerializedAs("m5d150e2ef26a0515d9f7f679685773a2")] [SerializeField] sbyte _flagB;
            [UnityEngine.Serialization.FormerlySerializedAs("m09487accb523da3dab83fefa1f0dff80")] [SerializeField] sbyte _flagC;
            /// <summary>
            /// init() sizes _slotHashes to this serialized array and fills it index by index.
            /// GetByteAt bounds-checks against _slots.Length.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("m844549c06166e70e50c248a99d711065")] [SerializeField] sbyte[] _slots = new sbyte[16];
            /// <summary>
            /// init() replaces this with an array of _slots.Length. Until then it holds 16 zeros,
            /// so init() must run before GetByteAt whenever _slots is longer than 16, because the
            /// bounds test uses _slots.Length.
            /// </summary>
            ushort[] _slotHashes = new ushort[16];
            /// <summary>
            /// Like _slots, _stringHashes is sized to this array in init(). Every element must be
            /// non-null, since init() calls GetHashCode on each one.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("m6ea358b79ff77467d39be60c404c1102")] [SerializeField] string[] _strings = new string[4];
            /// <summary>
            /// Plays the same role for _strings and is resized the same way in init().
            /// </summary>
            ushort[] _stringHashes = new ushort[4];

            /// <summary>
            /// Folds 32 bits into 16. It adds the low half to the high half, taking the high half
            /// with an arithmetic shift so a negative value gives a negative high half, then keeps
            /// the low 16 bits of the sum. Since + binds tighter than &amp;, the final mask applies
            /// to the sum. Examples: 0x00012345 gives 0x2345 + 0x1 = 0x2346, and -1 gives 0xFFFF +
            /// (-1) = 0xFFFE.
            /// </summary>
            ushort getHash(int value)
            {
                return (ushort)((value & 65535) + (value >> 16) & 65535);
            }

            /// <summary>
            /// Derives the seed and every check value from the fields as they are now. It must run
            /// after deserialization and again after any intended change to a checked field;
            /// otherwise that field reads back as 0 or empty. A null checked string (_key, _label,
            /// a text, _name or an element of _strings) throws from GetHashCode and stops init()
            /// partway, leaving the later check values unchanged.
            /// </summary>
            public void init()
            {
                // The default object hash of this instance, so two rows with equal contents still
                // get different check values. The products below can exceed int range; in C#'s
                // default unchecked context they wrap, and each getter repeats the same wrapped
                // product on every read.
                _seed = GetHashCode();
                _keyHash = getHash(_key.GetHashCode() * _seed);
                _labelHash = getHash(_label.GetHashCode() * _seed);
                // An int hashes to its own value. For example, _level = 5 with a seed of 1000
                // stores getHash(5000) = 5000, because the high half is 0.
                _levelHash = getHash(_level.GetHashCode() * _seed);
                _costHash = getHash(_cost.GetHashCode() * _seed);
                _rankHash = getHash(_rank.GetHashCode() * _seed);
                _tierHash = getHash(_tier.GetHashCode() * _seed);
                _flagsHash = getHash(_flags.GetHashCode() * _seed);
                _param1Hash = getHash(_param1.GetHashCode() * _seed);
                _param2Hash = getHash(_param2.GetHashCode() * _seed);
                _param3Hash = getHash(_param3.GetHashCode() * _seed);
                _param4Hash = getHash(_param4.GetHashCode() * _seed);
                _param5Hash = getHash(_param5.GetHashCode() * _seed);
                _param6Hash = getHash(_param6.GetHashCode() * _seed);
                _param7Hash = getHash(_param7.GetHashCode() * _seed);
                _param9Hash = getHash(_param9.GetHashCode() * _seed);
                _param10Hash = getHash(_param10.GetHashCode() * _seed);
                _param11Hash = getHash(_param11.GetHashCode() * _seed);
                _param12Hash = getHash(_param12.GetHashCode() * _seed);
                _param13Hash = getHash(_param13.GetHashCode() * _seed);
                // Each text check hashes the string's contents, so replacing a text with an equal
                // string still passes.
                _text1Hash = getHash(_text1.GetHashCode() * _seed);
                _text2Hash = getHash(_text2.GetHashCode() * _seed);
                _text3Hash = getHash(_text3.GetHashCode() * _seed);
                _text4Hash = getHash(_text4.GetHashCode() * _seed);
                _text5Hash = getHash(_text5.GetHashCode() * _seed);
                _text6Hash = getHash(_text6.GetHashCode() * _seed);
                _text7Hash = getHash(_text7.GetHashCode() * _seed);
                _text8Hash = getHash(_text8.GetHashCode() * _seed);
                _text9Hash = getHash(_text9.GetHashCode() * _seed);
                _text10Hash = getHash(_text10.GetHashCode() * _seed);
                _text11Hash = getHash(_text11.GetHashCode() * _seed);
                _text12Hash = getHash(_text12.GetHashCode() * _seed);
                _text13Hash = getHash(_text13.GetHashCode() * _seed);
                _text14Hash = getHash(_text14.GetHashCode() * _seed);
                _text15Hash = getHash(_text15.GetHashCode() * _seed);
                _text16Hash = getHash(_text16.GetHashCode() * _seed);
                _text17Hash = getHash(_text17.GetHashCode() * _seed);
                _text18Hash = getHash(_text18.GetHashCode() * _seed);
                _text19Hash = getHash(_text19.GetHashCode() * _seed);
                _text20Hash = getHash(_text20.GetHashCode() * _seed);
                _text21Hash = getHash(_text21.GetHashCode() * _seed);
                _text22Hash = getHash(_text22.GetHashCode() * _seed);
                _text23Hash = getHash(_text23.GetHashCode() * _seed);
                _text24Hash = getHash(_text24.GetHashCode() * _seed);
                _text25Hash = getHash(_text25.GetHashCode() * _seed);
                _text26Hash = getHash(_text26.GetHashCode() * _seed);
                _text27Hash = getHash(_text27.GetHashCode() * _seed);
                _text28Hash = getHash(_text28.GetHashCode() * _seed);
                _text29Hash = getHash(_text29.GetHashCode() * _seed);
                _text30Hash = getHash(_text30.GetHashCode() * _seed);
                _text31Hash = getHash(_text31.GetHashCode() * _seed);
                _text32Hash = getHash(_text32.GetHashCode() * _seed);
                _text33Hash = getHash(_text33.GetHashCode() * _seed);
                _option1Hash = getHash(_option1.GetHashCode() * _seed);
                _option2Hash = getHash(_option2.GetHashCode() * _seed);
                _option3Hash = getHash(_option3.GetHashCode() * _seed);
                _option4Hash = getHash(_option4.GetHashCode() * _seed);
                _option5Hash = getHash(_option5.GetHashCode() * _seed);
                _option6Hash = getHash(_option6.GetHashCode() * _seed);
                _option7Hash = getHash(_option7.GetHashCode() * _seed);
                _option8Hash = getHash(_option8.GetHashCode() * _seed);
                _option9Hash = getHash(_option9.GetHashCode() * _seed);
                _option10Hash = getHash(_option10.GetHashCode() * _seed);
                _option11Hash = getHash(_option11.GetHashCode() * _seed);
                _option12Hash = getHash(_option12.GetHashCode() * _seed);
                _option13Hash = getHash(_option13.GetHashCode() * _seed);
                _option14Hash = getHash(_option14.GetHashCode() * _seed);
                _option15Hash = getHash(_option15.GetHashCode() * _seed);
                _option16Hash = getHash(_option16.GetHashCode() * _seed);
                _nameHash = getHash(_name.GetHashCode() * _seed);
                // Both arrays are resized to the deserialized lengths before they are filled, so
                // index i of each hash array always pairs with index i of its source array.
                _slotHashes = new ushort[_slots.Length];
                _stringHashes = new ushort[_strings.Length];
                // Slot checks use the same seed as the scalar fields.
                for (int i = 0; i < _slots.Length; ++i) _slotHashes[i] = getHash(_slots[i].GetHashCode() * _seed);
                for (int i = 0; i < _strings.Length; ++i) _stringHashes[i] = getHash(_strings[i].GetHashCode() * _seed);
            }

            /// <summary>
            /// Unchecked. Register() uses this value as the dictionary key.
            /// </summary>
            public string GetId() { return _id; }
            /// <summary>
            /// Changing the id after Register() does not re-key _recordDic: FindRecord still finds
            /// the row under its old id until Register() runs again.
            /// </summary>
            public void SetId(string id) { _id = id; }
            /// <summary>
            /// Recomputes the check with the current _seed and returns string.Empty on a mismatch,
            /// so a caller cannot tell a failed check from a key that really is empty. The other
            /// checked string getters work the same way.
            /// </summary>
            public string GetKey() { if (getHash(_key.GetHashCode() * _seed) != _keyHash) return string.Empty; return _key; }
            public string GetTitle() { return _title; }
            public string GetDescription() { return _description; }
            public string GetDisplayName() { return _displayName; }
            public string GetCategory() { return _category; }
            public string GetAssetPath() { return _assetPath; }
            public float GetWeight() { return _weight; }
            public string GetLabel() { if (getHash(_label.GetHashCode() * _seed) != _labelHash) return string.Empty; return _label; }
            /// <summary>
            /// The numeric checked getters return 0 on a mismatch, which looks the same as a stored
            /// 0.
            /// </summary>
            public int GetLevel() { if (getHash(_level.GetHashCode() * _seed) != _levelHash) return 0; return _level; }
            public int GetCost() { if (getHash(_cost.GetHashCode() * _seed) != _costHash) return 0; return _cost; }
            public short GetRank() { if (getHash(_rank.GetHashCode() * _seed) != _rankHash) return 0; return _rank; }
            public byte GetTier() { if (getHash(_tier.GetHashCode() * _seed) != _tierHash) return 0; return _tier; }
            public byte GetFlags() { if (getHash(_flags.GetHashCode() * _seed) != _flagsHash) return 0; return _flags; }
            /// <summary>
            /// Params 1 to 7 and 9 to 13 are checked like GetLevel.
            /// </summary>
            public sbyte GetParam1() { if (getHash(_param1.GetHashCode() * _seed) != _param1Hash) return 0; return _param1; }
            public sbyte GetParam2() { if (getHash(_param2.GetHashCode() * _seed) != _param2Hash) return 0; return _param2; }
            public sbyte GetParam3() { if (getHash(_param3.GetHashCode() * _seed) != _param3Hash) return 0; return _param3; }
            public sbyte GetParam4() { if (getHash(_param4.GetHashCode() * _seed) != _param4Hash) return 0; return _param4; }
            public sbyte GetParam5() { if (getHash(_param5.GetHashCode() * _seed) != _param5Hash) return 0; return _param5; }
            public sbyte GetParam6() { if (getHash(_param6.GetHashCode() * _seed) != _param6Hash) return 0; return _param6; }
            public sbyte GetParam7() { if (getHash(_param7.GetHashCode() * _seed) != _param7Hash) return 0; return _param7; }
            /// <summary>
            /// Returns _param8 without any check, and so do all of its aliases further down.
            /// </summary>
            public sbyte GetParam8() { return _param8; }
            public sbyte GetParam9() { if (getHash(_param9.GetHashCode() * _seed) != _param9Hash) return 0; return _param9; }
            public sbyte GetParam10() { if (getHash(_param10.GetHashCode() * _seed) != _param10Hash) return 0; return _param10; }
            public sbyte GetParam11() { if (getHash(_param11.GetHashCode() * _seed) != _param11Hash) return 0; return _param11; }
            public sbyte GetParam12() { if (getHash(_param12.GetHashCode() * _seed) != _param12Hash) return 0; return _param12; }
            public sbyte GetParam13() { if (getHash(_param13.GetHashCode() * _seed) != _param13Hash) return 0; return _param13; }
            /// <summary>
            /// A null text throws here at GetHashCode, just as it does in init().
            /// </summary>
            public string GetText1() { if (getHash(_text1.GetHashCode() * _seed) != _text1Hash) return string.Empty; return _text1; }
            public string GetText2() { if (getHash(_text2.GetHashCode() * _seed) != _text2Hash) return string.Empty; return _text2; }
            public string GetText3() { if (getHash(_text3.GetHashCode() * _seed) != _text3Hash) return string.Empty; return _text3; }
            public string GetText4() { if (getHash(_text4.GetHashCode() * _seed) != _text4Hash) return string.Empty; return _text4; }
            public string GetText5() { if (getHash(_text5.GetHashCode() * _seed) != _text5Hash) return string.Empty; return _text5; }
            public string GetText6() { if (getHash(_text6.GetHashCode() * _seed) != _text6Hash) return string.Empty; return _text6; }
            public string GetText7() { if (getHash(_text7.GetHashCode() * _seed) != _text7Hash) return string.Empty; return _text7; }
            public string GetText8() { if (getHash(_text8.GetHashCode() * _seed) != _text8Hash) return string.Empty; return _text8; }
            public string GetText9() { if (getHash(_text9.GetHashCode() * _seed) != _text9Hash) return string.Empty; return _text9; }
            public string GetText10() { if (getHash(_text10.GetHashCode() * _seed) != _text10Hash) return string.Empty; return _text10; }
            public string GetText11() { if (getHash(_text11.GetHashCode() * _seed) != _text11Hash) return string.Empty; return _text11; }
            public string GetText12() { if (getHash(_text12.GetHashCode() * _seed) != _text12Hash) return string.Empty; return _text12; }
            public string GetText13() { if (getHash(_text13.GetHashCode() * _seed) != _text13Hash) return string.Empty; return _text13; }
            public string GetText14() { if (getHash(_text14.GetHashCode() * _seed) != _text14Hash) return string.Empty; return _text14; }
            public string GetText15() { if (getHash(_text15.GetHashCode() * _seed) != _text15Hash) return string.Empty; return _text15; }
            public string GetText16() { if (getHash(_text16.GetHashCode() * _seed) != _text16Hash) return string.Empty; return _text16; }
            public string GetText17() { if (getHash(_text17.GetHashCode() * _seed) != _text17Hash) return string.Empty; return _text17; }
            public string GetText18() { if (getHash(_text18.GetHashCode() * _seed) != _text18Hash) return string.Empty; return _text18; }
            public string GetText19() { if (getHash(_text19.GetHashCode() * _seed) != _text19Hash) return string.Empty; return _text19; }
            public string GetText20() { if (getHash(_text20.GetHashCode() * _seed) != _text20Hash) return string.Empty; return _text20; }
            public string GetText21() { if (getHash(_text21.GetHashCode() * _seed) != _text21Hash) return string.Empty; return _text21; }
            public string GetText22() { if (getHash(_text22.GetHashCode() * _seed) != _text22Hash) return string.Empty; return _text22; }
            public string GetText23() { if (getHash(_text23.GetHashCode() * _seed) != _text23Hash) return string.Empty; return _text23; }
            public string GetText24() { if (getHash(_text24.GetHashCode() * _seed) != _text24Hash) return string.Empty; return _text24; }
            public string GetText25() { if (getHash(_text25.GetHashCode() * _seed) != _text25Hash) return string.Empty; return _text25; }
            public string GetText26() { if (getHash(_text26.GetHashCode() * _seed) != _text26Hash) return string.Empty; return _text26; }
            public string GetText27() { if (getHash(_text27.GetHashCode() * _seed) != _text27Hash) return string.Empty; return _text27; }
            public string GetText28() { if (getHash(_text28.GetHashCode() * _seed) != _text28Hash) return string.Empty; return _text28; }
            public string GetText29() { if (getHash(_text29.GetHashCode() * _seed) != _text29Hash) return string.Empty; return _text29; }
            public string GetText30() { if (getHash(_text30.GetHashCode() * _seed) != _text30Hash) return string.Empty; return _text30; }
            public string GetText31() { if (getHash(_text31.GetHashCode() * _seed) != _text31Hash) return string.Empty; return _text31; }
            public string GetText32() { if (getHash(_text32.GetHashCode() * _seed) != _text32Hash) return string.Empty; return _text32; }
            public string GetText33() { if (getHash(_text33.GetHashCode() * _seed) != _text33Hash) return string.Empty; return _text33; }
            /// <summary>
            /// Options and slots alternate below. Each GetSlotN reads index N-1 through GetByteAt,
            /// which returns 0 when _slots is shorter than N.
            /// </summary>
            public sbyte GetOption1() { if (getHash(_option1.GetHashCode() * _seed) != _option1Hash) return 0; return _option1; }
            public sbyte GetSlot1() { return GetByteAt(0); }
            public sbyte GetOption2() { if (getHash(_option2.GetHashCode() * _seed) != _option2Hash) return 0; return _option2; }
            public sbyte GetSlot2() { return GetByteAt(1); }
            public sbyte GetOption3() { if (getHash(_option3.GetHashCode() * _seed) != _option3Hash) return 0; return _option3; }
            public sbyte GetSlot3() { return GetByteAt(2); }
            public sbyte GetOption4() { if (getHash(_option4.GetHashCode() * _seed) != _option4Hash) return 0; return _option4; }
            public sbyte GetSlot4() { return GetByteAt(3); }
            public sbyte GetOption5() { if (getHash(_option5.GetHashCode() * _seed) != _option5Hash) return 0; return _option5; }
            public sbyte GetSlot5() { return GetByteAt(4); }
            public sbyte GetOption6() { if (getHash(_option6.GetHashCode() * _seed) != _option6Hash) return 0; return _option6; }
            public sbyte GetSlot6() { return GetByteAt(5); }
            public sbyte GetOption7() { if (getHash(_option7.GetHashCode() * _seed) != _option7Hash) return 0; return _option7; }
            public sbyte GetSlot7() { return GetByteAt(6); }
            public sbyte GetOption8() { if (getHash(_option8.GetHashCode() * _seed) != _option8Hash) return 0; return _option8; }
            public sbyte GetSlot8() { return GetByteAt(7); }
            public sbyte GetOption9() { if (getHash(_option9.GetHashCode() * _seed) != _option9Hash) return 0; return _option9; }
            public sbyte GetSlot9() { return GetByteAt(8); }
            public sbyte GetOption10() { if (getHash(_option10.GetHashCode() * _seed) != _option10Hash) return 0; return _option10; }
            public sbyte GetSlot10() { return GetByteAt(9); }
            public sbyte GetOption11() { if (getHash(_option11.GetHashCode() * _seed) != _option11Hash) return 0; return _option11; }
            public sbyte GetSlot11() { return GetByteAt(10); }
            public sbyte GetOption12() { if (getHash(_option12.GetHashCode() * _seed) != _option12Hash) return 0; return _option12; }
            public sbyte GetSlot12() { return GetByteAt(11); }
            public sbyte GetOption13() { if (getHash(_option13.GetHashCode() * _seed) != _option13Hash) return 0; return _option13; }
            public sbyte GetSlot13() { return GetByteAt(12); }
            public sbyte GetOption14() { if (getHash(_option14.GetHashCode() * _seed) != _option14Hash) return 0; return _option14; }
            public sbyte GetSlot14() { return GetByteAt(13); }
            public sbyte GetOption15() { if (getHash(_option15.GetHashCode() * _seed) != _option15Hash) return 0; return _option15; }
            public sbyte GetSlot15() { return GetByteAt(14); }
            public sbyte GetOption16() { if (getHash(_option16.GetHashCode() * _seed) != _option16Hash) return 0; return _option16; }
            public sbyte GetSlot16() { return GetByteAt(15); }
            public string GetName() { if (getHash(_name.GetHashCode() * _seed) != _nameHash) return string.Empty; return _name; }
            /// <summary>
            /// GetStringN reads index N-1 through GetStringAt and returns empty when _strings is
            /// shorter than N.
            /// </summary>
            public string GetString1() { return GetStringAt(0); }
            public string GetString2() { return GetStringAt(1); }
            public string GetString3() { return GetStringAt(2); }
            public string GetString4() { return GetStringAt(3); }
            /// <summary>
            /// The flags are returned unchecked.
            /// </summary>
            public sbyte GetFlagA() { return _flagA; }
            public sbyte GetFlagB() { return _flagB; }
            public sbyte GetFlagC() { return _flagC; }

            /// <summary>
            /// An index that is negative or at least _slots.Length gives 0 instead of throwing;
            /// otherwise the element gets the same check as the scalar getters. Example: with 16
            /// slots, index 15 is checked and returned, while index 16 stops at the bounds test and
            /// gives 0.
            /// </summary>
            public sbyte GetByteAt(int index)
            {
                if (index < 0 || index >= _slots.Length) return 0;
                if (getHash(_slots[index].GetHashCode() * _seed) != _slotHashes[index]) return 0;
                // The stored slot is returned only after its check passes, which holds from init()
                // until the slot is changed.
                return _slots[index];
            }

            /// <summary>
            /// Returns the deserialized length, which need not be 16.
            /// </summary>
            public int GetSlotCount() { return _slots.Length; }

            /// <summary>
            /// A negative or past-the-end index gives string.Empty. An in-range null element throws
            /// at GetHashCode before any comparison.
            /// </summary>
            public string GetStringAt(int index)
            {
                if (index < 0 || index >= _strings.Length) return string.Empty;
                if (getHash(_strings[index].GetHashCode() * _seed) != _stringHashes[index]) return string.Empty;
                return _strings[index];
            }

            /// <summary>
            /// The length of _strings as deserialized, which need not be 4.
            /// </summary>
            public int GetStringCount() { return _strings.Length; }
            // A battle chara spec under the names its callers use. Each element attribute is one bit
            // column; each debuff has its invalid turn count here and its increment in the slot of the
            // same index (BattleUtility); the job abilities are the texts.
            public sbyte GetAttributeFire() { return GetParam1(); }
            /// <summary>
            /// Paired names read the same column: GetAttributeFire and GetFireElement both forward
            /// to GetParam1(). Every alias only forwards, so it inherits the check, or lack of one,
            /// of the getter it calls.
            /// </summary>
            public sbyte GetFireElement() { return GetParam1(); }
            public sbyte GetAttributeWater() { return GetParam2(); }
            public sbyte GetWaterElement() { return GetParam2(); }
            public sbyte GetAttributeWind() { return GetParam3(); }
            public sbyte GetWindElement() { return GetParam3(); }
            public sbyte GetAttributeSoil() { return GetParam4(); }
            public sbyte GetSoilElement() { return GetParam4(); }
            public sbyte GetAttributeHoly() { return GetParam5(); }
            public sbyte GetLightElement() { return GetParam5(); }
            public sbyte GetAttributeDark() { return GetParam6(); }
            public sbyte GetDarkElement() { return GetParam6(); }
            /// <summary>
            /// GetAttributeRandomType forwards to GetParam7() and has no other name.
            /// </summary>
            public sbyte GetAttributeRandomType() { return GetParam7(); }
            /// <summary>
            /// GetEnemyType0, GetType00 and GetEnemyType all return _param8 unchecked.
            /// </summary>
            public sbyte GetEnemyType0() { return GetParam8(); }
            public sbyte GetType00() { return GetParam8(); }
            public sbyte GetEnemyType() { return GetParam8(); }
            /// <summary>
            /// GetEnemyType1, GetType01 and GetSubEnemyType all read _param9, which is checked.
            /// </summary>
            public sbyte GetEnemyType1() { return GetParam9(); }
            public sbyte GetType01() { return GetParam9(); }
            public sbyte GetSubEnemyType() { return GetParam9(); }
            public sbyte GetBossFlag() { return GetParam10(); }
            public sbyte GetIconKind() { return GetParam11(); }
            public sbyte GetBpSpecialCalc() { return GetParam12(); }
            public sbyte GetAttribute() { return GetParam13(); }
            /// <summary>
            /// Options 1 to 14 back the *InvalidTurn names in order. Options 15 and 16 back
            /// GetDontUse and GetExciting.
            /// </summary>
            public sbyte GetDebuffInvalidTurn() { return GetOption1(); }
            public sbyte GetStunInvalidTurn() { return GetOption2(); }
            public sbyte GetDebarrierInvalidTurn() { return GetOption3(); }
            public sbyte GetDebraveInvalidTurn() { return GetOption4(); }
            public sbyte GetSlowInvalidTurn() { return GetOption5(); }
            public sbyte GetDesyncleInvalidTurn() { return GetOption6(); }
            public sbyte GetDesenceInvalidTurn() { return GetOption7(); }
            public sbyte GetDeshieldInvalidTurn() { return GetOption8(); }
            public sbyte GetDeclitInvalidTurn() { return GetOption9(); }
            public sbyte GetWeakInvalidTurn() { return GetOption10(); }
            public sbyte GetBreakDefenseDownInvalidTurn() { return GetOption11(); }
            public sbyte GetCriticalDefenseDownInvalidTurn() { return GetOption12(); }
            public sbyte GetProvokeInvalidTurn() { return GetOption13(); }
            public sbyte GetSleepInvalidTurn() { return GetOption14(); }
            public sbyte GetDontUse() { return GetOption15(); }
            public sbyte GetExciting() { return GetOption16(); }
            /// <summary>
            /// Index 14 is the same slot that GetSlot15 reads, so both return the same value.
            /// </summary>
            public sbyte GetNeedNotKill() { return GetByteAt(14); }
            /// <summary>
            /// Texts 1 to 32 back GetJobAbility1 to GetJobAbility32 in order.
            /// </summary>
            public string GetJobAbility1() { return GetText1(); }
            public string GetJobAbility2() { return GetText2(); }
            public string GetJobAbility3() { return GetText3(); }
            public string GetJobAbility4() { return GetText4(); }
            public string GetJobAbility5() { return GetText5(); }
            public string GetJobAbility6() { return GetText6(); }
            public string GetJobAbility7() { return GetText7(); }
            public string GetJobAbility8() { return GetText8(); }
            public string GetJobAbility9() { return GetText9(); }
            public string GetJobAbility10() { return GetText10(); }
            public string GetJobAbility11() { return GetText11(); }
            public string GetJobAbility12() { return GetText12(); }
            public string GetJobAbility13() { return GetText13(); }
            public string GetJobAbility14() { return GetText14(); }
            public string GetJobAbility15() { return GetText15(); }
            public string GetJobAbility16() { return GetText16(); }
            public string GetJobAbility17() { return GetText17(); }
            public string GetJobAbility18() { return GetText18(); }
            public string GetJobAbility19() { return GetText19(); }
            public string GetJobAbility20() { return GetText20(); }
            public string GetJobAbility21() { return GetText21(); }
            public string GetJobAbility22() { return GetText22(); }
            public string GetJobAbility23() { return GetText23(); }
            public string GetJobAbility24() { return GetText24(); }
            public string GetJobAbility25() { return GetText25(); }
            public string GetJobAbility26() { return GetText26(); }
            public string GetJobAbility27() { return GetText27(); }
            public string GetJobAbility28() { return GetText28(); }
            public string GetJobAbility29() { return GetText29(); }
            public string GetJobAbility30() { return GetText30(); }
            public string GetJobAbility31() { return GetText31(); }
            public string GetJobAbility32() { return GetText32(); }
            /// <summary>
            /// GetAiName and GetAiId both return text 33.
            /// </summary>
            public string GetAiName() { return GetText33(); }
            public string GetAiId() { return GetText33(); }
            /// <summary>
            /// Same result as GetStringCount: the length of _strings.
            /// </summary>
            public int CountStrings() { return GetStringCount(); }
        }

        /// <summary>
        /// Counts the Register() calls that are still outstanding while this sheet is in
        /// s_SheetList. The final Unregister() resets it to 0.
        /// </summary>
        int _refCounter;
        /// <summary>
        /// Shared by all instances. It holds each registered sheet once, in order of first
        /// registration, and that order is the order Find searches in.
        /// </summary>
        static List<ConfigSheet2> s_SheetList = new List<ConfigSheet2>();
        /// <summary>
        /// This sheet's id index. Every Register() rebuilds it and the final Unregister() clears
        /// it.
        /// </summary>
        Dictionary<string, ConfigSheet2.Record> _recordDic = new Dictionary<string, ConfigSheet2.Record>();

        /// <summary>
        /// Returns null when the id is absent, because TryGetValue leaves data at its default. A
        /// null id makes the dictionary throw ArgumentNullException, so the static Find rejects
        /// null before it gets here.
        /// </summary>
        public ConfigSheet2.Record FindRecord(string id)
        {
            ConfigSheet2.Record data;
            _recordDic.TryGetValue(id, out data);
            return data;
        }

        /// <summary>
        /// Counts this sheet only; the static GetRecordNum adds up all sheets.
        /// </summary>
        public int getRecordNum()
        {
            return _recordDic.Count;
        }

        /// <summary>
        /// Rebuilds the index from dataLines on every call, even when the sheet is already
        /// registered, so each call re-runs init() on every row. Dictionary.Add throws on a
        /// duplicate or null id. If it does, the dictionary is left partly filled and the sheet's
        /// list membership and count stay as they were.
        /// </summary>
        public override void Register()
        {
            // Clearing first stops a repeat Register() from colliding with the keys of its own
            // earlier pass.
            _recordDic.Clear();
            for (int i = 0; i < dataLines.Length; ++i)
            {
                // init() runs before Add, so a row's checks are valid by the time Find can return
                // it.
                dataLines[i].init();
                _recordDic.Add(dataLines[i].GetId(), dataLines[i]);
            }
            // The first registration adds the sheet and starts the count at 1; each later one only
            // increments the count.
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
        /// Each call releases one reference. The call that finds a count of 1 or less removes the
        /// sheet from the static list and empties its index. It does nothing for a sheet that is
        /// not in the list. Example: after two Register() calls the count is 2; one Unregister()
        /// leaves 1 and Find still sees the rows, and a second one removes them.
        /// </summary>
        public override void Unregister()
        {
            if (s_SheetList.Contains(this))
            {
                if (_refCounter > 1)
                {
                    _refCounter--;
                }
                else
                {
                    s_SheetList.Remove(this);
                    // After clearing, a later FindRecord on this instance returns null until
                    // Register() runs again.
                    _recordDic.Clear();
                    _refCounter = 0;
                }
            }
        }

        /// <summary>
        /// Searches the sheets in s_SheetList order and returns the first match, so when two
        /// registered sheets share an id, the one registered first wins. A null or empty id, or no
        /// match anywhere, returns null.
        /// </summary>
        public static ConfigSheet2.Record Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // The search stops at the first sheet that has the id; later sheets are not consulted.
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                ConfigSheet2.Record data = s_SheetList[i].FindRecord(id);
                if (data != null)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds up the per-sheet counts, so an id present in two sheets is counted twice even
        /// though Find only ever returns one of them. With no sheets registered it returns 0.
        /// </summary>
        public static int GetRecordNum()
        {
            int num = 0;
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                num += s_SheetList[i].getRecordNum();
            }
            return num;
        }

        /// <summary>
        /// A lazy iterator: nothing runs until enumeration begins, and it reads s_SheetList and
        /// each dictionary live. A Register() or Unregister() that changes the dictionary being
        /// walked makes the next MoveNext throw InvalidOperationException. Within a sheet, rows
        /// come in dictionary order, which is not guaranteed to match dataLines. An id present in
        /// several sheets is yielded once per sheet.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<ConfigSheet2.Record> GetRecords()
        {
            // Count is read again on every pass, so a sheet registered during enumeration is still
            // visited if it lands after the current position.
            for (int i = 0; i < s_SheetList.Count; ++i)
            {
                // The private _recordDic of another instance is reachable here because this code
                // is inside ConfigSheet2.
                Dictionary<string, ConfigSheet2.Record>.Enumerator enumerator = s_SheetList[i]._recordDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return enumerator.Current.Value;
                }
            }
        }
    }
}
