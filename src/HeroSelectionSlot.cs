using UnityEngine;

/// <summary>
/// Slot on the pedestal that holds a hero skin.
/// </summary>
public class HeroSelectionSlot : MonoBehaviour {
    public Collider bcollider;

    /// <summary>
    /// Корневой трансформ объекта
    /// </summary>
    public Transform skinRoot;

    /// <summary>
    /// Hero skin
    /// </summary>
    public EntitySkin HeroSkin { get; private set; }

    /// <summary>
    /// Hero codename
    /// </summary>
    public string HeroCodeName { get; private set; }

    private void Reset() {
        if (bcollider == null) {
            // Editor-only: takes the first collider found in the children.
            bcollider = this.GetComponentInChildren<Collider>();
        }

        if (skinRoot == null) {
            // Searches only two levels deep for a child whose name contains both "Skin" and
            // "Root".
            foreach (Transform tr in this.transform) {
                if (skinRoot != null) {
                    break;
                }

                this.Log("c name:{0}", tr.name);
                if (tr.name.Contains("Skin") && tr.name.Contains("Root")) {
                    skinRoot = tr;
                    break;
                } else {
                    foreach (Transform tr2 in tr) {
                        this.Log("c2 name:{0}", tr2.name);
                        if (tr2.name.Contains("Skin") && tr2.name.Contains("Root")) {
                            skinRoot = tr2;
                            break;
                        }
                    }
                }
            }
        }
    }

    internal void Init(string heroCodeName, EntitySkin skin) {
        HeroSkin = skin;

        //если скин есть - применить.
        if (skin != null) {
            //в нашем случае имя не важно, поэтому просто устанавливаем параметры трансформов.
            //но можно добавить.
            skin.transform.SetParent(this.skinRoot);
            // Snaps the skin onto the root by resetting its local transform after parenting.
            skin.transform.ResetLocals();

            //если бэк прислал данные по этому слоту - делаем его активным для прожатия
            this.bcollider.enabled = true;
        } else {
            //по этому скин НЕ существует, т.к. пришло от сервера пустое значение - мы её НЕ интерактивным.
            this.bcollider.enabled = false;
        }

        HeroCodeName = heroCodeName;
    }
}
