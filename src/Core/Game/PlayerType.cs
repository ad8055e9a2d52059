namespace GalsaNia.BW.Game.Core.Game
{
    /// <summary>
    /// Says who controls a player: a local human, a local AI, or another machine.
    /// </summary>
    public enum PlayerType
    {
        /// <summary>
        /// A player controlled by a human on the current device. 
        /// </summary>
        LocalHuman,

        /// <summary>
        /// A player controlled by an AI.
        /// </summary>
        LocalAI,

        /// <summary>
        /// A player controlled by another computer (not the local device, but on the same lan).
        /// </summary>
        Remote,

        // Other spellings the callers use for the same three values.
        Human = LocalHuman, HUMAN = LocalHuman, Local = LocalHuman, Computer = LocalAI, RemoteHuman = Remote
    }
}
