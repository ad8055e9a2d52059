/*
 * Holds the map's triggers and ties their registration to the game processor. Triggers added while
 * a game runs are registered at once; otherwise all of them are registered when the game starts. A
 * game stop disposes and drops every trigger. LoadMap replaces the list with triggers built from
 * "triggeredAction" nodes, each holding a trigger event, an optional condition, actions, a name
 * and an optional count. SaveMap writes them back in that layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers.Conditions;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public class TriggerManager : IMapLoader
    {
        const String NodeNameTriggeredAction = "triggeredAction";
        const String NodeNameTrigger = "trigger";
        const String NodeNameCondition = "condition";
        const String NodeNameAction = "action";
        const String NodeNameName = "name";

        private readonly GameInstance _game;
        private readonly LinkedList<Trigger> _triggers;
        /// <summary>
        /// Set by the processor's start and stop events and read by Add to decide whether a new
        /// trigger is registered right away.
        /// </summary>
        private bool _gameRunning;

        public event EventHandler<NamedEventEventArgs> NamedEventOccurred;

        public TriggerManager(GameInstance game)
        {
            _game = game;
            _gameRunning = false;
            _triggers = new LinkedList<Trigger>();
            _game.Processor.GameStarted += new EventHandler<GameProcessorEventArgs>(Processor_GameStarted);
            _game.Processor.GameStopped += new EventHandler<EventArgs>(Processor_GameStopped);
        }

        public IEnumerable<Trigger> Triggers
        {
            get { return _triggers; }
        }

        /// <summary>
        /// After a stop the list is empty until triggers are loaded or added again.
        /// </summary>
        void Processor_GameStopped(object sender, EventArgs e)
        {
            this.Clear();
            _gameRunning = false;
        }

        /// <summary>
        /// Registers only the triggers present now; any added later are registered by Add, since
        /// _gameRunning is already true.
        /// </summary>
        void Processor_GameStarted(object sender, EventArgs e)
        {
            _gameRunning = true;
            Logger.Log("Registering triggers with started Game", LogLevel.Log);
            foreach (Trigger trigger in this.Triggers)
            {
                trigger.RegisterWith(_game);
            }
        }

        #region IMapLoader Member

        /// <summary>
        /// Clear comes first, so loading replaces the current triggers instead of adding to them.
        /// The deserialized sequence is lazy, so each trigger is built while this loop enumerates
        /// it.
        /// </summary>
        public void LoadMap(IGraphSerializer element)
        {
            Logger.Log("Loading triggers", LogLevel.Log);
            this.Clear();
            IEnumerable<Trigger> xmlTriggers = this.DeserializeTriggers(element);
            foreach (Trigger trigger in xmlTriggers)
            {
                this.Add(trigger);
            }
        }
        #endregion

        #region De/-Serialization
        /// <summary>
        /// The LINQ query is deferred, so every enumeration of the result builds new Trigger
        /// objects. A missing "count" attribute gives -1 and a missing name gives an empty string;
        /// all "action" child nodes go to the trigger's actions.
        /// </summary>
        public IEnumerable<Trigger> DeserializeTriggers(IGraphSerializer element)
        {
            IEnumerable<IGraphSerializer> xmlTriggeredActions = element.GetChildNodes(NodeNameTriggeredAction);
            IEnumerable<Trigger> result = xmlTriggeredActions.Select(each =>
                new
                {
                    TriggeredActionNode = each,
                    TriggerNode = each.GetChildNode(NodeNameTrigger),
                    ConditionNode = each.GetChildNode(NodeNameCondition),
                    ActionNodes = each.GetChildNodes(NodeNameAction),
                    Name = each.GetAttribute(NodeNameName, string.Empty)
                })
                .Select(each => new Trigger(ActionFactory.FromXml(each.ActionNodes, false))
                {
                    TriggerCount = each.TriggeredActionNode.GetAttribute<int>("count", -1),
                    TriggerEvent = _game.EventLoaders.Load(each.TriggerNode),
                    Condition = ConditionFactory.FromXml(each.ConditionNode),
                    Name = each.Name
                });

            return result;
        }

        public void Add(Trigger trigger)
        {
            _triggers.AddLast(trigger);
            if (_gameRunning)
                trigger.RegisterWith(_game);
        }

        /// <summary>
        /// The trigger is disposed even when it was not in the list.
        /// </summary>
        public void Remove(Trigger trigger)
        {
            _triggers.Remove(trigger);
            trigger.Dispose();
        }

        /// <summary>
        /// Each trigger is unlinked from the end before it is disposed, so the loop ends once the
        /// list is empty.
        /// </summary>
        public void Clear()
        {
            while (this.Triggers.Any())
            {
                Trigger previousLast = _triggers.Last.Value;
                _triggers.RemoveLast();
                previousLast.Dispose();
            }
        }

        #region Saving
        public void SaveMap(IGraphSerializer element)
        {
            this.SerializeTriggers(element, this.Triggers);
        }

        /// <summary>
        /// A count of -1 is left out, which loading reads back as -1. The condition node is written
        /// only for a non-null condition, and the actions are saved straight into the
        /// triggeredAction node.
        /// </summary>
        public void SerializeTriggers(IGraphSerializer element, IEnumerable<Trigger> triggers)
        {
            foreach (Trigger item in triggers)
            {
                Trigger triggeredAction = item;
                IGraphSerializer xmlTriggeredAction = element.CreateChildNode(NodeNameTriggeredAction);
                if (triggeredAction.TriggerCount != -1)
                    xmlTriggeredAction.SetAttribute("count", triggeredAction.TriggerCount);
                xmlTriggeredAction.SetAttribute(NodeNameName, triggeredAction.Name);
                IGraphSerializer xmlTrigger = xmlTriggeredAction.CreateChildNode(NodeNameTrigger);
                _game.EventLoaders.Save(triggeredAction.TriggerEvent, xmlTrigger);
                if (item.Condition != null)
                {
                    IGraphSerializer xmlCondition = xmlTriggeredAction.CreateChildNode(NodeNameCondition);
                    ConditionFactory.Save(item.Condition, xmlCondition);
                }

                ActionFactory.Save(item.Actions, xmlTriggeredAction);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        internal void SendEvent(string eventName)
        {
            if (NamedEventOccurred != null)
            {
                NamedEventOccurred(this, new NamedEventEventArgs(eventName));
            }
        }
    }
}
