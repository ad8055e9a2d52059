/*
 * Mission target that counts as won when the owning team has the highest allied might once the
 * round limit has passed. Init subscribes to the processor's RoundStarted. Each round start
 * compares the previous round number with RoundLimit and runs check on a match. check sums each
 * team's might together with its allies' and sets Success when this team's sum is the highest.
 * Deinit unsubscribes and drops the processor and unit references, so Init must come before
 * Deinit.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class MightAfterRounds : MissionTarget
    {
        #region Fields

        private int roundLimit;

        #endregion

        #region Properties

        public int RoundLimit
        {
            get { return this.roundLimit; }
            set { this.roundLimit = value; }
        }

        #endregion

        #region Constructor

        public MightAfterRounds()
        {
            this.IsWinningCondition = true;
        }

        #endregion

        #region Methods

        public override void Init(GameProcessor processor, UnitManager units)
        {
            base.Init(processor, units);
            this._processor.RoundStarted += this._processor_RoundStarted;
        }

        public override void Reset()
        {
            base.Reset();
            this.State = MissionState.Started;
        }

        void _processor_RoundStarted(object sender, System.EventArgs e)
        {
            // With RoundLimit 5, check runs when CurrentRound becomes 6, that is, at the start of
            // the round after round 5.
            if (this._processor.CurrentRound - 1 == this.RoundLimit)
                this.check();
        }

        public override void Deinit()
        {
            this._processor.RoundStarted -= _processor_RoundStarted;
            this._processor = null;
            this._unitManager = null;
        }

        private void check()
        {
            // Returns early once Fullfilled is true, so a finished target is not evaluated again.
            if (this.Fullfilled)
                return;

            // Keyed by team, so several players on one team store that team's might once.
            var teamsMight = new Dictionary<int, int>();

            foreach (var team in this._processor.GetPlayers())
            {
                teamsMight[team.Team] = this._unitManager.GetTeamMight(team.Team);
            }

            int myMight = 0;
            int highestMight = 0;
            foreach (int team in teamsMight.Keys)
            {
                // Sums the might of every team that AreAllies pairs with this one. Example: 1:10,
                // 2:4, 3:12, with 1 and 2 allied and each team paired with itself, gives 14, 14
                // and 12.
                int count = teamsMight.Sum(kv => this._processor.AreAllies(kv.Key, team) ? kv.Value : 0);
                if (count > highestMight)
                    highestMight = count;
                if (team == this.Team)
                    myMight = count;
            }

            // Ties count as success. If this.Team is not among the players, myMight stays 0 and
            // succeeds only when every sum is 0.
            if (myMight == highestMight)
                this.State = MissionState.Success;
        }

        public override string GetStatusText(Translator translator)
        {
            // With a text token, the translated text receives the limit as the "rounds" parameter.
            // Otherwise an English fallback is returned.
            if (!string.IsNullOrEmpty(this.TextToken))
            {
                var parameters = new[] {new KeyValuePair<string, string>("rounds", this.RoundLimit.ToString())};
                return base.GetStatusText(translator, parameters);
            }
            return string.Format("Have most might after {0} rounds!", this.RoundLimit);
        }

        #endregion
    }
}
