/*
 * Singleton root that holds the chest group, the hero group and the background environment. Start
 * hides all three and listens for the hero group's backend confirmation. When that arrives, the
 * background is shown and the hero group is hidden. OnDestroy removes the listener after the base
 * cleanup.
 */
using UnityEngine;


public class ChestAndHeroHall : DestroyableSingleton<ChestAndHeroHall>
{
    public ChestGroup chestGroup;
    public HeroGroup heroGroup;
    public GameObject backgroundEnvironment;

    /// <summary>
    /// Fills only the empty references, searching inactive children too. The environment is the
    /// first direct child whose name contains "Environment".
    /// </summary>
    private void Reset()
    {
        if (chestGroup == null)
        {
            chestGroup = GetComponentInChildren<ChestGroup>(true);
        }
        if (heroGroup == null)
        {
            heroGroup = GetComponentInChildren<HeroGroup>(true);
        }
        if (backgroundEnvironment == null)
        {
            foreach (Transform child in transform)
            {
                if (child.name.Contains("Environment"))
                {
                    backgroundEnvironment = child.gameObject;
                    break;
                }
            }
        }
    }

    private void Start()
    {
        HideAll();

        if (heroGroup)
        {
            heroGroup.onHeroChoiceBackendConfirmed += OnHeroChoiceBackendConfirmed;
        }
    }

    void OnHeroChoiceBackendConfirmed(string heroCodeName)
    {
        backgroundEnvironment.SetActive(true);
        heroGroup.Hide();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (heroGroup)
        {
            heroGroup.onHeroChoiceBackendConfirmed -= OnHeroChoiceBackendConfirmed;
        }
    }

    /// <summary>
    /// All three references must be assigned, because each one is used without a null check.
    /// </summary>
    public void HideAll()
    {
        backgroundEnvironment.SetActive(false);
        chestGroup.Hide();
        heroGroup.Hide();
    }
}
