/*
 * Serializable placement of one map object: template, position, rotation and scale, defaulting to
 * one.
 */
using System;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects
{
	[Serializable]
	public class MapObject
	{
		public MapObjectTemplate Template;
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Scaling = Vector3.one;
	}
}
