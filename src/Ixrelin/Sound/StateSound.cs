/*
 * Resolves character sound cues for battle and field events. GetData maps a StateSoundType to a
 * byte column, the pack index, and a text column, the cue name, of the RecordSheet3 record found
 * by id. The pack index then selects one of four text fields of the unit's UnitSheet2 record as
 * the sound resource. IsPlay stops after checking that the resolved cue exists in that resource.
 * Play goes on to choose a category and a voice limit and then creates the sound. Both return a
 * neutral result (false or handle 0) for None, an unknown id, a pack index outside 0 to 3, or an
 * empty resource or cue name.
 */
using UnityEngine;

using Ixrelin;
using Ixrelin.Sound;
using Ixrelin.Db;
using Ixrelin.DataSheet;

namespace Ixrelin.Sound
{
    /// <summary>
    /// Holds no state; every member is static, so calls from different units do not interact here.
    /// </summary>
    public class StateSound
    {
        /// <summary>
        /// The values after None run from 0 in declaration order, and GetData reads byte column
        /// value+1 and text column value+2, so Damage0 (0) reads byte 01 and text 02, and Ability7
        /// (39) reads byte 40 and text 41. The cases in GetData match by name, so a member inserted
        /// here needs its own case there, or it falls back to the defaults and produces no sound.
        /// </summary>
        public enum StateSoundType
        {
            /// <summary>
            /// None returns before any sheet lookup in both IsPlay and Play.
            /// </summary>
            None = -1,

            Damage0,                        // ダメージ0
            Damage1,                        // ダメージ1
            Dying,							// 瀕死
            Break,							// 状態異常
            Dead,							// 死亡
            Revive,                         // 蘇生
            GiveUp,							// 降参

            Run,                            // 移動

            NormalAttack,					// 通常攻撃開始
            TargetDead,					    // 攻撃対象:死亡
            TargetBreak,					// 攻撃対象:状態異常

            CardAbilityPhy0,			    // フィジカルカード
            CardAbilityPhy1,
            CardAbilityPhy2,
            CardAbilityMagic0,			    // マジックカード
            CardAbilityMagic1,
            CardAbilityMagic2,
            CardAbilityAttribute0,		    // 属性カード
            CardAbilityAttribute1,
            CardAbilityAttribute2,
            CardAbilityAttribute3,
            CardAbilitySupport0,		    // サポートカード
            CardAbilitySupport1,

            AbsorbBegin0,                   // 吸血開始(術者)
            AbsorbEnd0,					    // 吸血終了(術者)
            AbsorbBegin1,                   // 吸血開始(効果)
            AbsorbEnd1,					    // 吸血終了(効果)

            JobChange,						// ジョブチェンジ

            BattleStart0,					// 戦闘開始
            BattleStart1,
            BattleWin0,						// 戦闘勝利
            BattleWin1,

            Ability0,                       // アビリティ
            Ability1,
            Ability2,
            Ability3,
            Ability4,
            Ability5,
            Ability6,
            Ability7,
        }

