/*
 * Holds a pair of collection cards, top and bottom, created from the "CollectionCard" prefab under
 * the given RectTransform, and forwards bulk operations such as update, hide and clear to both.
 * Construction starts a coroutine that creates the top card, yields, then creates the bottom card.
 * Until that second step runs, bottomCard stays null, which is why each forwarding method checks
 * it. Setting PositionX raises a binding notification.
 */
using Foundation.Databinding;
using System.Collections;
using UnityEngine;

public class GUIBuildCardsCollectionDoubleCard : ObservableObject {

    #region Public Members

    public CollectionCard topCard;
    public CollectionCard bottomCard;

    #endregion

    #region Private Members

    private Vector3 positionX;
    private RectTransform rect;
    private LongList dataLongList;

    #endregion

    #region Binding Methods

    public GUIBuildCardsCollectionDoubleCard(LinkedCard cardTop, LinkedCard cardBot, RectTransform thisRect, LongList list) {
        dataLongList = list;
        rect = thisRect;
        StartCoroutine(InitializeGameObjects(cardTop, cardBot, thisRect));
    }

    public GUIBuildCardsCollectionDoubleCard(LinkedCard cardTop, LinkedCard cardBot, float positionX, Vector3 prefabAnchoredPosition, RectTransform thisRect, LongList list) : this(cardTop, cardBot, thisRect, list) {
        // Keeps the prefab's anchored y and z and replaces only x; for example, positionX 200 with
        // prefab (0, -40, 0) gives (200, -40, 0).
        PositionX = new Vector3(positionX, prefabAnchoredPosition.y, prefabAnchoredPosition.z);
    }

    #endregion

    #region Properties

    public Vector3 PositionX {
        set {
            positionX = value;
            // Reports the change under the name "PositionX" so bound views can refresh.
            NotifyProperty("PositionX", PositionX);
        }
        get {
            return positionX;
        }
    }

    public LongList DataLongListt {
        get {
            return dataLongList;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The top card is used without a null check, so it must already exist; the bottom card is
    /// skipped while it is still null.
    /// </summary>
    public void UpdateDoubleCard(LinkedCard cardTop, LinkedCard cardBot) {
        topCard.UpdateThis(cardTop);

        if (bottomCard != null) {
            bottomCard.UpdateThis(cardBot);
        }
    }

    public void UpdateDoubleCardImages() {
        topCard.UpdateCardImage();

        if (bottomCard != null) {
            bottomCard.UpdateCardImage();
        }
    }

    public void HideCards() {
        topCard.HideCardBase();

        if (bottomCard != null) {
            bottomCard.HideCardBase();
        }
    }

    public void ClearDoubleCard() {
        topCard.Clear();

        if (bottomCard != null) {
            bottomCard.Clear();
        }  
    }

    public void ClearEventsDoubleCard() {
        topCard.ClearEvents();

        if (bottomCard != null) {
            bottomCard.ClearEvents();
        }
    }

    public void HideButtons() {
        topCard.HideButtons(false);

        if (bottomCard != null) {
            bottomCard.HideButtons(false);
        }
    }
    #endregion

    private IEnumerator InitializeGameObjects(LinkedCard cardTop, LinkedCard cardBot, RectTransform thisRect) {
        topCard = AssetPool.LoadPrefabInstanceForGUI(Singleton<GUIBuild>.instance.AssetList.GetPrefab("CollectionCard"), AssetType.CardPrefab, Vector3.zero, Quaternion.identity, thisRect).GetComponent<CollectionCard>();
        topCard.SetContainer(this);
        topCard.UpdateThis(cardTop);
        // Yields once, so the two card instances are created on separate steps of the coroutine.
        yield return null;

        bottomCard = AssetPool.LoadPrefabInstanceForGUI(Singleton<GUIBuild>.instance.AssetList.GetPrefab("CollectionCard"), AssetType.CardPrefab, Vector3.zero, Quaternion.identity, thisRect).GetComponent<CollectionCard>();
        bottomCard.SetContainer(this);
        // linkedCard is set directly before UpdateThis receives the same card.
        bottomCard.linkedCard = cardBot;

        if (bottomCard != null) {
            bottomCard.UpdateThis(cardBot);
        }
    }
}
