/*
 * Fills a battle ability help panel. Setting the name or description stores the string and shows
 * its GUI-text form in the matching label when that label is assigned. The target type is read
 * from and written to the damage-target icon. SetAbilitySkill shows one skill icon slot per skill
 * and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;
using static Ixrelin.Gui.Constants;

/// <summary>
/// 能力ヘルプ表示オブジェクトです。
/// </summary>
public class GuiBattleAbilityHelp : MonoBehaviour
{
    /// <summary>
    /// 能力名表示ラベル。
    /// </summary>
    public UILabel abilityNameLabel;

    /// <summary>
    /// 能力説明表示ラベル。
    /// </summary>
    public UILabel abilityDescriptionLabel;

    /// <summary>
    /// スキルアイコン。
    /// </summary>
    public GuiBattleControlReference[] abilitySkillIcon = new GuiBattleControlReference[0];

    /// <summary>
    /// ダメージ対象タイプ。
    /// </summary>
    public GuiBattleDamageTargetIcon damageTargetIcon;

    /// <summary>
    /// 能力名。
    /// </summary>
    private string abilityName;

    /// <summary>
    /// 能力名を取得または設定します。
    /// </summary>
    public string AbilityName
    {
        get { return abilityName; }
        set
        {
            if (abilityNameLabel != null)
            {
                // The label gets value.GetGuiText(), while the field keeps the string as given.
                abilityNameLabel.SetText(value.GetGuiText());
            }
            abilityName = value;
        }
    }

    /// <summary>
    /// 能力説明文。
    /// </summary>
    private string abilityDescription;

    /// <summary>
    /// 能力説明文を取得または設定します。
    /// </summary>
    public string AbilityDescription
    {
        get { return abilityDescription; }
        set
        {
            if (abilityDescriptionLabel != null)
            {
                abilityDescriptionLabel.SetText(value.GetGuiText());
            }
            abilityDescription = value;
        }
    }

    /// <summary>
    /// 能力のダメージ対象タイプを取得または設定します。
    /// </summary>
    public Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE TargetType
    {
        // Reads CARD_ABILITY_TARGET_TYPE_MAX when no icon is assigned; writes are then dropped.
        get { return damageTargetIcon != null ? damageTargetIcon.DamageTarget : Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_MAX; }
        set
        {
            if (damageTargetIcon != null)
            {
                damageTargetIcon.DamageTarget = value;
            }
        }
    }

    /// <summary>
    /// スキルアイコンを設定します。
    /// </summary>
    /// <param name="items">スキルのリスト。</param>
    public void SetAbilitySkill(List<DbManager.AbilitySkillItem> items)
    {
        if (items.Count > 0)
        {
            // Fills slots up to the smaller count, and extra skills beyond the slots are left out.
            // With 2 skills and 4 slots, slots 0 and 1 are filled.
            for (int i = 0; i < items.Count && i < abilitySkillIcon.Length; i++)
            {
                abilitySkillIcon[i].Instance.SetActive(true);
                GuiBattleAbilitySkillIcon target = abilitySkillIcon[i].Instance.GetComponent<GuiBattleAbilitySkillIcon>();
                target.SpriteName = items[i].image_name;
                target.SkillName = items[i].GetName();
                target.MainText = items[i].GetHelp();
                target.OwnerObject = this.gameObject;
            }
        }

        if (abilitySkillIcon != null)
        {
            // Hides the slots past the skill count: slots 2 and 3 in that example.
            for (int i = items.Count; i < abilitySkillIcon.Length; i++)
            {
                abilitySkillIcon[i].Instance.SetActive(false);
            }
        }
    }
}
