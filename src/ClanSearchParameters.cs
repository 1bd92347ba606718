/*
 * Nullable clan search filters plus paging through limit and skip; DeepEquals compares two
 * parameter sets field by field.
 */
using System;

using Core.Enums;

[Serializable]
public class ClanSearchParameters
{
    public string clanId;
    public int? location;

    public string name;
    public int? clanTrophies;
    public int? clanTrophiesMax;
    public SearchAlgorithm? clanTrophiesSearch;
    public SearchAlgorithm? clanTrophiesMaxSearch;
    public ClanSize? clanSize;
    public int? requiredMemberTrophies;

    public int limit;
    public int skip;

    public bool? excludeMyClan;

    /// <summary>
    /// Compares every field except skip, so two searches that differ only in page offset count as
    /// equal. Lifted nullable comparison treats two nulls as equal and null against a value as
    /// unequal, and obj must not be null.
    /// </summary>
    public bool DeepEquals(ClanSearchParameters obj)
    {
        return
            this.clanId == obj.clanId &&
            this.location == obj.location &&
            this.name == obj.name &&
            this.clanTrophies == obj.clanTrophies &&
            this.clanTrophiesMax == obj.clanTrophiesMax &&
            this.clanTrophiesSearch == obj.clanTrophiesSearch &&
            this.clanTrophiesMaxSearch == obj.clanTrophiesMaxSearch &&
            this.clanSize == obj.clanSize &&
            this.requiredMemberTrophies == obj.requiredMemberTrophies &&
            this.limit == obj.limit &&
            this.excludeMyClan == obj.excludeMyClan;
    }
}
