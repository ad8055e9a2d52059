/*
 * Animation job that plays one named legacy animation clip on a unit at a given speed and starting
 * point, then marks itself Done once the clip stops playing. Update polls the clip each frame.
 * InstaPlay skips playback and only poses the unit at the clip's end.
 */
using UnityEngine;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units
{
	public class SpecialAnimationJob : LegacyAnimationJob
	{
		private string _animationName;
		private float _speed;
		private float _normalizedTime;
		
		public SpecialAnimationJob(UnitController ctrl, string animationName, float speed, float normalizedTime) : 
			base(ctrl)
		{
			_animationName = animationName;
			_speed = speed;
			_normalizedTime = normalizedTime;
		}
		
		public override void InstaPlay ()
		{
			// Indexing the animation by name yields a Unity object whose bool conversion is false
			// when the clip is absent. In that case nothing is sampled, but the job is still
			// marked Done.
			if(animation != null && animation[_animationName])
			{
				Logger.Log("Instaplay " + _animationName, LogLevel.Log);
				animation[_animationName].enabled = true;
				// Enabling the state at normalizedTime 1, sampling and then disabling it applies
				// the final frame as a pose without leaving the clip running. It uses the end even
				// when _speed is negative.
				animation[_animationName].normalizedTime = 1.0f;
				animation[_animationName].weight = 1f;
				animation.Sample();
				animation[_animationName].enabled = false;
			}
			Done = true;
		}
		
		public override void Start (UnitController controller)
		{
			base.Start (controller);
			Logger.Log("Start special animation",LogLevel.Log);
			if(animation != null && animation[_animationName])
			{
				Logger.Log("Start playing " + _animationName,LogLevel.Log);
				animation.Play(_animationName);
				// Speed and start position are set after Play, on the state that Play started. A
				// negative speed also tells the sound player to play in reverse.
				animation[_animationName].speed = _speed;
				animation[_animationName].normalizedTime = _normalizedTime;
				if(animationSoundPlayer != null)
					animationSoundPlayer.PlayAnimationSound(animation.GetClip(_animationName),_speed < 0f);			
			}
			else
			{
				// With no clip, the job ends at once through base.Finish, which skips this class's
				// Finish log.
				base.Finish();
				Done = true;
			}
		}	
		
		public override void Update ()
		{
			// The Done check stops Finish from running again on frames after the job has ended.
			if(Done) return;
			if(animation != null)
			{
				if(!animation.IsPlaying(_animationName))
					Finish();				
			}
			else
				Finish();
		}
		
		/// <summary>
		/// This empty override stands in for the base LateUpdate, which is never called here.
		/// </summary>
		public override void LateUpdate ()
		{
			
		}
		
		public override void Finish ()
		{
			Logger.Log("Finish " + _animationName, LogLevel.Log);
			base.Finish();
			Done = true;
		}
	}
}
