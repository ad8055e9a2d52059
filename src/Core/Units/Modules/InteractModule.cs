/*
 * Runs a unit's interactions, such as attacks, heals, conquests and counterattacks, as a phase
 * machine split across two InteractModule instances. The executer's module checks an incoming
 * UnitInteractOrder, snapshots both units' health into an InteractContext and starts it. NextPhase
 * then hands the same order and context to whichever unit acts next: Pre on the target for a first
 * strike, Main on the executer to use its tool, Post on the target to counter, and Close back on
 * the executer. CloseOrderPhase advances a phase when it does nothing or fails, or after
 * OnOrderVisualized runs. Counterattacks spend a per-turn shootback count.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Units.Weapons;
using GalsaNia.BW.Game.Core.Utils;

using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    /// <summary>
    /// Holds attacker and defender health, captured when an order or a standalone opportunity
    /// attack starts, and is passed to Tool.Use. A reaction inside an order gets a copy with the
    /// two values swapped, because the reacting unit becomes the attacker.
    /// </summary>
    public class InteractContext
    {
        private float _attackerHealth;
        private float _defenderHealth;

        public float AttackerHealth
        {
            get { return _attackerHealth; }
            set { _attackerHealth = value; }
        }

        public float DefenderHealth
        {
            get { return _defenderHealth; }
            set { _defenderHealth = value; }
        }
    }

    public class InteractModule : Module, IGameProcessorListener, IGamestateListener
    {
        /// <summary>
        /// The backing event is private, so the public InteractWithUnit exposes only add and
        /// remove, and FireInteractWithUnit raises it.
        /// </summary>
        private event EventHandler<InteractWithUnitEventArgs> InteractWithUnitInvoker;
        public event EventHandler<InteractWithUnitEventArgs> InteractWithUnit
        {
            add { this.InteractWithUnitInvoker += value; }
            remove { this.InteractWithUnitInvoker -= value; }
        }

        private ActionModule _actionModule;

        /// <summary>
        /// Order and context currently moving through the phases. Both the executer's and the
        /// target's module hold them while the order runs; Close clears them on the executer, and
        /// the Post step of CloseOrderPhase clears them on the target.
        /// </summary>
        private UnitInteractOrder _currentInteractOrder;
        private InteractContext _currentInteractContext;
        /// <summary>
        /// Limits each module to one opportunity attack per order. It is reset when Pre stores a
        /// new order and when Post closes.
        /// </summary>
        private bool _hadOpportunityAttackThisOrder;
        /// <summary>
        /// Set while an effect-triggered attack runs, and cleared by CloseOrderPhase or Deinit.
        /// </summary>
        private UnitEffectOrder _currentEffectOrder;

        public ToolCollection Tools { get; set; }

        /// <summary>
        /// Counterattacks left this turn, taken from the unit's "shootbacks" property. A value of
        /// -1 means unlimited and 0 blocks OpportunityAttack; a unit without that property keeps
        /// the default 0.
        /// </summary>
        public int CurrentShootbacks { get; private set; }

        public IRandomSource RandomSource { get; set; }

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);

            this._actionModule = moduleContainer.FindFirst<ActionModule>();

            Container.RegisterCallback<UnitInteractOrder>(this.ExecuteInteractOrder);
            Container.RegisterCallback<UnitEffectOrder>(this.ExecuteUnitEffectOrder);

            this.RefreshShootbacks();
        }

        public override void Deinit()
        {
            Logger.Log("Deinit", LogLevel.Log);

            // Pending is released only when this unit executes the order; a target module being
            // removed leaves that to the executer.
            if (this._currentInteractOrder != null && (this._currentInteractOrder.Executer == this.Container.Unit))
                this._currentInteractOrder.Pending = false;

            if (this._currentEffectOrder != null)
                this._currentEffectOrder.Pending = false;

            base.Deinit();
        }

        /// <summary>
        /// Gathers skills from every IUnitSkillProvider module in the container into one array.
        /// </summary>
        public IUnitSkill[] GetSkills()
        {
            List<IUnitSkill> skills = new List<IUnitSkill>();

            foreach (IUnitSkillProvider skillProvider in this.Container.Find<IUnitSkillProvider>())
                skillProvider.CollectSkills(skills);

            return skills.ToArray();
        }

        public void TurnStarted(Player player, bool isRestart)
        {
        }

        /// <summary>
        /// Shootbacks return to the property value at every turn end, whichever player's turn it
        /// was.
        /// </summary>
        public void TurnEnded(Player player)
        {
            this.RefreshShootbacks();
        }

        /// <summary>
        /// When the unit is asked about itself, the first self-interaction provider reporting
        /// Possible wins. With no providers the reason is NO_SELF_INTERACTION, and with providers
        /// that all refuse it is NONE. Any other unit is checked through CanUseTool.
        /// </summary>
        public CanInteractResult CanInteractWith(Unit mouseOverUnit)
        {
            if (mouseOverUnit == this.Container.Unit)
            {
                int numSelfInteractionProviders = 0;
                foreach (IUnitSelfInteractionProvider unitSelfInteractionProvider in this.Container.Find<IUnitSelfInteractionProvider>())
                {
                    numSelfInteractionProviders++;

                    CanInteractResult interactResult = unitSelfInteractionProvider.CanSelfInteract();
                    if (interactResult.Possible) return interactResult;
                }

                if (numSelfInteractionProviders == 0)
                {
                    return new CanInteractResult(false, CannotInteractReason.NO_SELF_INTERACTION);
                }

                return new CanInteractResult(false, CannotInteractReason.NONE);
            }

            return this.CanUseTool(mouseOverUnit);
        }

        public bool CanAttack(Unit targetUnit, bool considerAction)
        {
            return this.CanAttack(targetUnit, targetUnit.Placement.Position, considerAction);
        }

        /// <summary>
        /// Looks up an attack tool for the given target position. With considerAction set, a
        /// missing ActionModule or an unpaid action cost also makes the attack impossible.
        /// </summary>
        public bool CanAttack(Unit targetUnit, Hex targetPosition, bool considerAction)
        {
            Tool tool = this.Tools.FindTool(this.Container.Unit, this.Container.Unit.Placement.Position,
                targetUnit, targetPosition, 
                this.Container.Unit.Resources, 
                Tool.InteractionType.ATTACK);

            if (tool == null)
                return false;

            if (considerAction && (this._actionModule == null || !this._actionModule.HasAction(tool.ActionCost)))
                return false;

            return true;
        }

        internal void EvalAttackResult(AttackResult result)
        {
            Tool tool = this.Tools.FindTool(result.Attacker, result.AttackPosition,
                result.Defender, result.DefendPosition,
                result.Attacker.Resources, 
                Tool.InteractionType.ATTACK);

			// Only weapons evaluate attack results; any other tool found for the attack is
			// ignored.
			if (tool as Weapon != null)
				(tool as Weapon).EvalAttackResult(result);
        }

        public bool HasFirstStrike()
        {
            return this.Container.Unit.Tags.Has("firststrike");
        }

        /// <summary>
        /// Starts a standalone context from both units' current health. Unlike OpportunityAttack,
        /// it ignores shootbacks and the once-per-order flag; neither variant spends an action.
        /// </summary>
        public bool ExecuteOpportunityAttack(Unit defender)
        {
            InteractContext context = new InteractContext();
            context.AttackerHealth = this.GetHealth(this.Container.Unit);
            context.DefenderHealth = this.GetHealth(defender);

            return this.ExecuteOpportunityAttack(defender, context);
        }

        public bool ExecuteOpportunityAttack(Unit defender, InteractContext context)
        {
            // CanAttack is called with considerAction false, so reactions still work when the unit
            // has no action left.
            if (!this.CanAttack(defender, false))
            {
                return false;
            }

            Tool attack = this.Tools.FindTool(this.Container.Unit, defender, this.Container.Unit.Resources, Tool.InteractionType.ATTACK, true);
            if (attack == null)
            {
                return false;
            }

            this.UseToolOn(defender, attack, context, true);
            return true;
        }

        /// <summary>
        /// Counterattack or first strike by this module's unit inside a running order. It refuses
        /// with a null defender, after an earlier reaction in the same order, or at zero
        /// shootbacks.
        /// </summary>
        private bool OpportunityAttack(Unit defender)
        {
            if (defender == null)
            {
                return false;
            }

            if (this._hadOpportunityAttackThisOrder)
            {
                return false;
            }

            bool noShootbacksLeft = this.CurrentShootbacks == 0;
            if (noShootbacksLeft)
            {
                return false;
            }

            // Attacker and defender swap roles: the reacting unit's health was recorded as the
            // order's defender health, and the executer's as attacker health.
            InteractContext context = new InteractContext();
            context.AttackerHealth = this._currentInteractContext.DefenderHealth;
            context.DefenderHealth = this._currentInteractContext.AttackerHealth;

            bool success = this.ExecuteOpportunityAttack(defender, context);

            if (success)
            {
                // With shootbacks 2, two orders can each draw one counter, leaving 0 until
                // TurnEnded refreshes the count.
                this._hadOpportunityAttackThisOrder = true;

                // when shootbacks == -1. we can always attack
                if (this.CurrentShootbacks > 0) this.CurrentShootbacks -= 1;
            }

            return success;
        }

        /// <summary>
        /// Main-phase tool use by the executer. It refuses without a tool, without the action the
        /// tool costs, or when the unit has no hitpoints left; otherwise it spends that action
        /// after using the tool.
        /// </summary>
        private bool InteractWith(Tool tool, Unit targetUnit)
        {
            if (tool == null)
                return false;

            if (!this._actionModule.HasAction(tool.ActionCost))
            {
                return false;
            }

            HealthModule health = this.Container.Unit.Modules.FindFirst<HealthModule>();
            if (health != null && health.Hitpoints <= 0)
                return false;

            // Attacks mark both units as in combat, the attacker with true and the target with
            // false, and leave a one-round beacon at the attacker's hex on the target team's
            // visibility layer.
            if ((tool.InteractionTypes & Tool.InteractionType.ATTACK) == Tool.InteractionType.ATTACK)
            {
                if (this.Container != null)
                {
                    this.Container.Unit.TrackCombat(true);
                    GameApplication.Instance.Game.Map.Visibility.GetLayer(targetUnit.Team).AddTemporalBeaconOneRound(this.Container.Unit.Placement.Position);
                }
                targetUnit.TrackCombat(false);
            }

            this.UseToolOn(targetUnit, tool, this._currentInteractContext, false);
            this._actionModule.UseAction(tool.ActionCost);

            return true;
        }

        /// <summary>
        /// Damage is rolled from the attack result with RandomSource and applied here, before the
        /// event is raised, whereas heals and conquests are applied later in OnOrderVisualized.
        /// </summary>
        private void UseToolOn(Unit targetUnit, Tool tool, InteractContext context, bool isReaction)
        {
            InteractWithUnitEventArgs eventArgs = tool.Use(this.Container.Unit, targetUnit, context);
            eventArgs.IsReaction = isReaction;

            if (eventArgs is AttackUnitEventArgs)
            {
                AttackUnitEventArgs attackArgs = eventArgs as AttackUnitEventArgs;

                HealthModule targetHealthModule = attackArgs.AttackResult.Defender.Modules.FindFirst<HealthModule>();
                if (targetHealthModule != null)
                {
                    targetHealthModule.ApplyDamage(attackArgs.Unit, attackArgs.AttackResult.Determine(this.RandomSource));
                }
            }

            this.FireInteractWithUnit(eventArgs);
        }

        private void FireInteractWithUnit(InteractWithUnitEventArgs args)
        {
            if (this.InteractWithUnitInvoker != null) this.InteractWithUnitInvoker(this, args);
        }

        private CanInteractResult CanUseTool(Unit targetUnit)
        {
            return this.CanUseTool(targetUnit, targetUnit.Placement.Position);
        }

        /// <summary>
        /// Takes the first tool of any interaction type that can act on the target, then turns a
        /// missing action into a reason matching the tool's cost. A cost outside Attack, Move and
        /// Joker falls past the switch, and the tool result is returned.
        /// </summary>
        private CanInteractResult CanUseTool(Unit targetUnit, Hex targetPosition)
        {
            CanInteractResult toolResult = this.Tools.GetFirstCanInteractResult(this.Container.Unit, targetUnit, this.Container.Unit.Resources, Tool.InteractionType.ANY);
            if (!toolResult.Possible) return toolResult;

            if (!this._actionModule.HasAction(toolResult.Tool.ActionCost))
            {
                switch (toolResult.Tool.ActionCost)
                {
                    case ActionType.Attack:
                        return new CanInteractResult(false, CannotInteractReason.NO_ATTACK_ACTION);

                    case ActionType.Move:
                        return new CanInteractResult(false, CannotInteractReason.NO_MOVE_ACTION);

                    case ActionType.Joker:
                        return new CanInteractResult(false, CannotInteractReason.NO_JOKER_ACTION);
                }
            }

            return toolResult;
        }

        /// <summary>
        /// Sets the phase on this module's current order before the null check, so a failed
        /// hand-off still leaves the order at newPhase; a retry through CloseOrderPhase then moves
        /// on from there.
        /// </summary>
        internal bool NextPhase(UnitInteractOrder.UnitInteractPhase newPhase, Unit nextUnit)
        {
            this._currentInteractOrder.Phase = newPhase;
            if (nextUnit == null) return false;

            InteractModule nextHandling = nextUnit.Modules.FindFirst<InteractModule>();
            if (nextHandling == null)
            {
                return false; // Only units with interaction module should reach this state.
            }
            else
            {
                // The next unit's module receives the same order and context objects, so both
                // modules see later phase changes.
                nextHandling.HandleOrder(this._currentInteractOrder, this._currentInteractContext);
                return true;
            }
        }

        private float GetHealth(Unit unit)
        {
            HealthModule healthModule = unit.Modules.FindFirst<HealthModule>();
            if (healthModule != null)
                return healthModule.Health;
            else
                return 1; // any valid health value
        }

        /// <summary>
        /// Runs one phase on the module of the unit acting in it. On success the phase has either
        /// handed the order on or started a tool use whose next step comes from a later call such
        /// as OnOrderVisualized; any other outcome advances at once through CloseOrderPhase.
        /// </summary>
        private void HandleOrder(UnitInteractOrder o, InteractContext context)
        {
            bool success = false;
            if (o.Phase == UnitInteractOrder.UnitInteractPhase.Init)
            {
                // A self-targeted order skips Pre and Post, because there is no opponent to strike
                // first or counter.
                if (this._currentInteractOrder.TargetUnit == this.Container.Unit)
                    success = this.NextPhase(UnitInteractOrder.UnitInteractPhase.Main, this._currentInteractOrder.TargetUnit);
                else
                    success = this.NextPhase(UnitInteractOrder.UnitInteractPhase.Pre, this._currentInteractOrder.TargetUnit);
            }
            else if (o.Phase == UnitInteractOrder.UnitInteractPhase.Pre)
            {
                // The target stores the order so that its own CloseOrderPhase can advance it
                // later.
                this._currentInteractOrder = o;
                this._currentInteractContext = context;
                this._hadOpportunityAttackThisOrder = false;

                if (this.HasFirstStrike())
                    success = this.OpportunityAttack(o.Executer);
            }
            else if (o.Phase == UnitInteractOrder.UnitInteractPhase.Main)
            {
                // Main runs on the executer's module, so Container.Unit is the acting unit here.
                Tool tool = this.Tools.FindTool(this.Container.Unit, o.TargetUnit, this.Container.Unit.Resources, Tool.InteractionType.ANY, true);
                success = this.InteractWith(tool, o.TargetUnit);
            }
            else if (o.Phase == UnitInteractOrder.UnitInteractPhase.Post)
            {
                Unit source = o.Executer;
                Unit target = o.TargetUnit;

                // sourceModule belongs to the executer. Its tool decides whether the hit just made
                // allows a counter, and finding no tool counts as allowed.
                InteractModule sourceModule = source.Modules.FindFirst<InteractModule>();

                Tool tool = sourceModule.Tools.FindTool(source, target, source.Resources, Tool.InteractionType.ANY, false);
                if (tool == null || tool.AllowsOpportunityAttack)
                {
                    HealthModule hm = target.Modules.FindFirst<HealthModule>();
                    // A target reduced to zero hitpoints by the main hit cannot counter.
                    if (hm != null && hm.Hitpoints > 0)
                    {
                        Logger.Log(target.ToString() + " counterattacks " + source.ToString() + " while having " + hm.Hitpoints, LogLevel.Log);

                        success = this.OpportunityAttack(source);
                    }
                }
            }
            else if (o.Phase == UnitInteractOrder.UnitInteractPhase.Close)
            {
                // Close ends the order on the executer's module: Pending is released, and
                // ExecuteInteractOrder no longer sees an order in progress.
                success = true;
                this._currentInteractContext = null;
                this._currentInteractOrder.Pending = false;
                this._currentInteractOrder = null;
            }

            // Nothing is waiting, so the phase closes here. For example, a target without first
            // strike falls through Pre, and CloseOrderPhase hands Main to the executer.
            if (!success) this.CloseOrderPhase();
        }

        /// <summary>
        /// Entry point for an interact order on the executer's unit. A different order already in
        /// progress raises an exception; a null target or an interaction refused by CanInteractWith
        /// is logged and returns false.
        /// </summary>
        private bool ExecuteInteractOrder(UnitInteractOrder o)
        {
            if (this._currentInteractOrder != null && this._currentInteractOrder != o)
            {
                throw new Exception("Cannot execute an order while another one is handled " + this._currentInteractOrder.GetType() + " " + this._currentInteractOrder.Id);
            }

            if (o.TargetUnit == null)
            {
                Unit fromU = o.Executer;
                string orderLog = "wrong interact order " + o.Id;

                orderLog += " source unit is " + fromU.UniqueID + "(" + fromU.Template.Name + ") @" + fromU.Placement.Position;
                orderLog += " target unit is NULL ";

                Logger.Log(orderLog, LogLevel.Log);

                return false;
            }

            CanInteractResult canResult = this.CanInteractWith(o.TargetUnit);
            if (!canResult.Possible)
            {
                Unit fromU = o.Executer;
                Unit toU = o.TargetUnit;

                string orderLog = "wrong interact order " + o.Id;

                orderLog += " source unit is " + fromU.UniqueID + "(" + fromU.Template.Name + ") @" + fromU.Placement.Position;
                orderLog += " target unit is " + toU.UniqueID + "(" + toU.Template.Name + ") @" + toU.Placement.Position;
                orderLog += " Reason is " + canResult.Reason.ToString();


                Logger.Log(orderLog, LogLevel.Log);

                return false;
            }

            // A self-target may be fully handled by the first provider whose SelfInteract returns
            // true; then no context is made and the phase machine never starts.
            if (o.TargetUnit == this.Container.Unit)
            {
                foreach (IUnitSelfInteractionProvider unitSelfInteractionProvider in this.Container.Find<IUnitSelfInteractionProvider>())
                {
                    if (unitSelfInteractionProvider.SelfInteract()) return true;
                }
            }

            // Health is captured once here, before any first strike changes it; the main tool use
            // and the swapped copies for reactions read these values.
            this._currentInteractContext = new InteractContext();
            this._currentInteractContext.AttackerHealth = this.GetHealth(this.Container.Unit);
            this._currentInteractContext.DefenderHealth = this.GetHealth(o.TargetUnit);

            this._currentInteractOrder = o;
            this._currentInteractOrder.Pending = true;

            this.HandleOrder(this._currentInteractOrder, this._currentInteractContext);

            return true;
        }

        /// <summary>
        /// Advances the current order past the phase that just finished: Pre goes to Main on the
        /// executer, Main goes to Post on the target (or to Close for a self-target), and Post goes
        /// to Close on the executer. When a hand-off fails, it calls itself again with the phase
        /// already moved. A pending effect order is released at the end in every case.
        /// </summary>
        private void CloseOrderPhase()
        {
            if (this._currentInteractOrder != null)
            {
                UnitInteractOrder o = this._currentInteractOrder;

                bool success = true;
                if (o.Phase == UnitInteractOrder.UnitInteractPhase.Pre)
                {
                    success = this.NextPhase(UnitInteractOrder.UnitInteractPhase.Main, o.Executer);
                }
                else if (o.Phase == UnitInteractOrder.UnitInteractPhase.Main)
                {
                    if (o.TargetUnit == this.Container.Unit)
                        success = this.NextPhase(UnitInteractOrder.UnitInteractPhase.Close, o.TargetUnit);
                    else
                        success = this.NextPhase(UnitInteractOrder.UnitInteractPhase.Post, o.TargetUnit);
                }
                else if (o.Phase == UnitInteractOrder.UnitInteractPhase.Post)
                {
                    success = this.NextPhase(UnitInteractOrder.UnitInteractPhase.Close, o.Executer);

                    // The target's module drops its copy of the order once it has handed Close to
                    // the executer.
                    this._currentInteractContext = null;
                    this._currentInteractOrder = null;
                    this._hadOpportunityAttackThisOrder = false;
                }

                if (!success) this.CloseOrderPhase();
            }

            if (this._currentEffectOrder != null)
            {
                this._currentEffectOrder.Pending = false;
                this._currentEffectOrder = null;
            }
        }

        /// <summary>
        /// Resets the count to the property value; without the property, the count is left
        /// unchanged.
        /// </summary>
        private void RefreshShootbacks()
        {
            if (this.Container.Unit.Properties.Has("shootbacks"))
            {
                this.CurrentShootbacks = (int)this.Container.Unit.Properties.Get("shootbacks");
            }
        }

        // module reaction
        public override void OnOrderVisualized(UnitOrderVisualisationEventArgs eventArgs)
        {
            // Runs after an interaction's visualization. Attacks queue the tool's effects on
            // opponent and self, while conquests and heals are applied now; each of these four
            // kinds then moves the order on through CloseOrderPhase, and other event args leave it
            // waiting.
            if (eventArgs is AttackUnitEventArgs)
            {
                AttackUnitEventArgs attackEventArgs = eventArgs as AttackUnitEventArgs;

                if (!string.IsNullOrEmpty(attackEventArgs.Tool.EffectOnOpponent))
                    attackEventArgs.TargetUnit.QueueUnitEffect(attackEventArgs.Tool.EffectOnOpponent, this.Container.Unit);

                if (!string.IsNullOrEmpty(attackEventArgs.Tool.EffectOnSelf))
                    this.Container.Unit.QueueUnitEffect(attackEventArgs.Tool.EffectOnSelf, this.Container.Unit);

                this.CloseOrderPhase();
            }
            else if (eventArgs is ConquerUnitEventArgs)
            {
                ConquerUnitEventArgs conquerArgs = eventArgs as ConquerUnitEventArgs;
                Unit targetUnit = conquerArgs.TargetUnit;

                ConquerableModule conquerable = targetUnit.Modules.FindFirst<ConquerableModule>();
                if (conquerable != null)
                {
                    conquerable.Conquer(conquerArgs.Unit.Team, conquerArgs.ConquerPower);
                }

                this.CloseOrderPhase();
            }
            else if (eventArgs is HealUnitEventArgs)
            {
                HealUnitEventArgs healArgs = eventArgs as HealUnitEventArgs;

                HealthModule healthModule = healArgs.TargetUnit.Modules.FindFirst<HealthModule>();
                if (healthModule != null) healthModule.ApplyHeal(healArgs.GetHealAmount());

                this.CloseOrderPhase();
            }
            else if (eventArgs is DemineAndRemoveEventArgs)
            {
                this.CloseOrderPhase();
            }
        }
        /// <summary>
        /// Restores the shootback count only for units with the "shootbacks" property. An attribute
        /// of -1, or none, keeps the value RefreshShootbacks set in Init.
        /// </summary>
        public void LoadGameState(IGraphSerializer unitNode)
        {
            IGraphSerializer child = unitNode.GetChildNode("interact");
            if (child != null)
            {
                if (this.Container.Unit.Properties.Has("shootbacks"))
                {
                    int shootbacks = child.GetAttribute<int>("shootbacks", -1);
                    if (shootbacks != -1) this.CurrentShootbacks = shootbacks;
                }

                this.Tools.LoadGameState(child);
            }
        }

        /// <summary>
        /// Writes an "interact" node only when the count differs from the property's value or the
        /// tools have changes. For example, with property 2 and one shootback used, shootbacks="1"
        /// is saved.
        /// </summary>
        public void SaveGameState(IGraphSerializer unitNode)
        {
            if ((this.Container.Unit.Properties.Has("shootbacks") && this.CurrentShootbacks != (int)this.Container.Unit.Properties.Get("shootbacks")) ||
                this.Tools.HasChanges())
            {
                IGraphSerializer node = unitNode.CreateChildNode("interact");
                node.SetAttribute("shootbacks", this.CurrentShootbacks);

                this.Tools.SaveGameState(node);
            }
        }

        internal void ActivateTool(string toolName)
        {
            this.Tools.SetActive(toolName, true);
        }

        /// <summary>
        /// The effect orders "sneakattack" (only for units with that tag) and "bombattack" make
        /// this unit unhide and attack the triggering unit through ExecuteOpportunityAttack,
        /// without spending shootbacks or actions. The effect order stays Pending until
        /// CloseOrderPhase runs after the attack, and a failed attack releases it at once.
        /// </summary>
        private bool ExecuteUnitEffectOrder(UnitEffectOrder o)
        {
            if ((o.Effect == "sneakattack" && this.Container.Unit.Tags.Has("sneakattack")) ||
                o.Effect == "bombattack")
            {
                if (o.TriggeringUnit != null)
                {

                    if (this.Container != null && this.Container.Unit != null)
                    {
                        Logger.Log("ExecuteUnitEffectOrder " + o.Effect + " handled by " + this.Container.Unit, LogLevel.Log);
                    }
                    else
                    {
                        Logger.Log("ExecuteUnitEffectOrder " + o.Effect + ".", LogLevel.Log);
                    }


                    this.Container.Unit.UnHide();
                    this._currentEffectOrder = o;
                    this._currentEffectOrder.Pending = true;

                    bool success = this.ExecuteOpportunityAttack(o.TriggeringUnit);
                    if (!success)
                    {
                        this._currentEffectOrder.Pending = false;
                        this._currentEffectOrder = null;
                    }

                    return success;
                }
            }

            return false;
        }
    }
}
