public partial class DesertBossAI
{
    // The Race and GunPopup states of the boss state machine do nothing, as in CityBossAI; no code enters them.
    private void RaceState()
    {
    }

    /// <summary>
    /// Kept so BossStateManager has a handler for every DesertBossState value.
    /// </summary>
    private void GunPopupState()
    {
    }
}
