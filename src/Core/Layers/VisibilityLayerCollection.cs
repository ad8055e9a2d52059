/*
 * Keeps one VisibilityLayer per team, keyed by the team number as a string and created on first
 * request, and chooses which layer the game currently shows. The choice depends on the perspective
 * and on processor events: a turn start sets the active player's layer and, for a local human, the
 * last local human layer, while a turn end clears the active layer. Changes from the shown layer,
 * and switches between layers, are re-raised as CurrentVisiblityChanged unless BlockBroadcasting
 * is set. Stopping the game destroys and drops every team layer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class VisibilityLayerCollection
    {
        private event EventHandler<VisibilityChangedEventArgs> CurrentVisiblityChangedInvoker;

        public event EventHandler<VisibilityChangedEventArgs> CurrentVisiblityChanged
        {
            add { CurrentVisiblityChangedInvoker += value; }
            remove { CurrentVisiblityChangedInvoker -= value; }
        }

        /// <summary>
        /// God always shows the all-visible layer, and the other two fall back to it when their
        /// layer is unset.
        /// </summary>
        public enum Perspective
        {
            LastLocalHuman,
            ActivePlayer,
            God
        }

        private HexFieldMap _groundMap;
        private Dictionary<string, VisibilityLayer> _layers;
        private int _height;
        private int _width;

        public Perspective CurrentPerspective
        {
            get
            {
                return _perspective;
            }
            set
            {
                // The event fires only when the resolved layer changes, so switching to
                // ActivePlayer while the active and local human layers are the same object fires
                // nothing.
                VisibilityLayer lastLayer = CurrentLayer;
                _perspective = value;
                if (CurrentLayer != lastLayer)
                    FireCurrentVisiblityChanged(new VisibilityChangedEventArgs());
            }
        }

        public int CurrentPerspectiveTeam
        {
            get
            {
                // The all-visible layer is not in _layers, so the God perspective, or any fallback
                // to that layer, yields team 0.
                var value = _layers.FirstOrDefault(entry => entry.Value == CurrentLayer);
                if (value.Value != null)
                    return int.Parse(value.Key);
                return 0;
            }
        }

        public VisibilityLayer CurrentLayer
        {
            get
            {
                if (_perspective == Perspective.LastLocalHuman && _lastLocalHumanLayer != null)
                    return _lastLocalHumanLayer;
                else if (_perspective == Perspective.ActivePlayer && _activeLayer != null)
                    return _activeLayer;
                else
                {
                    // Created lazily with the size stored by SetSize, with every node discovered
                    // and visible.
                    if (_omniscientLayer == null)
                        _omniscientLayer = new VisibilityLayer(_width, _height, true, true, _processor);
                    return _omniscientLayer;
                }
            }
        }

        public VisibilityLayer GetLayer(int team)
        {
            String teamstr = team.ToString();
            // An unknown team gets a new layer at the current size.
            if (!_layers.ContainsKey(teamstr))
                return BuildLayer(teamstr);
            else
                return _layers[teamstr];
        }

        public IEnumerable<String> Teams {
            get { return _layers.Keys; }
        }

        private Perspective _perspective = Perspective.LastLocalHuman;
        private GameProcessor _processor;
        private VisibilityLayer _lastLocalHumanLayer;
        private VisibilityLayer _activeLayer;
        private VisibilityLayer _omniscientLayer;
        private TriggerLayer _triggerLayer;

        /// <summary>
        /// Suppresses only this collection's event; layer changes dropped while it is set are not
        /// replayed later.
        /// </summary>
        public bool BlockBroadcasting = false;
        
        public VisibilityLayerCollection(HexFieldMap groundMap, TriggerLayer triggerLayer, GameProcessor processor)
        {
            _layers = new Dictionary<string, VisibilityLayer>();
            _groundMap = groundMap;
            _triggerLayer = triggerLayer;
            processor.GameStopped += OnGameStopped;
            processor.GameStarted += OnGameStarted;
            processor.TurnStarted += OnTurnStarted;
            processor.TurnEnded += OnTurnEnded;

            _processor = processor;
        }

        /// <summary>
        /// Uses the size from the last SetSize call, so layers built before that call have size
        /// zero.
        /// </summary>
        private VisibilityLayer BuildLayer(String team)
        {
            VisibilityLayer layer = new VisibilityLayer(_groundMap, _triggerLayer, team, _processor);
            layer.SetSize(_width, _height);
            layer.OnVisiblityChanged += OnVisiblityChanged;
            _layers.Add(team, layer);
            return layer;
        }

        /// <summary>
        /// The all-visible layer survives Clear and stays subscribed to the processor.
        /// </summary>
        private void Clear()
        {
            _activeLayer = null;
            _lastLocalHumanLayer = null;
            foreach (VisibilityLayer layer in _layers.Values)
            {
                layer.OnVisiblityChanged -= OnVisiblityChanged;
                layer.Destroy();
            }
            _layers.Clear();
        }

        private void OnVisiblityChanged(object sender, VisibilityChangedEventArgs e)
        {
            // Changes on layers that are not shown are not forwarded.
            if (sender == CurrentLayer)
                FireCurrentVisiblityChanged(e);
        }

        private void FireCurrentVisiblityChanged(VisibilityChangedEventArgs e)
        {
            if(BlockBroadcasting) return;
            if (CurrentVisiblityChangedInvoker != null)
                CurrentVisiblityChangedInvoker(this, e);
        }

        private void OnTurnStarted(object sender, GameProcessorEventArgs e)
        {
            VisibilityLayer lastLayer = CurrentLayer;
            // With the LastLocalHuman perspective, an AI turn changes only the active layer, so
            // the shown layer and the event stay as they were.
            _activeLayer = GetLayer(e.Player.Team);
            if (e.Player.PlayerType == PlayerType.LocalHuman)
                _lastLocalHumanLayer = _activeLayer;
            if (CurrentLayer != lastLayer)
                FireCurrentVisiblityChanged(new VisibilityChangedEventArgs());
        }

        private void OnTurnEnded(object sender, PlayerEventArgs e)
        {
            VisibilityLayer lastLayer = CurrentLayer;
            // Between turns the ActivePlayer perspective falls back to the all-visible layer.
            _activeLayer = null;
            if (CurrentLayer != lastLayer)
                FireCurrentVisiblityChanged(new VisibilityChangedEventArgs());
        }

        private void OnGameStarted(object sender, EventArgs e)
        {
            _activeLayer = null;
            // Only the first local human player sets the last local human layer, and the event
            // fires even when the shown layer is unchanged.
            Player localHuman = _processor.GetPlayers().FirstOrDefault(p => p.PlayerType == PlayerType.LocalHuman);
            if (localHuman != null)
            _lastLocalHumanLayer = GetLayer(localHuman.Team);
            FireCurrentVisiblityChanged(new VisibilityChangedEventArgs());
        }

        private void OnGameStopped(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Resizing clears every layer's beacons, and the stored size also applies to layers built
        /// later.
        /// </summary>
        public void SetSize(int width, int height)
        {
            if (_omniscientLayer != null)
                _omniscientLayer.SetSize(width, height);
            foreach (var entry in _layers)
            {
                VisibilityLayer layer = entry.Value;
                layer.SetSize(width, height);
            }
            _width = width;
            _height = height;
        }
    }
}
