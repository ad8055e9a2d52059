/*
 * Lets the unit notify its presentation through four events: special animations, hide status,
 * failed moves and failed actions. Each event wraps a private delegate through custom add and
 * remove accessors. Each raising method builds fresh arguments that carry the unit or the failure
 * reason. When no one subscribes, raising is skipped, except for special animations, which then go
 * to the unit's OnOrderVisualized.
 */
using System;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class VisualisationModule: Module
    {
        /// <summary>
        /// Carries the reason given to FireFailedMove, unchanged, to MoveFailed subscribers.
        /// </summary>
        public class FailedMoveEventArgs: EventArgs
        {
            public readonly InvalidHexReason Reason;

            public FailedMoveEventArgs( InvalidHexReason reason )
            {
                Reason = reason;
            }
        }

        /// <summary>
        /// Carries the reason given to FireFailedAction, unchanged, to ActionFailed subscribers.
        /// </summary>
        public class FailedActionEventArgs : EventArgs
        {
            public readonly CannotInteractReason Reason;

            public FailedActionEventArgs( CannotInteractReason reason )
            {
                Reason = reason;
            }
        }
        #region VisualizeSpecialAnimation

        /// <summary>
        /// PlaySpecialAnimation checks this delegate for null to choose between raising the event
        /// and the fallback.
        /// </summary>
        private EventHandler<SpecialAnimationEventArgs> VisualizeSpecialAnimationInvoker;
        /// <summary>
        /// Notifies Unitspresentation that it should play a special animation.
        /// </summary>
        public event EventHandler<SpecialAnimationEventArgs> VisualizeSpecialAnimation
        {
            add
            {
                VisualizeSpecialAnimationInvoker += value;
            }
            remove
            {
                VisualizeSpecialAnimationInvoker -= value;
            }
        }

        /// <summary>
        /// With a subscriber, only the event sees the arguments. Without one, the same arguments go
        /// to the unit's OnOrderVisualized, so the request is not lost. Exactly one of the two
        /// paths runs per call.
        /// </summary>
        public void PlaySpecialAnimation( string animationName, bool playInstantly )
        {
            SpecialAnimationEventArgs eventArgs = new SpecialAnimationEventArgs( animationName, Container.Unit, playInstantly );

            if ( VisualizeSpecialAnimationInvoker != null )
                VisualizeSpecialAnimationInvoker( this, eventArgs );
            else
                Container.Unit.OnOrderVisualized( eventArgs );
        }
        #endregion

        #region VisualizeHideStatus

        /// <summary>
        /// Notifies the visualization that the unit shouldn't be visualized
        /// </summary>
        private EventHandler<VisualizeHideStatusEventArgs> VisualizeHideStatusInvoker;
        public event EventHandler<VisualizeHideStatusEventArgs> VisualizeHideStatus
        {
            add
            {
                VisualizeHideStatusInvoker += value;
            }
            remove
            {
                VisualizeHideStatusInvoker -= value;
            }
        }

        /// <summary>
        /// The flag is passed through as given. With no subscriber the call does nothing.
        /// </summary>
        public void OnVisualizeHideStatus( bool state )
        {
            if ( VisualizeHideStatusInvoker != null )
                VisualizeHideStatusInvoker( this, new VisualizeHideStatusEventArgs( Container.Unit, state ) );
        }
        #endregion

        #region Move-/ActionFailed

        private EventHandler<FailedMoveEventArgs> MoveFailedInvoker;

        /// <summary>
        /// Notifies the unit presentation that the move order couldn't be performed and gives a reason
        /// </summary>
        public event EventHandler<FailedMoveEventArgs> MoveFailed
        {
            add
            {
                MoveFailedInvoker += value;
            }
            remove
            {
                MoveFailedInvoker -= value;
            }
        }

        /// <summary>
        /// With no listener, the failure reason is simply dropped.
        /// </summary>
        internal void FireFailedMove( InvalidHexReason invalidHexReason )
        {
            if ( MoveFailedInvoker != null )
                MoveFailedInvoker( this, new FailedMoveEventArgs( invalidHexReason ) );
        }

        /// <summary>
        /// Notifies the unit presentation that the action order couldn't be performed and gives a reason
        /// </summary>
        private EventHandler<FailedActionEventArgs> ActionFailedInvoker;
        public event EventHandler<FailedActionEventArgs> ActionFailed
        {
            add
            {
                ActionFailedInvoker += value;
            }
            remove
            {
                ActionFailedInvoker -= value;
            }
        }

        /// <summary>
        /// Follows the same pattern as FireFailedMove, but for interaction orders instead of moves.
        /// </summary>
        internal void FireFailedAction( CannotInteractReason cannotInteractReason )
        {
            if ( ActionFailedInvoker != null )
                ActionFailedInvoker( this, new FailedActionEventArgs( cannotInteractReason ) );
        }
        #endregion
    }
}
