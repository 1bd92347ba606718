/*
 * Scene-scoped singleton that holds the materials assigned in the inspector for showing skill
 * status effects on entities.
 */
using UnityEngine;

namespace Core
{
	public class MaterialManager : DestroyableSingleton<MaterialManager>
	{
		[Header("Skill effect materials")]
		public Material poison;
		public Material freeze;
        public Material haste;
        public Material enpower;
        public Material magicBarier;
        public Material fear;
        public Material mindControl;
	}
}
