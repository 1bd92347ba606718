/*
 * Gives public entry points, such as UI or animation callbacks, for playing spell prefabs and
 * scene particle effects at `SpellPosition`. Spells and bolts share one instance slot,
 * `m_TempSpell`, so starting any of them destroys the one before. Effects are existing particle
 * systems that are started in place, and the one played before is stopped.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    public GameObject PoisonSpell;
    public GameObject Poison2Spell;
    public GameObject Poison3Spell;
    public GameObject MeteorSpell;
    public GameObject FreezeBolt1;
    public GameObject FreezeBolt2;
    public GameObject FreezeBolt3;
    public GameObject FreezeSpell;
    public GameObject HasteSpell;
    public GameObject FearSpell;
    public GameObject BarrierBolt;
    public GameObject BarrierSpell;
    public ParticleSystem PoisonEffect;
    public ParticleSystem PoisonEffect2;
    public ParticleSystem HasteEffect;
    public ParticleSystem FearEffect;
    public Vector3 SpellPosition = Vector3.zero;

    /// <summary>
    /// Holds the most recent spell or bolt instance. It is typed as Object because that is what
    /// Instantiate returns for this call.
    /// </summary>
    private Object m_TempSpell;
    private ParticleSystem m_TempEffect;

    public void PlayPoisonSpell()
    {
        this.PlaySpell(this.PoisonSpell);
    }

    public void PlayPoison2Spell()
    {
        this.PlaySpell(this.Poison2Spell);
    }

    public void PlayPoison3Spell()
    {
        this.PlaySpell(this.Poison3Spell);
    }

    public void PlayMeteorSpell()
    {
        this.PlaySpell(this.MeteorSpell);
    }

    public void PlayFreezeBolt1()
    {
        this.PlayBolt(this.FreezeBolt1);
    }

    public void PlayFreezeBolt2()
    {
        this.PlayBolt(this.FreezeBolt2);
    }

    public void PlayFreezeBolt3()
    {
        this.PlayBolt(this.FreezeBolt3);
    }

    public void PlayFreezeSpell()
    {
        this.PlaySpell(this.FreezeSpell);
    }

    public void PlayHasteSpell()
    {
        this.PlaySpell(this.HasteSpell);
    }

    public void PlayFearSpell()
    {
        this.PlaySpell(this.FearSpell);
    }

    public void PlayBarrierBolt()
    {
        this.PlayBolt(this.BarrierBolt);
    }

    public void PlayBarrierSpell()
    {
        this.PlaySpell(this.BarrierSpell);
    }

    public void PlayPoisonEffect()
    {
        this.PlayEffect(this.PoisonEffect);
    }

    public void PlayPoisonEffect2()
    {
        this.PlayEffect(this.PoisonEffect2);
    }

    public void PlayHasteEffect()
    {
        this.PlayEffect(this.HasteEffect);
    }

    public void PlayFearEffect()
    {
        this.PlayEffect(this.FearEffect);
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so the old and new instances exist together
    /// for that frame.
    /// </summary>
    private void PlaySpell(GameObject obj)
    {
        if (this.m_TempSpell != null)
        {
            Object.Destroy(this.m_TempSpell);
        }
        this.m_TempSpell = Object.Instantiate(obj, this.SpellPosition, Quaternion.identity);
    }

    /// <summary>
    /// The previous effect is only stopped, not destroyed, because these systems are scene objects
    /// that are reused. Calling this with the same system stops it and then plays it again.
    /// </summary>
    private void PlayEffect(ParticleSystem particles)
    {
        if (this.m_TempEffect != null)
        {
            this.m_TempEffect.Stop();
        }
        this.m_TempEffect = particles;
        this.m_TempEffect.Play();
    }

    private void PlayBolt(GameObject obj)
    {
        if (this.m_TempSpell != null)
        {
            Object.Destroy(this.m_TempSpell);
        }

        // Bolts spawn one unit above SpellPosition on the y axis.
        this.m_TempSpell = Object.Instantiate(obj, this.SpellPosition + new Vector3(0.0f, 1f), Quaternion.identity);
    }
}
