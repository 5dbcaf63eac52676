/*
 * Decides, for each area object, whether an overlay icon (boss, hidden caution, goal, element
 * influence or region map icon) should sit over it, and creates, rebuilds or removes that icon.
 * Each subclass builds an icon name from the object's current state with GetCreateIconName and
 * compares it with IconObjectName, so a changed name means the icon must be rebuilt.
 * UpdateStackAction queues a keyed stack action and sets Hold before an icon first appears.
 * UpdateCreateIcon then creates the icon and registers its widgets and tweeners in the caller's
 * lists, which DestoryIcon later unregisters. Push and Pop swap the sprites in
 * _managmentIconSpriteList between a clear sprite and their stored names.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class GuiFieldMenu : GuiProduct
{
    /// <summary>
    /// エリア内のオブジェクトに一時的に被せるゲーム世界ではないアイコンを一括管理するクラス
    /// </summary>
    public partial class GadgetAroundIcon
    {
        /// <summary>
        /// Does nothing when no icon exists. Otherwise it drops any pending hide action, optionally
        /// plays a depop effect and sound at the icon's last spot, unregisters the icon's
        /// components from the three caller lists and destroys the icon through the field menu by
        /// object name.
        /// </summary>
        public void DestoryIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList, string depopEffect, string depopSe)
        {
            if (_iconObj != null)
            {
                // The RecordSheet10 record for this gadget supplies the rank that forms the
                // pending hide action's key.
                var actionIconInfo = Ixrelin.DataSheet.RecordSheet10.Find(info.m_strName);
                // The rank is zero-padded to two digits, so rank 3 gives "aHideRegionMapIcon03".
                string key = "aHideRegionMapIcon" + actionIconInfo.GetRank().ToString("D2");
                if (_stackAction.Contains(key))
                {
                    _stackAction.Remove(key);
                }

                // Every call in this document passes empty strings for depopEffect and depopSe, so
                // from these callers the teardown is silent and shows no effect.
                if (!string.IsNullOrEmpty(depopEffect))
                {
                    // The attach object is created once and reused on later destroys. It stays
                    // alive after the icon is gone until Finish destroys it.
                    if (_depopEffectAttachObj == null)
                    {
                        _depopEffectAttachObj = new GameObject(info.m_strName + "/depopEffectAttachObj");
                    }

                    // Copying the icon's parent, scale, position and rotation makes the effect
                    // play where the icon was. The icon itself is destroyed at the end of this
                    // method, so it cannot host the effect.
                    _depopEffectAttachObj.transform.parent = _iconObj.transform.parent;
                    _depopEffectAttachObj.transform.localScale = _iconObj.transform.localScale;
                    _depopEffectAttachObj.transform.localPosition = _iconObj.transform.localPosition;
                    _depopEffectAttachObj.transform.localRotation = _iconObj.transform.localRotation;

                    Ixrelin.Effect.Api.CreateMenuEffect(depopEffect, _depopEffectAttachObj);
                }

                if (!string.IsNullOrEmpty(depopSe))
                {
                    Ixrelin.Gui.Api.GetFieldMenu().PlaySe(
                        "Resident",
                        depopSe,
                        PlaySeOption.OneFrameMarge
                    );
                }

                // The same predicates used when the icon was registered (IsTrue for widgets,
                // IsUITweenerShowLoop for tweeners) select the components to remove, so the lists
                // lose exactly what AddComponentList put in.
                RemoveComponentList<UIWidget>(_iconObj, ref widgetAlwayChangeList, IsTrue);
                RemoveComponentList<UIWidget>(_iconObj, ref widgetList, IsTrue);
                RemoveComponentList<UITweener>(_iconObj, ref tweenrList, IsUITweenerShowLoop);

                // Destruction goes by the GameObject name, which is the createIcon string passed
                // to CreateIcon when the icon was built.
                Ixrelin.Gui.Api.GetFieldMenu().DestroyControl(_iconObj.name);
            }
        }

        /// <summary>
        /// Replaces every managed sprite with "icon_claer" from the resident atlas. Each pair's Key
        /// is the sprite target and its Value is the sprite name that Pop restores. A null list
        /// leaves everything unchanged.
        /// </summary>
        public void Push()
        {
            if (_managmentIconSpriteList != null)
            {
                for (int lp = 0; lp < _managmentIconSpriteList.Count; lp++)
                {
                    var kvp = _managmentIconSpriteList[lp];
                    // The atlas is fetched from GuiManager's ResidentAtlas, not from the
                    // management icon atlas that Pop uses.
                    UIAtlas atlas = Ixrelin.Gui.GuiManager.Instance.GetAtlas(Ixrelin.Gui.GuiManager.AtlasResource.ResidentAtlas);
                    Ixrelin.Gui.Util.SetSprite(kvp.Key, "icon_claer", atlas);
                }
            }
        }

        /// <summary>
        /// Restores every managed sprite to the name stored in its pair's Value, taken from the
        /// field menu's ResidentManagementIconAtlas, which undoes Push. Calling it without a prior
        /// Push just reapplies the stored names.
        /// </summary>
        public void Pop()
        {
            if (_managmentIconSpriteList != null)
            {
                for (int lp = 0; lp < _managmentIconSpriteList.Count; lp++)
                {
                    var kvp = _managmentIconSpriteList[lp];

                    GuiFieldMenu fieldMenu = Ixrelin.Gui.Api.GetFieldMenu();
                    UIAtlas atlas = fieldMenu.ResidentManagementIconAtlas.GetAtlas();

                    Ixrelin.Gui.Util.SetSprite(kvp.Key, kvp.Value, atlas);
                }
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Finish()
        {
            // Only the depop effect attach object is released here. The icon itself is removed
            // through DestoryIcon.
            if (_depopEffectAttachObj != null)
            {
                GameObject.Destroy(_depopEffectAttachObj);
            }
        }
    }

    /// <summary>
    /// エリア内のオブジェクトに一時的に被せるゲーム世界ではないアイコン
    /// </summary>
    public class GadgetAroundIconBoss : GadgetAroundIcon
    {
        public GadgetAroundIconBoss()
        {
        }

        /// <summary>
        /// 表示する対象かどうか
        /// </summary>
        public override bool IsVisible(GadgetInfo info)
        {
            // These defaults are overwritten by GetVisibleBossHidden through its out parameters.
            bool visibleBoss = false;
            bool visibleHidden = false;
            string stepBattle = string.Empty;
            info.GetVisibleBossHidden(out visibleBoss, out visibleHidden, out stepBattle);

            // When the current region's SheetData2 record has a non-empty remark, the remark names
            // a RecordSheet2 entry, and that entry's region map icon visibility check can veto the
            // boss icon. If the check passes, control falls through to the flag test, so this
            // override can hide a boss icon but never force one to show.
            var regionInfo = Ixrelin.DataSheet.SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
            if (!string.IsNullOrEmpty(regionInfo.GetRemark()))
            {
                bool forceCreate = false;
                var regionMapIconInfo = Ixrelin.DataSheet.RecordSheet2.Find(regionInfo.GetRemark());
                forceCreate = GadgetAroundIconRegionMapIcon.IsVisibleRegionMapIcon(regionMapIconInfo);
                if (!forceCreate)
                {
                    return false;
                }
            }

            // The icon is shown when either the boss flag or the hidden flag is set.
            return visibleBoss || visibleHidden;
        }


        /// <summary>
        /// スタックアクション更新
        /// </summary>
        public override void UpdateStackAction(GadgetInfo info)
        {
            // While Hold is set, nothing more is queued for this icon.
            if (Hold)
            {
                return;
            }

            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);
            // An action is queued only for the first appearance of a boss icon: the new name is
            // non-empty, no icon is shown yet and the boss flag is set. A hidden-only state or a
            // rename of an existing icon queues nothing. Gadget index 5 gives "aHitBoss05".
            if (!string.IsNullOrEmpty(createIcon) && createIcon != nowIcon)
            {
                bool visibleBoss = false;
                bool visibleHidden = false;
                string stepBattle = string.Empty;
                info.GetVisibleBossHidden(out visibleBoss, out visibleHidden, out stepBattle);

                if (string.IsNullOrEmpty(nowIcon) && visibleBoss)
                {
                    Hold = true;
                    AddStackAction("aHitBoss" + info.regionLocalServerUniqueIndex.ToString("D2"));
                }
            }
        }

        /// <summary>
        /// 生成するアイコンスプライト名を取得
        /// </summary>
        /// <returns>生成するアイコンスプライト名</returns>
        public override string GetCreateIconName(GadgetInfo info)
        {
            // Builds "<name>/hidden/<type>/<colors>" or "<name>/boss/<type>/<colors>", with the
            // hidden flag taking priority. Returns an empty string when neither flag is set.
            string bossKey = string.Empty;
            bool visibleBoss = false;
            bool visibleHidden = false;

            string stepBattle = string.Empty;

            info.GetVisibleBossHidden(out visibleBoss, out visibleHidden, out stepBattle);

            BossIconType bit = BossIconType.NormalBoss;
            Ixrelin.Effect.Constants.MenuEffectResident me = Ixrelin.Effect.Constants.MenuEffectResident.m_enemy_pop_000;
            List<List<Color>> lClC = null;
            string sound = string.Empty;
            // Without a step battle, the type stays NormalBoss and the color lists stay null, so
            // the name still holds a type number and whatever GetBossColorString returns for null.
            if (!string.IsNullOrEmpty(stepBattle))
            {
                // The last battle action of the step battle sequence is parsed into an ActionInfo,
                // whose Action selects the icon type, effect, colors and sound.
                string lastBattleAction = Ixrelin.Field.Api.GetLastBattleAction(stepBattle);
                Ixrelin.Field.ActionInfo actionInfo = new Ixrelin.Field.ActionInfo(string.Empty, lastBattleAction);
                GuiFieldMenu.GetBossIconInfo(actionInfo.Action, out bit, out me, out lClC, out sound);
            }

            // The type is written as its integer value and the colors as a string, so a change in
            // either produces a new name. UpdateCreateIcon treats a new name as a reason to
            // rebuild the icon.
            string lastEncounterAction = ((int)bit).ToString() + "/" + GetBossColorString(lClC);

            if (visibleHidden)
            {
                bossKey = info.m_strName + "/hidden/" + lastEncounterAction;
            }
            else if (visibleBoss)
            {
                bossKey = info.m_strName + "/boss/" + lastEncounterAction;
            }

            return bossKey;
        }

        /// <summary>
        /// アイコンの生成／更新
        /// </summary>
        public override void UpdateCreateIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
        {
            // A rebuild happens only when the name changed, IsVisibleHold is true and the gadget
            // is active. When the icon exists but IsVisibleHold is false, it is destroyed. An
            // unchanged name does nothing.
            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);

            bool dontUnregist = IsVisibleHold(info);

            if (nowIcon != createIcon && dontUnregist && info.IsActive())
            {
                if (!string.IsNullOrEmpty(nowIcon))
                {
                    // The old icon is removed silently, with no depop effect or sound, before the
                    // replacement is created.
                    DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, string.Empty, string.Empty);
                }

                // The position marker is looked up by the icon path of this gadget's RecordSheet10
                // record.
                var position_marker_srt = Ixrelin.Field.Api.FindPositionMarker(Ixrelin.DataSheet.RecordSheet10.Find(info.m_strName).GetIconPath());

                // Offsets come from resident floats with fallbacks. The top-right offset defaults
                // to (80, 80) and the small one to (60, 60). The chaos and big saboten extras
                // default to zero.
                Vector3 adjust = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRightX", 80f), Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRgihtY", 80f));
                Vector3 adjustSmall = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRightX", 60f), Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRgihtY", 60f));
                Vector3 adjust2 = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRightX", 80f), Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRgihtY", -80f));
                Vector3 adjust2Small = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRightX", 60f), Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRgihtY", -60f));

                Vector3 adjustAddBigSaboten = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetX", 0f), Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetY", 0f), 0.0f);
                Vector3 adjustAddChaos = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetX", 0f), Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetY", 0f), 0.0f);

                Vector3 adjustGoal = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetX", -20f), Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetY", -20f), 0.0f);

                // The action here comes from GetBossActionSequence, and its icon data is read only
                // when the last action is a battle. Otherwise the type stays NormalBoss with null
                // colors and an empty burst sound.
                string actionSequence = info.GetBossActionSequence();
                string lastBattleAction = Ixrelin.Field.Api.GetLastBattleAction(actionSequence);
                Ixrelin.Field.ActionInfo actionInfo = new Ixrelin.Field.ActionInfo(string.Empty, lastBattleAction);

                List<List<Color>> lClC = null;
                string sound = string.Empty;
                Ixrelin.Effect.Constants.MenuEffectResident me = Ixrelin.Effect.Constants.MenuEffectResident.m_enemy_pop_000;
                string burstSound = string.Empty;
                BossIconType bit = BossIconType.NormalBoss;
                if (actionInfo.IsBattle())
                {
                    GuiFieldMenu.GetBossIconInfo(actionInfo.Action, out bit, out me, out lClC, out burstSound);
                }

                // The gadget's local position is the fallback. With a marker, the marker position
                // is scaled component-wise by the field menu's base scale.
                Vector3 pos = info.m_Obj.transform.localPosition;
                if (position_marker_srt != null)
                {
                    pos = position_marker_srt.position;
                    pos.Scale(Ixrelin.Gui.Api.GetFieldMenu().GetBaseScale());
                }

                // Example: a marker at (100, 200) with base scale (1, 1) and telepo false ends at
                // (160, 260) with the default small offset.
                if (info.telepo)
                {
                    pos += adjust;
                }
                else
                {
                    pos += adjustSmall;
                }

                // The child tag used later to find the sprite that is recolored.
                string tagName = "Sprite_BossIcon";

                string menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldBossIcon.ToString();

                // NormalBoss and NormalSaboten switch to the second boss icon resource when more
                // than one color list exists. ChaosBoss and BigSaboten use their own resources and
                // add their extra offsets, and ChaosBoss also changes the tag.
                if (bit == BossIconType.NormalBoss)
                {
                    if (lClC != null && lClC.Count > 1)
                    {
                        menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldBossIcon2.ToString();
                    }
                    else
                    {
                        menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldBossIcon.ToString();
                    }
                }
                else if (bit == BossIconType.ChaosBoss)
                {
                    menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldChaosIcon.ToString();
                    pos += adjustAddChaos;
                    tagName = "Sprite_ChaosIcon";
                }
                else if (bit == BossIconType.NormalSaboten)
                {
                    if (lClC.Count > 1)
                    {
                        menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldBossIcon2.ToString();
                    }
                    else
                    {
                        menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldBossIcon.ToString();
                    }
                }
                else if (bit == BossIconType.BigSaboten)
                {
                    menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldBossIconBig.ToString();
                    pos += adjustAddBigSaboten;
                }

                bool isDefaultIcon = true;
                bool playEffect = true;
                // A hidden icon overrides the resource chosen by type with the caution icon and
                // its tag. It also turns off the pop effect and the saboten sprite swap below.
                if (createIcon.Contains("/hidden/"))
                {
                    menuRes = Ixrelin.Gui.GuiManager.ResidentResource.g_FieldCautionIcon.ToString();
                    tagName = "Sprite_Caution";
                    playEffect = false;
                    isDefaultIcon = false;
                }

                // createIcon becomes the object's name, which DestoryIcon later uses to destroy
                // it.
                _iconObj = Ixrelin.Gui.Api.GetFieldMenu().CreateIcon(
                    menuRes,
                    createIcon,
                    pos,
                    Quaternion.identity,
                    Vector3.one
                );

                // The cycle color component is searched under "Sprite_BossIcon" whatever tagName
                // is. Each color list contributes its first color, so three lists give a
                // three-step cycle.
                var blink = Ixrelin.Gui.Util.GetComponent<GuiTweenCycleColor>(_iconObj, "Sprite_BossIcon", false);

                if (blink != null && lClC != null && lClC.Count > 0)
                {
                    blink.cycleColor = new UnityEngine.Color[lClC.Count];
                    for (int lp = 0; lp < lClC.Count; lp++)
                    {
                        blink.cycleColor[lp] = lClC[lp][0];
                    }
                }

                // The new icon's widgets and tweeners are registered in the caller's lists with
                // the same predicates DestoryIcon uses to remove them.
                AddComponentList<UIWidget>(_iconObj, ref widgetList, IsTrue);
                AddComponentList<UIWidget>(_iconObj, ref widgetAlwayChangeList, IsTrue);
                AddComponentList<UITweener>(_iconObj, ref tweenrList, IsUITweenerShowLoop);

                // A chaos icon colors its quad sprite with the first four colors of the first
                // list, so that list must hold at least four colors. Other icons take the first
                // color of the first list when lists exist.
                if (bit == BossIconType.ChaosBoss)
                {
                    var qcs = Ixrelin.Gui.Util.GetComponent<GuiQuadColorSprite>(_iconObj, tagName, false);
                    qcs.SetColor(lClC[0][0], lClC[0][1], lClC[0][2], lClC[0][3]);
                }
                else
                {
                    var sprite = Ixrelin.Gui.Util.GetComponent<UISprite>(_iconObj, tagName, false);
                    if (lClC != null)
                    {
                        sprite.color = lClC[0][0];
                    }

                    // Only non-hidden icons reach this. The local sound here holds a sprite name:
                    // both saboten types switch to "icon_regionmap_saboten", while boss types keep
                    // the prefab's sprite.
                    if (isDefaultIcon)
                    {
                        if (bit == BossIconType.NormalBoss)
                        {
                            sound = string.Empty;
                        }
                        else if (bit == BossIconType.ChaosBoss)
                        {
                            sound = string.Empty;
                        }
                        else if (bit == BossIconType.NormalSaboten)
                        {
                            sound = "icon_regionmap_saboten";
                        }
                        else if (bit == BossIconType.BigSaboten)
                        {
                            sound = "icon_regionmap_saboten";
                        }

                        if (!string.IsNullOrEmpty(sound))
                        {
                            sprite.spriteName = sound;
                        }
                    }
                }

                // The region override starts from the type's burst sound.
                // UpdateOverrideRegionMapIcon may replace the effect, burst sound and depop
                // values, and it fills _managmentIconSpriteList for Push and Pop.
                string regionMapIconOptionEffect = string.Empty;
                string regionBurstSound = burstSound;
                string regionDepopEffect = string.Empty;
                string regionDepopSound = string.Empty;
                var regionInfo = Ixrelin.DataSheet.SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
                if (!string.IsNullOrEmpty(regionInfo.GetRemark()))
                {
                    var regionMapIconInfo = Ixrelin.DataSheet.RecordSheet2.Find(regionInfo.GetRemark());
                    GadgetAroundIconRegionMapIcon.UpdateOverrideRegionMapIcon(out regionMapIconOptionEffect, out regionBurstSound, out regionDepopEffect, out regionDepopSound, regionMapIconInfo, _iconObj, ref _managmentIconSpriteList);
                }

                // The pop effect and sound play only in the EVENT_ON_FIELD_IDLE zone state and
                // never for a hidden icon. A region override effect wins over the type's effect,
                // and a non-empty region burst sound wins over the type's sound.
                if (Ixrelin.Zone.Api.GetZoneState() == Ixrelin.Zone.ZoneStateMachine.ZoneState.ZoneState_EVENT_ON_FIELD_IDLE
                    && playEffect
                    )
                {
                    if (!string.IsNullOrEmpty(regionMapIconOptionEffect))
                    {
                        Ixrelin.Effect.Api.CreateMenuEffect(regionMapIconOptionEffect, _iconObj);
                    }
                    else
                    {
                        Ixrelin.Effect.Api.CreateMenuEffect(me, _iconObj);
                    }
                    Ixrelin.Gui.Api.GetFieldMenu().PlaySe(
                        "Resident",
                        !string.IsNullOrEmpty(regionBurstSound) ? regionBurstSound : burstSound,
                        PlaySeOption.OneFrameMarge
                    );
                }
            }
            else if (_iconObj != null && !dontUnregist)
            {
                DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// エリア内のオブジェクトに一時的に被せるゲーム世界ではないアイコン
    /// </summary>
    public class GadgetAroundIconGoal : GadgetAroundIcon
    {
        public GadgetAroundIconGoal()
        {
        }

        /// <summary>
        /// 表示する対象かどうか
        /// </summary>
        public override bool IsVisible(GadgetInfo info)
        {
            // Visibility depends only on one bit of this gadget's localFlag in its state pool save
            // data.
            var state = Ixrelin.Field.Api.GetStatePoolSaveData(info.m_strName);
            if ((state.localFlag & 0x200000u) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// スタックアクション更新
        /// </summary>
        public override void UpdateStackAction(GadgetInfo info)
        {
            if (Hold)
            {
                return;
            }

            // The goal name is never empty, so an action is queued when no icon is shown yet and
            // the goal is visible. Gadget index 12 gives "aVisibleGoal12".
            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);
            if (!string.IsNullOrEmpty(createIcon) && createIcon != nowIcon
                && string.IsNullOrEmpty(nowIcon) && IsVisible(info)
                )
            {
                Hold = true;
                AddStackAction("aVisibleGoal" + info.regionLocalServerUniqueIndex.ToString("D2"));
            }
        }

        /// <summary>
        /// 生成するアイコンスプライト名を取得
        /// </summary>
        /// <returns>生成するアイコンスプライト名</returns>
        public override string GetCreateIconName(GadgetInfo info)
        {
            // The name is fixed per gadget, so once created this icon is never rebuilt for a name
            // change. It is only removed when IsVisibleHold turns false.
            return info.m_strName + "/goal";
        }

        /// <summary>
        /// アイコンの生成／更新
        /// </summary>
        public override void UpdateCreateIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
        {
            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);

            bool dontUnregist = IsVisibleHold(info);

            if (nowIcon != createIcon && dontUnregist && info.IsActive())
            {
                if (!string.IsNullOrEmpty(nowIcon))
                {
                    DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, string.Empty, string.Empty);
                }

                // The position is the gadget's local position plus the bottom-right offset, (80,
                // -80) or small (60, -60), plus the goal offset (-20, -20). With the defaults, a
                // gadget at the origin ends at (60, -100) with telepo and at (40, -80) without.
                Vector3 adjust = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRightX", 80f), Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRgihtY", 80f));
                Vector3 adjustSmall = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRightX", 60f), Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRgihtY", 60f));
                Vector3 adjust2 = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRightX", 80f), Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRgihtY", -80f));
                Vector3 adjust2Small = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRightX", 60f), Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRgihtY", -60f));

                Vector3 adjustAddBigSaboten = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetX", 0f), Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetY", 0f), 0.0f);
                Vector3 adjustAddChaos = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetX", 0f), Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetY", 0f), 0.0f);

                Vector3 adjustGoal = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetX", -20f), Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetY", -20f));


                Vector3 pos = info.m_Obj.transform.localPosition;

                if (info.telepo)
                {
                    pos += adjust2;
                }
                else
                {
                    pos += adjust2Small;
                }

                pos += adjustGoal;


                // This class uses the event icon resource and adds no recoloring or sprite swap
                // after creation.
                _iconObj = Ixrelin.Gui.Api.GetFieldMenu().CreateIcon(
                    Ixrelin.Gui.GuiManager.ResidentResource.g_FieldEventIcon.ToString(),
                    createIcon,
                    pos,
                    Quaternion.identity,
                    Vector3.one
                );


                AddComponentList<UIWidget>(_iconObj, ref widgetList, IsTrue);
                AddComponentList<UIWidget>(_iconObj, ref widgetAlwayChangeList, IsTrue);
                AddComponentList<UITweener>(_iconObj, ref tweenrList, IsUITweenerShowLoop);

                // The pop effect and event pop sound play only while the zone is in the
                // EVENT_ON_FIELD_IDLE state, so an icon created in other states appears silently.
                if (Ixrelin.Zone.Api.GetZoneState() == Ixrelin.Zone.ZoneStateMachine.ZoneState.ZoneState_EVENT_ON_FIELD_IDLE)
                {
                    var me = Ixrelin.Effect.Constants.MenuEffectResident.m_saihou_001;
                    Ixrelin.Effect.Api.CreateMenuEffect(me, _iconObj);
                    Ixrelin.Gui.Api.GetFieldMenu().PlaySe(
                        "Resident",
                        "system_se_event_pop",
                        PlaySeOption.OneFrameMarge
                    );
                }
            }
            else if (_iconObj != null && !dontUnregist)
            {
                DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// エリア内のオブジェクトに一時的に被せるゲーム世界ではないアイコン
    /// </summary>
    public class GadgetAroundIconElementInfluence : GadgetAroundIcon
    {
        public GadgetAroundIconElementInfluence()
        {
        }

        /// <summary>
        /// 表示する対象かどうか
        /// </summary>
        public override bool IsVisible(GadgetInfo info)
        {
            // A positive delay on the current region's SheetData2 record makes every gadget's icon
            // visible. Otherwise the gadget needs a target step battle (looked up with
            // JobType.None) whose sound index is positive.
            var regionElementInfluenceInfo = Ixrelin.DataSheet.SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
            if (regionElementInfluenceInfo.GetDelay() > 0)
            {
                return true;
            }

            var influenceInfo = Ixrelin.Field.Api.GetTargetStepBattle(info.m_strName, Ixrelin.App.Api.JobType.None);
            if (influenceInfo != null &&
                influenceInfo.GetSoundIndex() > 0
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// スタックアクション更新
        /// </summary>
        public override void UpdateStackAction(GadgetInfo info)
        {
            if (Hold)
            {
                return;
            }

            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);
            // As with the goal icon, the name is never empty, so an action is queued only for the
            // first appearance while visible. Index 7 gives "aVisibleIconElementInfluence07".
            if (!string.IsNullOrEmpty(createIcon) && createIcon != nowIcon
                && string.IsNullOrEmpty(nowIcon) && IsVisible(info)
                )
            {
                Hold = true;
                AddStackAction("aVisibleIconElementInfluence" + info.regionLocalServerUniqueIndex.ToString("D2"));
            }
        }

        /// <summary>
        /// 生成するアイコンスプライト名を取得
        /// </summary>
        /// <returns>生成するアイコンスプライト名</returns>
        public override string GetCreateIconName(GadgetInfo info)
        {
            // A fixed name, so the icon is created at most once until IsVisibleHold turns false
            // and removes it.
            return info.m_strName + "/elementInf";
        }

        /// <summary>
        /// アイコンの生成／更新
        /// </summary>
        public override void UpdateCreateIcon(GadgetInfo info, ref LinkedList<UIWidget> widgetList, ref LinkedList<UIWidget> widgetAlwayChangeList, ref LinkedList<UITweener> tweenrList)
        {
            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);

            bool dontUnregist = IsVisibleHold(info);

            if (nowIcon != createIcon && dontUnregist && info.IsActive())
            {
                if (!string.IsNullOrEmpty(nowIcon))
                {
                    DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, string.Empty, string.Empty);
                }

                // The placement matches the goal icon: the bottom-right offset chosen by telepo,
                // plus the goal offset.
                Vector3 adjust = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRightX", 80f), Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetTopRgihtY", 80f));
                Vector3 adjustSmall = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRightX", 60f), Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetTopRgihtY", 60f));
                Vector3 adjust2 = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRightX", 80f), Ixrelin.Field.Api.GetResidentFloat("GadgetOffsetBottomRgihtY", -80f));
                Vector3 adjust2Small = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRightX", 60f), Ixrelin.Field.Api.GetResidentFloat("GadgetSmallOffsetBottomRgihtY", -60f));

                Vector3 adjustAddBigSaboten = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetX", 0f), Ixrelin.Field.Api.GetResidentFloat("GadgetBigSabotenAddOffsetY", 0f), 0.0f);
                Vector3 adjustAddChaos = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetX", 0f), Ixrelin.Field.Api.GetResidentFloat("GadgetChaosAddOffsetY", 0f), 0.0f);

                Vector3 adjustGoal = new Vector3(Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetX", -20f), Ixrelin.Field.Api.GetResidentFloat("GadgetGoalAddOffsetY", -20f));

                Vector3 pos = info.m_Obj.transform.localPosition;

                if (info.telepo)
                {
                    pos += adjust2;
                }
                else
                {
                    pos += adjust2Small;
                }

                pos += adjustGoal;

                // The element influence icon resource is used, with the same registration and
                // idle-state pop effect and sound as the goal icon.
                _iconObj = Ixrelin.Gui.Api.GetFieldMenu().CreateIcon(
                    Ixrelin.Gui.GuiManager.ResidentResource.g_FieldElementInfluenceIcon.ToString(),
                    createIcon,
                    pos,
                    Quaternion.identity,
                    Vector3.one
                );

                AddComponentList<UIWidget>(_iconObj, ref widgetList, IsTrue);
                AddComponentList<UIWidget>(_iconObj, ref widgetAlwayChangeList, IsTrue);
                AddComponentList<UITweener>(_iconObj, ref tweenrList, IsUITweenerShowLoop);

                if (Ixrelin.Zone.Api.GetZoneState() == Ixrelin.Zone.ZoneStateMachine.ZoneState.ZoneState_EVENT_ON_FIELD_IDLE)
                {
                    var me = Ixrelin.Effect.Constants.MenuEffectResident.m_saihou_001;
                    Ixrelin.Effect.Api.CreateMenuEffect(me, _iconObj);
                    Ixrelin.Gui.Api.GetFieldMenu().PlaySe(
                        "Resident",
                        "system_se_event_pop",
                        PlaySeOption.OneFrameMarge
                    );
                }
            }
            else if (_iconObj != null && !dontUnregist)
            {
                DestoryIcon(info, ref widgetList, ref widgetAlwayChangeList, ref tweenrList, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// エリア内のオブジェクトに一時的に被せるゲーム世界ではないアイコン
    /// </summary>
    public partial class GadgetAroundIconRegionMapIcon : GadgetAroundIcon
    {
        /// <summary>
        /// Set instead of queuing an action when the icon should appear but no zone action sequence
        /// exists.
        /// </summary>
        private bool _forceCreate = false;
        /// <summary>
        /// When either of these is non-empty, hiding a shown icon queues an "aHideRegionMapIcon"
        /// action instead of removing it silently.
        /// </summary>
        public string _depopEffect = string.Empty;
        public string _depopSe = string.Empty;

        public GadgetAroundIconRegionMapIcon()
        {
        }

        /// <summary>
        /// watch:KUZURETE_011タグ情報を返す
        /// </summary>
        private Ixrelin.DataSheet.RecordSheet2.Record _GetElementRegionMapIcon(GadgetInfo info)
        {
            // Follows the gadget's saved currentStateChange index to its state change name, then
            // to the RecordSheet21 record, whose Text118 names a RecordSheet2 entry. Returns null
            // when Text118 is empty.
            var state = Ixrelin.Field.Api.GetStatePoolSaveData(info.m_strName);
            var posInfo = Ixrelin.DataSheet.RecordSheet21.Find(Ixrelin.Field.Api.GetStateChangeNameFromServerUniqueIndex(state.currentStateChange));
            if (!string.IsNullOrEmpty(posInfo.GetText118()))
            {
                return Ixrelin.DataSheet.RecordSheet2.Find(posInfo.GetText118());
            }
            return null;
        }

        /// <summary>
        /// テロップが無くてもテレポ奥行き演出を試みる RegionMapIconExStateSheet.csv/RegionMapIconExEventDefine.csv によるオーバーライド処理
        /// </summary>
        public bool IsTelepoDepthChange(GadgetInfo info)
        {
            // A gadget with no region map icon record never requests the depth change.
            var regionMapIconInfo = _GetElementRegionMapIcon(info);
            if (regionMapIconInfo == null)
            {
                return false;
            }

            bool telepoDepChange = false;
            // Scans every flag of the record and returns true if any equals TelepoDepthChange.
            // Continuing after a match does not change the result.
            for (int lp = 0; lp < regionMapIconInfo.CountFlags(); lp++)
            {
                RegionMapIconOption iconOption = (RegionMapIconOption)regionMapIconInfo.GetFlag(lp);
                if (iconOption == RegionMapIconOption.TelepoDepthChange)
                {
                    telepoDepChange = true;
                }
            }
            return telepoDepChange;
        }


        /// <summary>
        /// 表示する対象かどうか
        /// </summary>
        public override bool IsVisible(GadgetInfo info)
        {
            // No record means not visible. Otherwise the same static check used by the boss icon's
            // region override decides.
            var regionMapIconInfo = _GetElementRegionMapIcon(info);
            if (regionMapIconInfo == null)
            {
                return false;
            }

            return IsVisibleRegionMapIcon(regionMapIconInfo);
        }

        /// <summary>
        /// スタックアクション更新
        /// </summary>
        public override void UpdateStackAction(GadgetInfo info)
        {
            if (Hold)
            {
                return;
            }

            string nowIcon = this.IconObjectName;
            string createIcon = GetCreateIconName(info);

            // The first branch handles appearance: with a new name, no icon shown and visibility,
            // it sets _forceCreate when no zone action sequence exists, or else sets Hold and
            // queues "aVisibleRegionMapIcon" plus the index.
            if (!string.IsNullOrEmpty(createIcon) && createIcon != nowIcon)
            {
                if (string.IsNullOrEmpty(nowIcon) && IsVisible(info))
                {
                    if (!Ixrelin.Zone.Api.IsExistZoneActionSequence())
                    {
                        _forceCreate = true;
                    }
                    else
                    {
                        Hold = true;
                        AddStackAction("aVisibleRegionMapIcon" + info.regionLocalServerUniqueIndex.ToString("D2"));
                    }
                }
            }
            else
            {
                // The second branch runs when the name is unchanged or empty. A shown icon that is
                // no longer visible and has a depop effect or sound queues "aHideRegionMapIcon"
                // plus the index, the key pattern DestoryIcon removes from the stack.
                if (!IsVisible(info) && !string.IsNullOrEmpty(nowIcon))
                {
                    if (!string.IsNullOrEmpty(_depopEffect) || !string.IsNullOrEmpty(_depopSe))
                    {
                        Hold = true;
                        AddStackAction("aHideRegionMapIcon" + info.regionLocalServerUniqueIndex.ToString("D2"));
                    }
                }
            }
        }

        /// <summary>
        /// 生成するアイコンスプライト名を取得
        /// </summary>
        /// <returns>生成するアイコンスプライト名</returns>
        public override string GetCreateIconName(GadgetInfo info)
        {
            // The name is "<gadget>/<record id>", so moving to a state with another record renames
            // the icon and triggers a rebuild. No record gives an empty name.
            var regionMapIconInfo = _GetElementRegionMapIcon(info);
            if (regionMapIconInfo != null)
            {
                return info.m_strName + "/" + regionMapIconInfo.GetRecordId();
            }
            return string.Empty;
        }
    }
}
