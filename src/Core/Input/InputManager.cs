using System;
using System.Collections.Generic;

using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;

using UnityEngine;

namespace GalsaNia.BW.Game.Core.Input
{
    public class PopupMenuOpenEventArgs : EventArgs
    {
        // The position in world space, in Unity units.
        public Vector3 worldPosition;

        public List<PopupMenuElement> elements;

        public PopupMenuOpenEventArgs(Vector3 worldPosition, List<PopupMenuElement> elements)
        {
            this.worldPosition = worldPosition;
            this.elements = elements;
        }
    }

    public class TargetSelectedEventArgs : EventArgs
    {
        // May be null if the player selects nothing
        public Hex hex;

        public TargetSelectedEventArgs(Hex hex)
        {
            this.hex = hex;
        }
    }

    /// <summary>
    /// Sends mouse, wheel and order input to the single active input mode, and raises popup menu
    /// and highlight events for the UI.
    /// </summary>
    public class InputManager
    {
        // Key flags to keep handling of different keys coherent
        [Flags]
        public enum ModifierKeys
        {
            /// <summary>
            /// Powers of two so keys combine, e.g. CONTROL | SHIFT = 6.
            /// </summary>
            ALT = 1,
            CONTROL = 2,
            SHIFT = 4
        }

        public enum MouseFunction
        {
            NONE = 0,
            SELECT = 1,
            INTERACT = 2
        }

        public static bool touchActive = true;

        public event EventHandler<PopupMenuOpenEventArgs> OnPopupMenuOpen
        {
            add { OnPopupMenuOpenInvoker += value; }
            remove { OnPopupMenuOpenInvoker -= value; }
        }

        public event EventHandler OnPopupMenuClose
        {
            add { OnPopupMenuCloseInvoker += value; }
            remove { OnPopupMenuCloseInvoker -= value; }
        }

        public bool PopupMenuOpen
        {
            get { return popupMenuOpen; }
        }

        public event EventHandler<TargetSelectedEventArgs> OnTargetSelected
        {
            add { OnTargetSelectedInvoker += value; }
            remove { OnTargetSelectedInvoker -= value; }
        }

        private EventHandler<PopupMenuOpenEventArgs> OnPopupMenuOpenInvoker;

        private EventHandler OnPopupMenuCloseInvoker;

        private EventHandler<TargetSelectedEventArgs> OnTargetSelectedInvoker;

        private bool popupMenuOpen = false;

        // Only one input mode is active at a time.
        private InputMode inputMode;

        // The input mode to use in between other modes.
        private InputMode defaultInputMode;

        // The hex coordinates the mouse was last over
        private Hex mouseOverHex;

        private OrderDispatcher orderDispatcher;

        private ModifierKeys currentModifiers;

        // Modifier keys that are currently pressed (CONTROL, SHIFT, ALT).
        public ModifierKeys CurrentModifiers
        {
            get { return currentModifiers; }
            set { currentModifiers = value; }
        }

        public InputManager(GameProcessor processor,
            OrderDispatcher orderDispatcher, InputMode defaultInputMode)
        {
            this.orderDispatcher = orderDispatcher;

            this.defaultInputMode = defaultInputMode;

            // A mode is started here so inputMode is set before any inject call reaches it.
            startInputMode(defaultInputMode);

            // Each new turn drops the active mode and returns to the default one.
            processor.TurnStarted += processor_TurnStarted;
        }

        private void processor_TurnStarted(object sender, GameProcessorEventArgs e)
        {
            StopInputMode(inputMode);
        }

        public void injectMouseOverHex(Hex hex)
        {
            // Repeated reports of the same hex are filtered, so the mode only sees real changes.
            if (hex == mouseOverHex)
                return;

            mouseOverHex = hex;

            inputMode.setMouseOverHex(hex);
        }

        // Gets the current input mode, as an interface
        public InputMode GetInputMode()
        {
            return inputMode;
        }

        // Mode to use if there's nothing else to do.
        public void setDefaultInputMode(InputMode mode)
        {
            defaultInputMode = mode;
        }

        // Start a new input mode
        public void startInputMode(InputMode mode)
        {
            // The old mode stops before the new one starts, so two modes never handle input
            // together.
            if (inputMode != null)
                inputMode.Stop();

            // Some mode changes close the
            // context menu. This would leave the PopupMenuOpen flag toggled.
            // Therefore we take care of this by always closing the context menu
            // upon mode changes.
            if (PopupMenuOpen)
            {
                // This check is necessary to ensure that the popup menu UI is
                // initialized and responding to the close events
                ClosePopupMenu();
            }

            inputMode = mode;

            // Manager and dispatcher are assigned before Start, so the mode can use them from
            // Start on.
            inputMode.Manager = this;

            inputMode.OrderDispatcher = orderDispatcher;

            // The mode gets the current hover hex so it can react right away, without waiting for
            // a mouse move.
            inputMode.Start(mouseOverHex);
        }

        /// <summary>
        /// The highlight is cleared even when the given mode is not the active one. Stopping the
        /// default mode restarts it.
        /// </summary>
        public void StopInputMode(InputMode mode)
        {
            // Deselect any possible highlight
            SelectTarget(null);

            // If the current input mode is the mode to be stop,
            // falls back to the default one.
            if (inputMode != mode)
                return;

            startInputMode(defaultInputMode);
        }

        public void StopInputMode()
        {
            StopInputMode(inputMode);
        }

        public void injectMouseDown(MouseFunction flags)
        {
            inputMode.mouseDown(flags);
        }

        public void injectMouseUp(MouseFunction flags)
        {
            inputMode.mouseUp(flags);
        }

        public void injectMouseWheel(int delta)
        {
            inputMode.mouseWheel(delta);
        }

        public void InjectMiddleMouseDown()
        {
            inputMode.MiddleMouseDown();
        }

        public void InjectOrder(Order order)
        {
            inputMode.ExecuteOrder(order);
        }

        public void OpenPopupMenu(Vector3 worldPosition, List<PopupMenuElement> elements)
        {
            // The UI's open state arrives later through OnPopupMenuToggled, not from this call.
            OnPopupMenuOpenInvoker(this,
                new PopupMenuOpenEventArgs(worldPosition, elements));
        }

        public void ClosePopupMenu()
        {
            // Handlers receive null instead of event args.
            OnPopupMenuCloseInvoker(this, null);
        }

        /// <summary>
        /// Called by the popup menu UI. PopupMenuOpen reflects only what the UI reports here.
        /// </summary>
        public void OnPopupMenuToggled(bool enabled)
        {
            popupMenuOpen = enabled;
        }

        public void SelectTarget(Hex hex)
        {
            // A null hex clears the highlight.
            if (OnTargetSelectedInvoker != null) OnTargetSelectedInvoker(this, new TargetSelectedEventArgs(hex));
        }
    }
}