        /// <summary>
        /// Follows the same resolution path as Play but creates nothing. The result is true only
        /// when Api.IsSoundResourceExist finds the cue name in the resolved resource.
        /// </summary>
        public static bool IsPlay(
            StateSoundType type, string id, UnitSheet2.UnitRecord charaSpecElem
        )
        {
            bool res = false;
            if (type == StateSoundType.None)
            {
                return res;
            }

            // An id with no record returns false without touching charaSpecElem.
            RecordSheet3.Record elem = RecordSheet3.Find(id);
            if (elem != null)
            {
                // -1 and an empty name are the values GetData leaves in place when it has no case
                // for the type, and either of them leads to false below.
                int packIndex = -1;
                string name = string.Empty;
                GetData(type, elem, ref packIndex, ref name);

                string damageSoundResourceName = string.Empty;
                // Pack 0 reads text field 24, pack 1 field 26, pack 2 field 27 and pack 3 field
                // 28; field 25 is never used. Any other pack index leaves the resource name empty.
                switch (packIndex)
                {
                    case 0:
                        damageSoundResourceName = charaSpecElem.GetText24();
                        break;
                    case 1:
                        damageSoundResourceName = charaSpecElem.GetText26();
                        break;
                    case 2:
                        damageSoundResourceName = charaSpecElem.GetText27();
                        break;
                    case 3:
                        damageSoundResourceName = charaSpecElem.GetText28();
                        break;
                }

                // Both names must be non-empty; for example, pack index 5 leaves the resource
                // empty and the result stays false.
                if (!string.IsNullOrEmpty(damageSoundResourceName) && !string.IsNullOrEmpty(name))
                {
                    // The sheet value goes through Api.GetSoundResourceName before the check, the
                    // same conversion Play applies before CreateSound.
                    damageSoundResourceName = Api.GetSoundResourceName(damageSoundResourceName);
                    res = Api.IsSoundResourceExist(name, damageSoundResourceName);
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the handle from Api.CreateSound, or 0 when nothing was created. transform is
        /// forwarded as the bind target and also affects the category choice; maskEffect is
        /// forwarded unchanged.
        /// </summary>
        public static int Play(
            StateSoundType type, string id, UnitSheet2.UnitRecord charaSpecElem
            , Transform transform, bool maskEffect
        )
        {
            // 0 is the handle returned on every early-out path, so callers can test against it.
            int soundHandle = 0;
            if (type == StateSoundType.None)
            {
                return soundHandle;
            }

            RecordSheet3.Record elem = RecordSheet3.Find(id);
            if (elem != null)
            {
                int packIndex = -1;
                string name = string.Empty;
                // Same lookup as IsPlay; the two methods must stay in step, or IsPlay can report a
                // sound that Play resolves differently.
                GetData(type, elem, ref packIndex, ref name);

                string damageSoundResourceName = string.Empty;
                switch (packIndex)
                {
                    case 0:
                        damageSoundResourceName = charaSpecElem.GetText24();
                        break;
                    case 1:
                        damageSoundResourceName = charaSpecElem.GetText26();
                        break;
                    case 2:
                        damageSoundResourceName = charaSpecElem.GetText27();
                        break;
                    case 3:
                        damageSoundResourceName = charaSpecElem.GetText28();
                        break;
                }

                if (!string.IsNullOrEmpty(damageSoundResourceName) && !string.IsNullOrEmpty(name))
                {
                    damageSoundResourceName = Api.GetSoundResourceName(damageSoundResourceName);
                    SoundManager.SoundCategory category;
                    // Pack 0 becomes a positional Field_3D sound when a transform is given and
                    // plain Field when it is null. Packs 1 to 3 always use Voice. For example,
                    // pack 0 with transform null gives Field, and pack 2 gives Voice whatever the
                    // transform.
                    if (packIndex == 0)
                    {
                        category = SoundManager.SoundCategory.Field_3D;
                        if (transform == null)
                        {
                            category = SoundManager.SoundCategory.Field;
                        }
                    }
                    else
                    {
                        category = SoundManager.SoundCategory.Voice;
                    }

                    // 街アウトフレーム用の処理
                    int maxVoicePlayNum = -1;
                    // Each condition needs its first flag set and its second flag unset, and
                    // either one alone sets the limit to 0.
                    if( Ixrelin.Db.Api.IsStoryFlag( "sf1_102_mog_dead" ) && Ixrelin.Db.Api.IsStoryFlag( "ClearRegion0102" ) == false )
                    {
                        maxVoicePlayNum = 0;
                    }
                    // 73章対応
                    if( id[0] == 's' && Ixrelin.Db.Api.IsStoryFlag( "sf1_113_stat_start" ) && Ixrelin.Db.Api.IsStoryFlag( "sf1_113_stat_chaos3" ) == false )
                    {
                        maxVoicePlayNum = 0;
                    }

                    // Apart from the category, resource, cue, bind target, maskEffect and voice
                    // limit, every argument here is a fixed constant.
                    soundHandle = Api.CreateSound(
                        category
                        , damageSoundResourceName
                        , name
                        , 1f
                        , 0
                        , 0
                        , Vector3.zero
                        , transform
                        , maskEffect
                        , -1
                        , maxVoicePlayNum
                        , 1f
                    );
                }
            }

            return soundHandle;
        }

        /// <summary>
        /// When elem is null, or the type has no case (such as None), packIndex and name are left
        /// untouched, so the callers' defaults of -1 and an empty string survive.
        /// </summary>
        private static void GetData(StateSoundType type, RecordSheet3.Record elem, ref int packIndex, ref string name)
        {
            if (elem != null)
            {
                switch (type)
                {
                    // Damage0 is value 0, so its pack index comes from byte column 01 and its cue
                    // from text column 02; every later case shifts both columns by one.
                    case StateSoundType.Damage0:
                        packIndex = elem.GetByteValue01();
                        name = elem.GetTextValue02();
                        break;
                    case StateSoundType.Damage1:
                        packIndex = elem.GetByteValue02();
                        name = elem.GetTextValue03();
                        break;
                    case StateSoundType.Dying:
                        packIndex = elem.GetByteValue03();
                        name = elem.GetTextValue04();
                        break;
                    case StateSoundType.Break:
                        packIndex = elem.GetByteValue04();
                        name = elem.GetTextValue05();
                        break;
                    case StateSoundType.Dead:
                        packIndex = elem.GetByteValue05();
                        name = elem.GetTextValue06();
                        break;
                    case StateSoundType.Revive:
                        packIndex = elem.GetByteValue06();
                        name = elem.GetTextValue07();
                        break;
                    case StateSoundType.GiveUp:
                        packIndex = elem.GetByteValue07();
                        name = elem.GetTextValue08();
                        break;
                    case StateSoundType.Run:
                        packIndex = elem.GetByteValue08();
                        name = elem.GetTextValue09();
                        break;
                    case StateSoundType.NormalAttack:
                        packIndex = elem.GetByteValue09();
                        name = elem.GetTextValue10();
                        break;
                    case StateSoundType.TargetDead:
                        packIndex = elem.GetByteValue10();
                        name = elem.GetTextValue11();
                        break;
                    case StateSoundType.TargetBreak:
                        packIndex = elem.GetByteValue11();
                        name = elem.GetTextValue12();
                        break;
                    // The card ability cues start at CardAbilityPhy0 = 11, which reads byte 12 and
                    // text 13.
                    case StateSoundType.CardAbilityPhy0:
                        packIndex = elem.GetByteValue12();
                        name = elem.GetTextValue13();
                        break;
                    case StateSoundType.CardAbilityPhy1:
                        packIndex = elem.GetByteValue13();
                        name = elem.GetTextValue14();
                        break;
                    case StateSoundType.CardAbilityPhy2:
                        packIndex = elem.GetByteValue14();
                        name = elem.GetTextValue15();
                        break;
                    case StateSoundType.CardAbilityMagic0:
                        packIndex = elem.GetByteValue15();
                        name = elem.GetTextValue16();
                        break;
                    case StateSoundType.CardAbilityMagic1:
                        packIndex = elem.GetByteValue16();
                        name = elem.GetTextValue17();
                        break;
                    case StateSoundType.CardAbilityMagic2:
                        packIndex = elem.GetByteValue17();
                        name = elem.GetTextValue18();
                        break;
                    case StateSoundType.CardAbilityAttribute0:
                        packIndex = elem.GetByteValue18();
                        name = elem.GetTextValue19();
                        break;
                    case StateSoundType.CardAbilityAttribute1:
                        packIndex = elem.GetByteValue19();
                        name = elem.GetTextValue20();
                        break;
                    case StateSoundType.CardAbilityAttribute2:
                        packIndex = elem.GetByteValue20();
                        name = elem.GetTextValue21();
                        break;
                    case StateSoundType.CardAbilityAttribute3:
                        packIndex = elem.GetByteValue21();
                        name = elem.GetTextValue22();
                        break;
                    case StateSoundType.CardAbilitySupport0:
                        packIndex = elem.GetByteValue22();
                        name = elem.GetTextValue23();
                        break;
                    case StateSoundType.CardAbilitySupport1:
                        packIndex = elem.GetByteValue23();
                        name = elem.GetTextValue24();
                        break;
                    // The absorb cues start at AbsorbBegin0 = 23, which reads byte 24 and text 25.
                    case StateSoundType.AbsorbBegin0:
                        packIndex = elem.GetByteValue24();
                        name = elem.GetTextValue25();
                        break;
                    case StateSoundType.AbsorbEnd0:
                        packIndex = elem.GetByteValue25();
                        name = elem.GetTextValue26();
                        break;
                    case StateSoundType.AbsorbBegin1:
                        packIndex = elem.GetByteValue26();
                        name = elem.GetTextValue27();
                        break;
                    case StateSoundType.AbsorbEnd1:
                        packIndex = elem.GetByteValue27();
                        name = elem.GetTextValue28();
                        break;
                    case StateSoundType.JobChange:
                        packIndex = elem.GetByteValue28();
                        name = elem.GetTextValue29();
                        break;
                    // BattleStart0 is 28, which reads byte 29 and text 30.
                    case StateSoundType.BattleStart0:
                        packIndex = elem.GetByteValue29();
                        name = elem.GetTextValue30();
                        break;
                    case StateSoundType.BattleStart1:
                        packIndex = elem.GetByteValue30();
                        name = elem.GetTextValue31();
                        break;
                    case StateSoundType.BattleWin0:
                        packIndex = elem.GetByteValue31();
                        name = elem.GetTextValue32();
                        break;
                    case StateSoundType.BattleWin1:
                        packIndex = elem.GetByteValue32();
                        name = elem.GetTextValue33();
                        break;
                    // Ability0 is 32, which reads byte 33 and text 34.
                    case StateSoundType.Ability0:
                        packIndex = elem.GetByteValue33();
                        name = elem.GetTextValue34();
                        break;
                    case StateSoundType.Ability1:
                        packIndex = elem.GetByteValue34();
                        name = elem.GetTextValue35();
                        break;
                    case StateSoundType.Ability2:
                        packIndex = elem.GetByteValue35();
                        name = elem.GetTextValue36();
                        break;
                    case StateSoundType.Ability3:
                        packIndex = elem.GetByteValue36();
                        name = elem.GetTextValue37();
                        break;
                    case StateSoundType.Ability4:
                        packIndex = elem.GetByteValue37();
                        name = elem.GetTextValue38();
                        break;
                    case StateSoundType.Ability5:
                        packIndex = elem.GetByteValue38();
                        name = elem.GetTextValue39();
                        break;
                    case StateSoundType.Ability6:
                        packIndex = elem.GetByteValue39();
                        name = elem.GetTextValue40();
                        break;
                    // Ability7 is 39 and reads byte 40 and text 41, the highest columns used.
                    case StateSoundType.Ability7:
                        packIndex = elem.GetByteValue40();
                        name = elem.GetTextValue41();
                        break;
                }
            }
        }
    }
}
