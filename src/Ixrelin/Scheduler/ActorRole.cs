namespace Ixrelin.Scheduler
{
    /// <summary>
    /// AppActor.actors の役割. Spec はカットシーン中の実体 (シネマアクター).
    /// </summary>
    public enum ActorRole
    {
        Spec = (int)Ixrelin.App.ActorMode.ActorMode_CINEMA,
    }
}
