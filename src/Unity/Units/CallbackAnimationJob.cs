/*
 * An animation job that finishes at once and runs its optional callback, whether it is started or
 * played instantly.
 */
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units
{
	public class CallbackAnimationJob : AnimationJob
	{
		public delegate void AnimationCallback();

		private string _name;
		private AnimationCallback _callback;

		public CallbackAnimationJob(AnimationCallback callback, string name = "")
		{
			_callback = callback;
			CanInstaPlay = true;
			_name = name;
		}

		public override void Start(UnitController controller)
		{
			Finish();
		}
		
		public override void InstaPlay()
		{
			Finish();
		}

		public override void Update()
		{
			
		}

		public override void LateUpdate()
		{

		}

		/// <summary>
		/// Done is set whether or not a callback was given.
		/// </summary>
		public override void Finish()
		{
			if (_callback != null)
			{
				_callback();
			}
			Done = true;
		}
	}
}
