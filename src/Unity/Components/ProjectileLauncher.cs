/*
 * Fires a timed burst of projectiles at a target. LaunchAt activates the object, resets its state
 * and schedules Launch once per shot. Each Launch plays the sound and spawns a muzzle flash and
 * projectile from FXPool. Update waits until every shot has fired, the sound has stopped and each
 * projectile reports Done, then calls Finish. Finish returns the projectiles to the pool and hides
 * the launcher.
 */
using UnityEngine;
using System.Collections.Generic;

using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Unity.Components.Projectiles;

namespace GalsaNia.BW.Game.Unity.Components
{
	[AddComponentMenu("GalsaNia/Battleworlds/Units/Projectile Launcher")]
	public class ProjectileLauncher : MonoBehaviour
	{
		public float		LaunchOffset			= 0;	// delay before the first Launch()
		public int			Shots					= 1;	// number of shots launched
		public float		BetweenShots			= 0;	// delay between shots
		public string		useForWeaponType		= "";
        public AudioClip    launchSound;

		public string		ProjectilePrefabName	;
		public string		MuzzleFlashName			;

		bool		launched				= false	;
		Vector3		_target					;
		int			_shot					= 0;
        private List<GameObject> _projectiles = new List<GameObject>();

		public bool Done { get; set; }

		void Awake()
		{
            FXPool.Init();

			// Stays inactive until LaunchAt turns it on.
			gameObject.SetActive(false);
		}

		internal void LaunchAt(Vector3 target)
		{
			gameObject.SetActive(true);
			launched = true;
			Done = false;
			_projectiles.Clear();
			_shot = 0;
			_target = target;
			// With LaunchOffset 0.2, BetweenShots 0.1 and Shots 3, Launch runs at 0.2, 0.3 and 0.4
			// seconds.
			for (int i = 0; i < Shots; i++)
				Invoke("Launch", LaunchOffset + BetweenShots * i);
		}

		/// <summary>
		/// Called by name through Invoke, so renaming it stops the shots.
		/// </summary>
		internal void Launch()
		{
			// attack sound
			if ((launchSound != null))
			{
				audio.minDistance = 50f;
				audio.maxDistance = 50f;
				audio.clip = launchSound;
				audio.volume = SoundManagerComponent.GetVolumeByCategory(SoundManagerComponent.AudioCategories.SFX_Combat);
				audio.Play();
			}

			if (MuzzleFlashName != "")
				FXPool.SpawnEffect(MuzzleFlashName, transform.position, transform.rotation, 0.5f);
			if (ProjectilePrefabName != "")
			{
				GameObject projectile = FXPool.SpawnProjectile(ProjectilePrefabName, transform.position, _target);
				_projectiles.Add(projectile);
			}
			_shot++;
		}

		internal void Finish()
		{
			audio.clip = null;
			Done = true;
			foreach (var projectile in _projectiles)
			{
				FXPool.Release(projectile);
			}
			
			gameObject.SetActive(false);
		}

		public void Update()
		{
			// After Finish, no further checks run until the next LaunchAt.
			if (Done)
				return;
            bool finished = launched && !audio.isPlaying;


			// Finishing is only considered once the shot count reaches Shots.
			if (_shot == Shots)
			{
				foreach (GameObject projectile in _projectiles)
				{
					Projectile p = projectile.GetComponent<Projectile>();
					finished = finished && p.Done;
				}
				if (finished)
					Finish();
			}
		}
	}
	//--------------------------------------------------------------------------
}
