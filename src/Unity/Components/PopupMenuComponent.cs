using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Orders;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The ingame popup menu that the touch input modes open and close through the InputManager:
    /// it holds the open menu's elements, reports its state back, and runs a picked element's
    /// command.
    /// </summary>
    public class PopupMenuComponent : GameComponent
    {
        // The open menu's elements; null while the menu is closed.
        public List<PopupMenuElement> Elements { get; private set; }

        public override bool InitializeComponent()
        {
            base.InitializeComponent();
            GameApp.Input.OnPopupMenuOpen += OnPopupMenuOpen;
            GameApp.Input.OnPopupMenuClose += OnPopupMenuClose;
            return true;
        }

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            GameApp.Input.OnPopupMenuOpen -= OnPopupMenuOpen;
            GameApp.Input.OnPopupMenuClose -= OnPopupMenuClose;
        }

        private void OnPopupMenuOpen(object sender, PopupMenuOpenEventArgs e)
        {
            Elements = e.elements;
            GameApp.Input.OnPopupMenuToggled(true);
        }

        private void OnPopupMenuClose(object sender, EventArgs e)
        {
            Elements = null;
            GameApp.Input.OnPopupMenuToggled(false);
        }

        /// <summary>
        /// A tap on an element: the menu closes and the element's command runs.
        /// </summary>
        public void Pick(PopupMenuElement element)
        {
            GameApp.Input.ClosePopupMenu();
            switch (element.Command)
            {
                case "EndTurn":
                    GameApp.Input.InjectOrder(new PlayerOrder(Game.Processor, PlayerOrder.ActionType.EndTurn));
                    GameApp.Input.InjectOrder(new PlayerOrder(Game.Processor, PlayerOrder.ActionType.BeginTurn));
                    break;
                case "OpenWindow":
                    GameApp.Components.Find<WindowManagerComponent>().ShowWindow(element.Parameter, false);
                    break;
            }
        }
    }
}
