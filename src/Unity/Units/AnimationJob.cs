using UnityEngine;
using GalsaNia.BW.Game.Core.Units;
using System;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units
{
    public abstract class AnimationJob
    {
        /// <summary>
        /// Both flags start false through the constructor.
        /// </summary>
        bool _isDone;
		bool _instaPlayable;

        public AnimationJob() {
            CanInstaPlay = false;
            Done = false;
        }

        public abstract void Start(UnitController controller);

        /// <summary>
        /// Called repeatedly while Done is false; a job must set Done itself or it keeps running.
        /// </summary>
        public abstract void Update();

        public abstract void LateUpdate();

        public abstract void Finish();

        /// <summary>
        /// Flags this AnimationJob as done for UnitController.
        /// </summary>
        public bool Done {
            get => _isDone;
            set => _isDone = value;
        }

        /// <summary>
        /// Sets the animation to its final state and flags it as done.
        /// </summary>
        public virtual void InstaPlay()
        {
            // Only marks the job done; subclasses that set CanInstaPlay must override this to also
            // jump to the final visual state.
            Done = true;
        }

        /// <summary>
        /// Indicates if an AnimationJob can Insta Play.
        /// </summary>
        /// <remarks> Override InstaPlay when CanInstaPlay is true.</remarks>
        public bool CanInstaPlay {
            get => _instaPlayable;
            set => _instaPlayable = value;
        }

        /// <summary>
        /// Indicates, if the UnitController has to hide the UnitHUD, when the job is running.
        /// </summary>
        public virtual bool HideUnitHud {
            // Defaults to true, so the HUD is hidden unless a subclass overrides this.
            get {return true;}
        }
    }
}
