/*
 * Defines a trigger action that unlocks a tutorial entry by id through the application's help
 * manager when executed. It also defines the loader that reads and writes this action as a node
 * with type "UnlockTutorial" and a "tutorialid" attribute.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Actions {
    /// <summary>
    /// This action unlocks a certain tutorial and will show it to the player
    /// </summary>
    public class UnlockTutorial : Action {
        /// <summary>
        /// The given tutorial-id should be unlocked in the game
        /// </summary>
        public int TutorialId { get; set; }

        public override void Execute(IEventContext e) {
            // Reads the help manager from the global GameApplication instance, not from a field
            // set in RegisterWithGame.
            GameApplication.Instance.HelpManager.UnlockTutorialEntry(this.TutorialId);
        }

        public override string ToString() {
            return string.Format("Unlock Tutorial {0}", this.TutorialId);
        }
    }

    /// <summary>
    /// Loader for the UnlockTutorial-Action
    /// </summary>
    public class UnlockTutorialActionLoader : ILoader<Action> {

        public Action Load(IGraphSerializer serializer) {
            string type = serializer.GetAttribute("type", "");
            if (type == "UnlockTutorial") {
                UnlockTutorial act = new UnlockTutorial();
                // A missing tutorialid attribute loads as id 0.
                act.TutorialId = serializer.GetAttribute<int>("tutorialid", 0);
                return act;
            }
            return null;
        }

        public bool Save(Action item, IGraphSerializer serializer) {
            // Any action that is not UnlockTutorial returns false and leaves the node untouched.
            UnlockTutorial act = item as UnlockTutorial;
            if (act != null) {
                serializer.SetAttribute("type", "UnlockTutorial");
                serializer.SetAttribute("tutorialid", act.TutorialId);
                return true;
            }
            return false;
        }

        public Action CreateNew() {
            return new UnlockTutorial();
        }

        public string Name {
            get { return "Unlock Tutorial Entry"; }
        }
    }
}
