using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The damage effects of a unit model (the child tagged "DamageEffect"): smoke that thickens
    /// as the unit loses health, a stun effect and the explosion when it dies.
    /// </summary>
    public class DamageSmoke : MonoBehaviour
    {
        /// <summary>
        /// Smoke emitters from light to heavy; smoke level n lets the first n emit.
        /// </summary>
        public ParticleSystem[] Smoke = new ParticleSystem[0];
        public GameObject StunEffect;
        public GameObject Explosion;

        public void Explode()
        {
            setSmoke(0);
            HideStunEffect();
            if (Explosion != null)
                Explosion.SetActive(true);
        }

        public void HideStunEffect()
        {
            if (StunEffect != null)
                StunEffect.SetActive(false);
        }

        public void setSmoke(int level)
        {
            for (int i = 0; i < Smoke.Length; i++)
                Smoke[i].enableEmission = i < level;
        }

        public void ShowStunEffect()
        {
            if (StunEffect != null)
                StunEffect.SetActive(true);
        }
    }
}
