/*
 * A game subsystem with initialize and deinitialize steps, per-frame updates when required, and a
 * loading status. Being IComparable lets components be sorted.
 */
using System;

namespace GalsaNia.BW.Game
{
    public interface IGameComponent : IComparable
    {
        bool InitializeComponent();
        void DeinitializeComponent();
        bool IsUpdateRequired { get; }
        bool IsLoadingComplete { get; }
        void UpdateComponent(float deltaTime);
        bool Initialized{ get; set; }
    }
}
