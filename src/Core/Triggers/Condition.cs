namespace GalsaNia.BW.Game.Core.Triggers
{
    /// <summary>
    /// Decides whether a fired trigger runs its actions.
    /// </summary>
    public abstract class Condition
    {
        public virtual void RegisterWithGame(Game.GameInstance game)
        {
        }

        public abstract bool Evaluate(IEventContext iEventContext);

        public virtual void UnregisterFrom()
        {
        }

        public void Dispose()
        {
            UnregisterFrom();
        }
    }
}
