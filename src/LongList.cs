using System.Collections.Generic;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// The album's scrolling row of cards: one column (templatePrefab) per two cards, placed side by
/// side columnWidth apart. Columns are made when more are needed and reused afterwards; columns
/// left over are cleared and switched off.
/// </summary>
public class LongList : MonoBehaviour
{
	public GameObject templatePrefab;

	/// <summary>
	/// The album the cards belong to.
	/// </summary>
	public GUIBuildCardsCollectionMenu CardsCollectionMenu;

	/// <summary>
	/// Where the columns go; this object when unset.
	/// </summary>
	public RectTransform content;

	public float columnWidth = 300f;

	private readonly List<GUIBuildCardsCollectionDoubleCard> columns = new List<GUIBuildCardsCollectionDoubleCard>();
	private readonly List<RectTransform> columnObjects = new List<RectTransform>();

	/// <summary>
	/// How many columns are in use.
	/// </summary>
	public int VisibleColumnsCount { get; private set; }

	private RectTransform Content
	{
		get { return content != null ? content : (content = GetComponent<RectTransform>()); }
	}

	/// <summary>
	/// Shows the cards in order, top then bottom card of each column; an odd last card gets an
	/// empty card below it.
	/// </summary>
	public void SetCards(IList<LinkedCard> cards)
	{
		int columnCount = (cards.Count + 1) / 2;
		Vector3 prefabPosition = templatePrefab != null && templatePrefab.GetComponent<RectTransform>() != null
			? (Vector3)templatePrefab.GetComponent<RectTransform>().anchoredPosition
			: Vector3.zero;

		for (int i = 0; i < columnCount; i++)
		{
			LinkedCard top = cards[2 * i];
			LinkedCard bottom = 2 * i + 1 < cards.Count ? cards[2 * i + 1] : LinkedCard.EmptyGameCard;

			if (i < columns.Count)
			{
				columnObjects[i].gameObject.SetActive(true);
				columns[i].UpdateDoubleCard(top, bottom);
				continue;
			}

			GameObject columnObject = AssetPool.LoadPrefabInstanceForGUI(templatePrefab, AssetType.CardPrefab, Vector3.zero, Quaternion.identity, Content);
			RectTransform columnRect = columnObject.GetComponent<RectTransform>();
			var column = new GUIBuildCardsCollectionDoubleCard(top, bottom, i * columnWidth, prefabPosition, columnRect, this);
			columnRect.anchoredPosition = new Vector2(column.PositionX.x, column.PositionX.y);

			BindingContext context = columnObject.GetComponent<BindingContext>();
			if (context != null)
			{
				context.DataInstance = column;
			}

			columns.Add(column);
			columnObjects.Add(columnRect);
		}

		for (int i = columnCount; i < columns.Count; i++)
		{
			columns[i].ClearEventsDoubleCard();
			columnObjects[i].gameObject.SetActive(false);
		}

		VisibleColumnsCount = columnCount;

		// The content is as wide as the columns shown.
		Content.sizeDelta = new Vector2(columnCount * columnWidth, Content.sizeDelta.y);
	}
}
