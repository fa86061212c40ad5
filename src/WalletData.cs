/*
 * Holds the money balance, the last transaction amount and a per-day income list.
 */
using System.Collections.Generic;

public class WalletData
{
    public int money;
    public int lastTransactionAmount;

    public List<int> perDayIncome = new List<int>();
}
