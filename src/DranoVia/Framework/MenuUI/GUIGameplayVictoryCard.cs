namespace DranoVia.Framework.MenuUI
{
  /// <summary>
  /// One reward in the campaign victory list: the card (or the gold, gems or experience pseudo
  /// card), how many, and whether it was won. The list's binder gives it the object that shows it.
  /// </summary>
  public class GUIGameplayVictoryCard : ListBinderElementObject
  {
    private GameCard gameCard;
    private int amount;
    private bool isClaimed;
    private bool isCurrency;
    private GUICardBase cardBase;

    public string AmountText
    {
      get { return isCurrency ? amount.ToString() : "x" + amount; }
    }

    public bool IsClaimed
    {
      get { return isClaimed; }
      private set
      {
        isClaimed = value;
        NotifyProperty("IsClaimed", IsClaimed);
      }
    }

    public void Initialize(GameCard gameCard, int amount, bool isClaimed, bool isCurrency)
    {
      this.gameCard = gameCard;
      this.amount = amount;
      this.isCurrency = isCurrency;
      NotifyProperty("AmountText", AmountText);
      IsClaimed = isClaimed;
      UpdateCardView();
    }

    public override void Init()
    {
      base.Init();
      UpdateCardView();
    }

    public override void Dispose()
    {
      cardBase = null;
      base.Dispose();
    }

    /// <summary>
    /// Shows the card on the entry's object, once there is both a card and an object.
    /// </summary>
    private void UpdateCardView()
    {
      if (gameCard == null || gameObject == null)
      {
        return;
      }
      if (cardBase == null)
      {
        cardBase = gameObject.GetComponentInChildren<GUICardBase>(true);
      }
      if (cardBase == null)
      {
        return;
      }
      cardBase.UpdateWithGameCard(gameCard, false, true);
      cardBase.SetExpProgressVisibility(false);
      if (isCurrency)
      {
        cardBase.SetManaVisiblity(false);
      }
    }
  }
}
