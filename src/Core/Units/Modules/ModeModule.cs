/*
 * Runs a small state machine of named modes for a unit, where each mode has an aura, an optional
 * animation and skill, a hidden flag and transitions keyed by event name. Events come from self
 * interaction, which spends a Joker action and fires "interact", or from a UnitEffectOrder whose
 * Effect is used as the event name. A matching transition switches mode through setMode, which
 * swaps the aura, plays the animation and hides or reveals the unit. Modes must be added before
 * any lookup, because GetMode throws on unknown names. The current mode name is saved and restored
 * through a "mode" child node.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ModeModule : Module, IUnitSkillProvider, IUnitSelfInteractionProvider, IGamestateListener
    {
        public class Mode
        {
            public string name;
            public string aura;
            public string animation;
            public UnitSkill skill;
            public bool hiddenMode;
            public string eventName;
            /// <summary>
            /// Maps an event name to the mode to enter, and stays null until the first
            /// AddTransition.
            /// </summary>
            public Dictionary<string, string> transitions;

            public Mode(string name, string aura, string animation, bool hiddenMode)
            {
                this.hiddenMode = hiddenMode;
                this.name = name;
                this.aura = aura;
                this.animation = animation;
            }

            public void AddTransition(string eventName, string newMode)
            {
                if (transitions == null)
                    transitions = new Dictionary<string, string>();

                // Dictionary.Add throws on a duplicate event name, so each event has at most one
                // target per mode.
                transitions.Add(eventName, newMode);
            }
        }

        private Dictionary< string, Mode > _modes;
        private string _currentMode;

        private Properties.Aura _currentAura;

        private ActionModule _actionModule;

        public ModeModule( string startMode)
        {
            _modes = new Dictionary< string, Mode >();
            // Only the name is stored, so no aura is applied and the mode need not exist until its
            // first lookup.
            _currentMode = startMode;
        }

        public string CurrentModeName
        {
            get
            {
                return _currentMode;
            }
            // Setting the name runs the full switch through setMode, with playInstantly false.
            set { setMode( GetMode(value), false);  }
        }

        public IEnumerable<string> ModeNames { get { return _modes.Keys;} }

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            _actionModule = moduleContainer.FindFirst<ActionModule>();
            Container.RegisterCallback<UnitEffectOrder>(ExecuteUnitEffectOrder);
        }

        public CanInteractResult CanSelfInteract()
        {
            Mode mode = GetMode(_currentMode);

            // If interacting would lead into a hidden mode, the unit must first be able to hide on
            // its current hex.
            if(mode.transitions != null && mode.transitions.ContainsKey ("interact"))
            {
                Mode nextMode = GetMode(mode.transitions["interact"]);
                if(nextMode.hiddenMode)
                    if(!Container.Unit.MayHideOn(Container.Unit.Placement.Position))
                        return new CanInteractResult(false, CannotInteractReason.ENEMIES_IN_SENSOR_RANGE);
            }

            // A missing ActionModule counts as having no Joker action.
            bool possible = _actionModule != null && _actionModule.HasAction(ActionType.Joker);

            if (!possible)
                return new CanInteractResult(possible, CannotInteractReason.NO_JOKER_ACTION);
            return new CanInteractResult(possible, CannotInteractReason.NONE);
        }

        public bool SelfInteract()
        {
            return UseDefaultSelfInteraction();
        }

        public void CollectSkills(List<IUnitSkill> result)
        {
            // Only the current mode's skill is offered, so the skills on offer change with the
            // mode.
            UnitSkill skill = GetMode(_currentMode).skill;
            if (skill != null)
                result.Add(skill);
        }

        private Order UseSkill()
        {
            // The skill issues an interaction order from the unit to itself.
            return new UnitInteractOrder(Container.Unit, Container.Unit);
        }

        private bool UseDefaultSelfInteraction()
        {
            // The checks are repeated so that a direct call to SelfInteract cannot skip them.
            if (!CanSelfInteract().Possible)
                return false;

            Logger.Log("UseDefaultSelfInteraction");
            Action action = _actionModule.UseAction(ActionType.Joker);

            if (action != null)
            {
                Logger.Log("used action");
                // The transition result is ignored, so true is returned once the action is spent,
                // even if the mode has no "interact" transition.
                UnitEventOccured("interact");

                return true;
            }

            return false;
        }

        public void AddMode(Mode mode)
        {
            // Throws on a duplicate mode name.
            _modes.Add(mode.name, mode);
        }

        public void AddSkill(string modeName, string title, string text, string icon)
        {
            var mode = GetMode(modeName);
            // Replaces any earlier skill for that mode, and the mode must already have been added.
            mode.skill = new UnitSkill(title, text, icon, false, UseSkill);
        }

        private Mode GetMode( string name)
        {
            if (!_modes.ContainsKey(name))
                throw new System.Exception( "Key not found: " + name );

            return _modes[name];
        }

        private void setMode(Mode mode, bool playInstantly)
        {
            // The previous aura is removed first so auras from successive modes do not stack.
            if (_currentAura != null)
            {
                Container.Unit.RemoveAura(_currentAura);
            }
            _currentMode = mode.name;
            // The returned aura is kept so the next switch can remove it.
            _currentAura = Container.Unit.Manager.ApplyAuraOnUnit(mode.aura, Container.Unit, false);

            VisualizeCurrentMode(playInstantly);

            if (mode.hiddenMode)
                Container.Unit.Hide();
            else
                Container.Unit.UnHide();
        }

        public void VisualizeCurrentMode(bool playInstantly)
        {
            Mode mode = GetMode(_currentMode);
            VisualisationModule module = Container.FindFirst<VisualisationModule>();
            if (module != null && !String.IsNullOrEmpty(mode.animation))
                module.PlaySpecialAnimation(mode.animation, playInstantly);
        }

        public void LoadGameState(IGraphSerializer unitNode)
        {
            // With no "mode" node, the current mode and aura stay as they are.
            IGraphSerializer modeSerializer = unitNode.GetChildNode("mode");
            if (modeSerializer != null)
            {
                string mode = modeSerializer.GetAttribute("mode", "");
                // A restored mode plays instantly, and an unknown saved name throws from GetMode.
                setMode( GetMode(mode), true );
            }
        }

        public void SaveGameState(IGraphSerializer unitNode)
        {
            IGraphSerializer modeSerializer = unitNode.CreateChildNode("mode");
            modeSerializer.SetAttribute("mode", _currentMode);
        }

        private bool UnitEventOccured(string eventName)
        {
            Mode mode = GetMode(_currentMode);

            if (mode != null && mode.transitions != null && mode.transitions.ContainsKey(eventName))
            {
                setMode( GetMode(mode.transitions[eventName]), false );
                return true;
            }

            return false;
        }

        private bool ExecuteUnitEffectOrder (UnitEffectOrder o)
        {
            // The effect string is the event name itself, so an effect of "interact" follows the
            // same transition as self interaction without spending an action.
            return UnitEventOccured(o.Effect);
        }
    }
}
