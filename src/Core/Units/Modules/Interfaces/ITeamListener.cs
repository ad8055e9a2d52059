using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    /// <summary>
    /// Denotes a listener for a <see cref="Unit"/>'s team change.
    /// </summary>
    internal interface ITeamListener
    {
        /// <summary>
        /// Indicates a team change (i.e. when <see cref="Unit"/> is conquered).
        /// </summary>
        /// <param name="oldTeam">The old team ID, where (0 >= <paramref name="oldTeam"/> < <see cref="Player.PlayerCount"/>)</param>
        /// <param name="newTeam">The new team ID, where (0 >= <paramref name="newTeam"/> < <see cref="Player.PlayerCount"/>)</param>
        /// <param name="triggered">Denotes, whether the change is triggered by an explicit team switch (a script that wants to switch a team explicitly)</param>
        void ChangeTeam(int oldTeam, int newTeam, bool triggered);
    }
}
