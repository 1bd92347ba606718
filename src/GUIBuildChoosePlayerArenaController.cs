/*
 * Shows one arena entry on the player map. It displays the arena name and the lowest trophy count
 * it needs, and shows a lock and a material that depend on where the local user's trophies fall
 * between the arena's minimum and maximum.
 */
using TMPro;
using UIPro;
using UnityEngine;

public class GUIBuildChoosePlayerArenaController : MonoBehaviour
{
	public ProImage arenaImage;
	public TextMeshProUGUI arenaName;
	public TextMeshProUGUI trophiesRequirements;
	public ProImage lockImage;
	
	public void UpdateInfo(string name, int minTrophies, int maxTrophies)
	{
		int trophies = User.LocalUser.Trophies;
		
		this.arenaName.text = name;
		// Negative minimums display as "0+".
		this.trophiesRequirements.text = string.Format("{0}+ <sprite name={1}>", Mathf.Max(0,minTrophies), TMProSprites.Trophy);
		
		this.lockImage.gameObject.SetActive(trophies < minTrophies);
		
		// With min 400 and max 800, 300 trophies gives the locked material, 500 gives selected and
		// 900 gives normal.
		if (trophies >= maxTrophies)
		{
			this.arenaImage.material = PersistentSingleton<MaterialsManager>.instance.UnlockableNormalMaterial;
		}
		else if (trophies < minTrophies)
		{
			this.arenaImage.material = PersistentSingleton<MaterialsManager>.instance.UnlockableLockedMaterial;
		}
		else
		{
			this.arenaImage.material = PersistentSingleton<MaterialsManager>.instance.UnlockableSelectedMaterial;
		}
	}
}
