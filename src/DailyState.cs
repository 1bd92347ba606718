/*
 * A user's daily day and tickets, spin times, friend count and free-spin flag.
 */
using System;

public class DailyState
{
    public string userId;
    public int day;
    public int tickets;

    public DateTime lastFreeSpin;
    public DateTime lastPaidSpin;

    public int friendsCount;

    public bool hasFreeSpin;
}
