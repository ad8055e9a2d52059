namespace GalsaNia.BW.Game.Core.Model
{
    /// <summary>
    /// Unknown is the zero value, so an unset field reads as Unknown.
    /// </summary>
    public enum OnlineMapType
    {
        Unknown,

        /// <summary>
        /// Wird von der API verwendet um multiplayer-Maps zu repräsentieren.
        /// </summary>
        Multiplayer,

        /// <summary>
        /// Wird von der API verwendet, um Challenges zu repräsentieren. (challenges -> challengeSettings and challengeRules)
        /// </summary>
        Challenge
    }
}
