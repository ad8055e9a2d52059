/*
 * Runs one attack. Start fires each matching child ProjectileLauncher at the target, optionally
 * scattered, and plays the object's "@attack" clip and its sound. Update finishes the job once
 * every launched launcher is Done and the clip has stopped. The optional fixed transform gets back
 * its Start-time rotation in each LateUpdate and at Finish.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Units
{
  /// <summary>
  /// Animation job that fires the unit's projectile launchers at a target
  /// position and plays the attack animation.
  /// </summary>
  public class AttackAnimationJob : LegacyAnimationJob
  {
    //position the projectiles are launched at
    private Vector3 _targetPosition;
    private Vector3 _start;
    private float _maxDeviation;
    private List<ProjectileLauncher> _launchers;
    private string _weaponType;
    private string _animationName;

    /// <summary>
    /// Transform whose rotation is kept as it was when the job started.
    /// </summary>
    private Transform _fixedTransform;
    private Quaternion _fixedRotation;

    public AttackAnimationJob(UnitController ctrl, Vector3 targetPosition, string weaponType, float maxDeviation, Transform fixedTransform) 
      : base(ctrl)
    {
      _maxDeviation = maxDeviation;
      _targetPosition = targetPosition;
      _weaponType = weaponType;
      _launchers = new List<ProjectileLauncher>();
      _fixedTransform = fixedTransform;
    }

    public override void Start(UnitController controller)
    {
      base.Start(controller);
      if(_fixedTransform != null)
      {
        _fixedRotation = _fixedTransform.rotation;
      }

      _start = transform.position;
      //Launch Projectiles
      var sprayLaunchers = transform.GetComponentsInChildren<ProjectileLauncher>(true);
      _launchers.Clear();
      // The search includes inactive children. Launchers with an empty useForWeaponType fire for
      // every weapon; the others fire only for an equal weapon type.
      foreach(var launcher in sprayLaunchers)
      {
        //for now this could only be the projectile launchers for "area" targeted units
        if(launcher.useForWeaponType.Length > 0 && _weaponType != launcher.useForWeaponType) {
          continue;
        }
        if(_maxDeviation > 0) 
        {
          Vector3 deviation = UnityEngine.Random.insideUnitSphere * _maxDeviation;
          // Flipping y keeps the scatter in the upper half sphere: with maxDeviation 2, the sample
          // (0.5,-0.25,0.1) gives the offset (1,0.5,0.2).
          if(deviation.y < 0) deviation.y *= -1;
          launcher.LaunchAt(_targetPosition + deviation);
        }
        else 
        {
          launcher.LaunchAt(_targetPosition);
        }

        _launchers.Add(launcher);
      }

      //Play animation (should come from unit?)
      _animationName = null;
      // The clip is looked up as the animation object's name plus "@attack". Without it no clip
      // plays, but the sound below still plays when a sound player exists.
      if(animation && animation[this.animation.gameObject.name + "@attack"])
      {
        _animationName = this.animation.gameObject.name + "@attack";
        this.animation.Play(_animationName);
      }

      //Play Animation__SOUND (attack)
      if(animationSoundPlayer != null && animation)
      {
        var animationName = this.animation.gameObject.name + "@attack";
        animationSoundPlayer.PlayAnimationSound(animationName, false);
      }
    }

    public override void Update()
    {
      bool launchersDone = true;
      // With no launchers this stays true, so only the clip decides when the job finishes.
      if(_launchers.Count > 0) {
        foreach(var l in _launchers) {
          launchersDone = launchersDone && (l.Done);
        }
      }

      // A missing clip leaves _animationName null, so the job can finish on its first Update.
      bool animationPlaying = (animation != null && _animationName != null && animation.IsPlaying(_animationName));

      if(launchersDone && !animationPlaying)
      {
        Finish();
      }
    }

    public override void LateUpdate()
    {
      FixTransforms();
    }

    private void FixTransforms()
    {
      if(_fixedTransform != null)
      {
        _fixedTransform.rotation = _fixedRotation;
      }
    }

    public override void Finish()
    {
      FixTransforms();
      base.Finish();
      
      Done = true;
    }
  }
}
