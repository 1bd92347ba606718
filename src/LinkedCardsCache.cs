/*
 * Collects experience changes for cards, grouped by base code name. Each instance is a doubly
 * linked list: the first node is the root (the owned card's current definition and experience),
 * and the nodes after it hold experience added per rarity, sorted by ascending rarity. The static
 * lastUpdateCache keeps these instances and is tied to LastUpdateHashCode: setting the hash or
 * adding a card clears the list when its last entry was built under a different hash.
 * CountPlayerExpInLastUpdateCache totals player experience rewards across the chains, and
 * GetChangelogSum folds entries up to a rarity into one value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Enums;
using UnityEngine;
using Core.InitData;

[DefaultValueOnAppResetClass]
public class LinkedCardsCache
{
    /// <summary>
    /// Copied from LastUpdateHashCode at construction, or -1 when no hash is set.
    /// </summary>
    private int updateHashCode;

    [DefaultValueOnAppReset(null)]
    private static List<LinkedCardsCache> lastUpdateCache = new List<LinkedCardsCache>();

    [DefaultValueOnAppReset(null)]
    private static int? lastUpdateHashCode = null;

    public static int? LastUpdateHashCode
    {
        get
        {
            return lastUpdateHashCode;
        }
        set
        {
            // The check runs right after the hash is stored, so entries built under the old hash
            // are discarded.
            lastUpdateHashCode = value;
            CheckLastUpdateCache();
        }
    }

    public int UpdateHashCode
    {
        get
        {
            return updateHashCode;
        }
    }

    /// <summary>
    /// The first node is always the root; nodes are only ever added.
    /// </summary>
    DoubleLinkedList<LinkedCardSimplified> linkedCards;

    public LinkedCardSimplified Root
    {
        get
        {
            return linkedCards.first.data;
        }
    }

    public string RootBaseCodeName
    {
        get
        {
            return Root.GameCard.BaseCodeName;
        }
    }

    private LinkedCardsCache(LinkedCardSimplified rootLCS)
    {
        linkedCards = new DoubleLinkedList<LinkedCardSimplified>();
        linkedCards.AddNext(rootLCS);
        // -1 stands for no hash, matching the comparison in CheckLastUpdateCache.
        updateHashCode = LastUpdateHashCode.HasValue ? LastUpdateHashCode.Value : -1;
    }

    public static void AddToLastUpdateCache(string cardCodeName, int exp)
    {
        AddToLastUpdateCache(PersistentSingleton<InitDataManager>.instance.FindGameCard(cardCodeName, true), exp);
    }

    /// <summary>
    /// The stale-hash check runs before the search, so a new hash starts a fresh list. A new
    /// cache's root uses the owned card's current definition and experience (0 when UserCard is
    /// null).
    /// </summary>
    public static void AddToLastUpdateCache(GameCard gameCard, int exp)
    {
        CheckLastUpdateCache();

        if (PersistentSingleton<BackendServices>.instance.LinkedCards == null
            || !PersistentSingleton<BackendServices>.instance.LinkedCards.ContainsKey(gameCard.BaseCodeName))
        { // don't add card that user doesn't have, we won't compare it for model uplading anyways
            return;
        }
        var lcc = lastUpdateCache.FirstOrDefault((x) => { return x.RootBaseCodeName == gameCard.BaseCodeName; });
        if (lcc != null)
        {
            lcc.AddToLinkedCards(gameCard, exp);
        }
        else
        {
            var userC = PersistentSingleton<BackendServices>.instance.LinkedCards[gameCard.BaseCodeName];
            var rootLCS = new LinkedCardSimplified(userC.GetGameCard(), userC.UserCard != null ? userC.UserCard.Experience : 0);
            lcc = new LinkedCardsCache(rootLCS);

            lcc.AddToLinkedCards(gameCard, exp);

            lastUpdateCache.Add(lcc);
        }
    }

    public static LinkedCardsCache GetFromLastUpdateCache(string baseCodeName)
    {
        if (lastUpdateCache.IsNullOrEmpty())
        {
            return null;
        }
        return lastUpdateCache.FirstOrDefault((x) => { return x.RootBaseCodeName == baseCodeName; });
    }

    /// <summary>
    /// Walks each chain in neighbouring pairs, starting from the root. When the earlier entry's Exp
    /// is near zero, the reward is computed as if starting from Common. Otherwise a reward is given
    /// only when rarity rises. For example, root Exp 50 at rarity 1 followed by a rarity 2 node
    /// gives the reward from 1 to 2. With addFakeRGRs, each reward is also queued as a fake UserExp
    /// response.
    /// </summary>
    public static int CountPlayerExpInLastUpdateCache(bool addFakeRGRs = false)
    {
        if (lastUpdateCache.IsNullOrEmpty())
        {
            return 0;
        }
        int reward = 0;
        foreach (var lcc in lastUpdateCache)
        {
            var it = lcc.linkedCards.first;
            for (var node = it.next; node != null; node = node.next)
            {
                // Magnitude under 0.1 counts as zero experience.
                if (System.Math.Abs(it.data.Exp) < 0.1)
                {
                    int expReward = RarityExtension.CalculatePlayerExpReward(Rarity.Common, true, node.data.GameCard.rarity, true);
                    reward += expReward;
                    if (addFakeRGRs)
                    {
                        PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.AddFakeRGR(RequestType.FakePlayerExpOnly, new GlobalResponseType[] { GlobalResponseType.UserExp }, new int[] { expReward });
                    }
                }
                else if (node.data.GameCard.rarity > it.data.GameCard.rarity)
                {
                    int expReward = RarityExtension.CalculatePlayerExpReward(it.data.GameCard.rarity, false, node.data.GameCard.rarity, true);
                    reward += expReward;
                    if (addFakeRGRs)
                    {
                        PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.AddFakeRGR(RequestType.FakePlayerExpOnly, new GlobalResponseType[] { GlobalResponseType.UserExp }, new int[] { expReward });
                    }
                }
                it = node;
            }
        }
        return reward;
    }

    public static string ToStringLastUpdateCache()
    {
        if (lastUpdateCache.IsNullOrEmpty())
        {
            return "LastUpdateCache is null or empty";
        }

        var sb = new StringBuilder();
        sb.AppendLine(string.Format("LastUpdateCache - lastUpdateHashCode: {0}, cache count: {1}, list:",
            lastUpdateHashCode, lastUpdateCache.Count));
        foreach (var lcc in lastUpdateCache)
        {
            sb.AppendLine("============================");
            sb.Append(lcc.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Rejects cards with a different base code name. Otherwise it walks the non-root nodes in
    /// rarity order: an equal rarity adds exp to that node, a higher one gets the new node inserted
    /// before it, and the end appends. For example, with nodes at rarities 1 and 3, adding rarity 2
    /// inserts between them, and adding rarity 3 with exp 10 raises that node's Exp by 10.
    /// </summary>
    public void AddToLinkedCards(GameCard gameCard, int exp)
    {
        if (RootBaseCodeName != gameCard.BaseCodeName)
        {
            var errorMsg = string.Format("You can't add gameCard: {0}, to LinkedCardCache with Root card: {1}. Single LinkedCardCache keeps only cards with same baseCodeName!",
                LinkedCardSimplified.ToString(gameCard, exp), Root.ToString());
            Debug.LogError(errorMsg);
            return;
        }
        var lcs = new LinkedCardSimplified(gameCard, exp);
        var it = linkedCards.first.next;
        bool added = false;
        while (it != null)
        {
            if (it.data.GameCard.rarity == gameCard.rarity)
            {
                it.data.Exp += exp;
                added = true;
                break;
            }
            if (it.data.GameCard.rarity < gameCard.rarity)
            {
                it = it.next;
            }
            else
            {
                var newNode = new DoubleLinkedListNode<LinkedCardSimplified>(lcs);
                // Links it.prev to newNode and newNode to it, splicing the node in.
                linkedCards.Link(it.prev, newNode);
                linkedCards.Link(newNode, it);
                added = true;
                break;
            }
        }
        if (!added)
        {
            linkedCards.AddNext(lcs);
        }
    }

    /// <summary>
    /// The rarity comes from the code name and is matched among non-root nodes only.
    /// </summary>
    public LinkedCardSimplified GetFromLinkedCards(string cardCodeName)
    {
        return GetFromLinkedCards(Card.CodeNameToRarity(cardCodeName));
    }

    public LinkedCardSimplified GetFromLinkedCards(Rarity rarity)
    {
        for (var node = linkedCards.first.next; node != null; node = node.next)
        {
            if (node.data.GameCard.rarity == rarity)
            {
                return node.data;
            }
        }
        return null;
    }

    /// <summary>
    /// Starts from the root's Exp and adds each node at or below the rarity (strictly below when
    /// excluding). It keeps the highest-rarity definition, and the root wins ties. For example,
    /// root 100 at rarity 1 with nodes 1:20, 2:30, 3:40: rarity 2 gives 150 with the rarity 2 card;
    /// exclusive gives 120 with the root's card.
    /// </summary>
    public LinkedCardSimplified GetChangelogSum(Rarity rarity, bool includeSpecifiedRarityCard = true)
    {
        double sumExp = Root.Exp;
        GameCard gc = Root.GameCard;
        for (var node = linkedCards.first.next; node != null; node = node.next)
        {
            var gameCard = node.data.GameCard;
            if ((includeSpecifiedRarityCard && gameCard.rarity <= rarity)
                || (!includeSpecifiedRarityCard && gameCard.rarity < rarity))
            {
                sumExp += node.data.Exp;
                gc = gameCard.rarity > gc.rarity ? gameCard : gc;
            }
        }
        return new LinkedCardSimplified(gc, sumExp);
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendLine(string.Format("LinkedCardsCache ({0}) - updateHashCode: {1}, linkedCards:",
            RootBaseCodeName, updateHashCode));
        sb.Append("- Root - ");
        sb.AppendLine(Root.ToString());
        for (var node = linkedCards.first.next; node != null; node = node.next)
        {
            sb.AppendLine(node.data.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Recreates a null list. Otherwise only the last entry's hash is compared with the current one
    /// (or -1), and the whole list is cleared on a mismatch.
    /// </summary>
    static void CheckLastUpdateCache()
    {
        if (lastUpdateCache == null)
        {
            lastUpdateCache = new List<LinkedCardsCache>();
            return;
        }
        if (lastUpdateCache.Count == 0)
        {
            return;
        }
        if (lastUpdateCache.Last().UpdateHashCode != (lastUpdateHashCode.HasValue ? lastUpdateHashCode.Value : -1))
        {
            lastUpdateCache.Clear();
        }
    }
}
