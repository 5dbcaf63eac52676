namespace Ixrelin.Effect.Constants
{
    /// <summary>
    /// Menu effects in the resident effect pack. The name of a value is the name of its prefab;
    /// none plays nothing. Callers offset some values by an element index, so each numbered series
    /// keeps its order.
    /// </summary>
    public enum MenuEffectResident
    {
        none,
        m_area_001,
        m_area_002,
        m_auto_break,
        m_break_002,
        m_cardlvup_001,
        m_chaos_001,
        m_element_fade_01,
        m_element_light_01,
        m_enemy_pop_000,
        m_enemy_pop_001,
        m_enemy_pop_002,
        m_enemy_pop_003,
        m_enemy_pop_004,
        m_enemy_pop_005,
        m_enemy_pop_006,
        m_enemy_pop_007,
        m_enemy_pop_008,
        m_enemy_pop_009,
        m_gousei_001,
        m_gousei_002,
        m_gousei_003,
        m_gousei_004,
        m_gousei_005,
        m_heal_001,
        m_hirameki_001,
        m_housyu_001,
        m_housyu_002,
        m_housyu_003,
        m_ja_001,
        m_light_001,
        m_lootrock_001,
        m_ouen_001,
        m_saihou_001,
        m_touch_001,
        m_touch_002,
        menu_card_001,
        ui_binder_01,
        ui_binder_02,
    }
}
