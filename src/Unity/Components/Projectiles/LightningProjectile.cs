/*
 * Draws a projectile as one or more jittering lightning bolts from the object's position to
 * TargetPosition. Init, run from Start, adds one child LineRenderer per bolt, sized to the
 * distance. Update advances the inherited Time. Before warmUp it ramps up the particle emission
 * rate, and from warmUp until duration it reshapes the bolts and spawns the hit effect. After that
 * it destroys the line renderers, returns the hit effect and this object to FXPool, and sets Done.
 * A negative duration never reaches that teardown branch.
 */
using UnityEngine;
using GalsaNia.BW.Game.Unity;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Components.Projectiles
{
  [AddComponentMenu("GalsaNia/Battleworlds/Units/Lightning Projectile")]
  public class LightningProjectile : Projectile
  {
    private Lightning[] lightnings;

    public int lightningCount = 1;
    public int vertexPerMeter = 10;

    public float scale = 1.0f;
    public float warmUp = 2.0f;
    public float duration = 5.0f;
    public float width = 0.1f;

    public Material material;
    public string effectHitName;

    private int vertexCount;
    private float oneOverZigs; //just optimisation 1/divisions

    private GameObject _hit;

    /// <summary>
    /// The vertex count is fixed here from the starting distance and truncated: 10 per meter over
    /// 4.35 m gives 43. A zero distance gives 0 vertices, an infinite oneOverZigs and an animation
    /// loop that does nothing.
    /// </summary>
    public override void Init()
    {
      Done = false;
      //just optimisation
      vertexCount = (int)(vertexPerMeter * Vector3.Distance(transform.position, TargetPosition));
      oneOverZigs = 1.0f / vertexCount;
      lightnings = new Lightning[lightningCount];
      //line renderers

      for(int i = 0; i < lightningCount; i++)
      {
        GameObject o = new GameObject("Lightning");
        o.transform.parent = this.transform;
        LineRenderer line = o.AddComponent<LineRenderer>();
        line.material = material;
        line.SetColors((Color.cyan), (Color.white));
        line.SetWidth(width, width);
        line.SetVertexCount(vertexCount);
        Lightning l = new Lightning(line);
        lightnings[i] = l;
      }
    }

    public void Start()
    {
      //initialize line renderers
      Init();
    }

    public void Update()
    {
      Time += UnityEngine.Time.deltaTime;
      if(Time < duration || duration < 0)
      {
        //because with the original script the speed increases after some time
        //so we want some warm up time
        if(Time > warmUp)
        {
          AnimateLightnings();
          // Unity's object bool test spawns the effect only while _hit is null or destroyed, so it
          // appears once per run.
          if(!_hit) _hit = FXPool.SpawnEffect(effectHitName, TargetPosition, Quaternion.identity, 0);
        }
        else
        {
          //count up the particle emitter
          particleSystem.emissionRate = 2 + Time * 3;
        }
      }
      else
      {
        //destroy the line renderers
        foreach(Lightning l in lightnings)
        {
          Destroy(l.lineRenderer);
        }
        //kill the particle system
        FXPool.Release(_hit);
        _hit = null;
        particleSystem.enableEmission = false;
        particleSystem.gameObject.SetActive(false);
        FXPool.Release(gameObject, 3);

        Done = true;
      }
    }

    /// <summary>
    /// Each bolt scales time by its own random vector, so the bolts move through the noise at
    /// different rates and directions.
    /// </summary>
    private void AnimateLightnings()
    {
      //calculate new vertices
      foreach(Lightning l in lightnings)
      {
        //add some perlin noise
        float timeX = UnityEngine.Time.time * Speed * l.timeRandomizer.x;
        float timeY = UnityEngine.Time.time * Speed * l.timeRandomizer.y;
        float timeZ = UnityEngine.Time.time * Speed * l.timeRandomizer.z;

        for(int i = 0; i < vertexCount; i++)
        {
          // sin(pi * t) is 0 at the start and 1 at the midpoint. The bolt therefore arcs one unit
          // upward in the middle, and the noise fades toward the start. With 10 vertices, i = 5
          // gives t = 0.5 and yOff = 1.
          float yOff = Mathf.Sin(oneOverZigs * i * Mathf.PI);
          //add the circle offset so we got a nicer effect
          Vector3 linePos = Vector3.Lerp(transform.position, TargetPosition, oneOverZigs * i);
          // PerlinNoise returns roughly 0 to 1, so subtracting 0.5 centres each axis offset on
          // zero.
          Vector3 perlin = new Vector3(Mathf.PerlinNoise(timeX + linePos.x, timeX + linePos.z) - 0.5f,
                         Mathf.PerlinNoise(timeY + linePos.x, timeY + linePos.z) - 0.5f,
                         Mathf.PerlinNoise(timeZ + linePos.x, timeZ + linePos.z) - 0.5f);
          linePos += perlin * scale * yOff + Vector3.up * yOff;

          l.SetPosition(i, linePos);
        }
      }
    }

    /// <summary>
    /// Pairs a line renderer with a random vector inside the unit sphere; its components may be
    /// negative.
    /// </summary>
    private class Lightning
    {
      public LineRenderer lineRenderer;
      public Vector3 timeRandomizer;

      public Lightning(LineRenderer line)
      {
        lineRenderer = line;
        timeRandomizer = UnityEngine.Random.insideUnitSphere;
      }

      public void SetPosition(int index, Vector3 position)
      {
        lineRenderer.SetPosition(index, position);
      }
    }
  }
}
