/*
 * Sets one uniform local scale on each listed particle system transform and each listed plain
 * transform. The value replaces the scale rather than multiplying it, so calling Scale(2) twice
 * still gives 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScalabeParticleSystemGroup : MonoBehaviour
{
    public List<ScalableParticleSystem> scalableList = new List<ScalableParticleSystem>();
    public List<Transform> scalableTransformList = new List<Transform>();

    public void Scale(float scale)
    {
        Vector3 vec3 = new Vector3(scale, scale, scale);
        foreach (ScalableParticleSystem scalableParticleSystem in scalableList)
        {
            scalableParticleSystem.particleSystem.transform.localScale = vec3;
        }
        foreach (Transform tran in scalableTransformList)
        {
            tran.localScale = vec3;
        }
    }

    /// <summary>
    /// The wrapper class lets the list be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class ScalableParticleSystem
    {
        public ParticleSystem particleSystem;
    }
}
