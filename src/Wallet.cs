/*
 * Keeps the player's balance, caps incoming money at MoneyCap and mirrors transactions into a
 * MoneyStorageManager, tracking daily income and spending. TryProcessTransaction is the main path:
 * it checks the balance, clips deposits to the cap, passes the storages only the part that changes
 * the non-negative balance, then updates balance, counters and statistics and raises
 * walletUpdated. Two events scheduled at a one-day interval roll today's totals into yesterday's
 * and append the balance to a history list. AddMoney and RevertTransaction change the balance
 * outside that path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class Wallet
{
    public static Wallet Instance;

    private int prevIncome;
    private int prevSpends;

    private WalletData wallet;

    public Action walletUpdated;

    public Wallet(WalletData data = null)
    {
        // Instance is assigned first, so code run by the calls below can already reach this
        // wallet.
        Instance = this;

        this.wallet = data ?? new WalletData();
        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromDays(1), UpdateDailyIncome, true));
        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromDays(1), UpdateDailyBalance, true));
        // Records the starting balance right away, before the first daily event.
        UpdateDailyBalance();
        moneyStorageManager = new MoneyStorageManager();
        // Only a new game gets the initial money; canGoBelowZero lets even a negative starting
        // amount through.
        if (data == null) {
            if (!TryProcessTransaction(Location.Instance.currentLocationSettings.initialMoney, true)) {
                Debug.LogError("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't add initial money.");
            }
        }
    }

    public int Money {
        get {
            return wallet.money;
        }
    }

    /// <summary>
    /// Totals since the last daily reset; spends add up as negative numbers, and GrossSpends is
    /// never reset here.
    /// </summary>
    public int CurrentIncome { get; private set; }
    public int CurrentSpends { get; private set; }
    public int GrossSpends { get; private set; }
    /// <summary>
    /// Upper limit for incoming money; starts at 0 and changes only through the two cap methods.
    /// </summary>
    public int MoneyCap { get; private set; }

    public WalletData GetPersistantData() {
        return wallet;
    }

    public List<int> GetPerDayIncome() {
        return wallet.perDayIncome;
    }

    void UpdateDailyIncome() {
        prevIncome = CurrentIncome;
        prevSpends = CurrentSpends;
        CurrentIncome = 0;
        CurrentSpends = 0;
    }

    void UpdateDailyBalance() {
        // Stores the balance, not the day's income, in the list GetPerDayIncome returns.
        wallet.perDayIncome.Add(Money);
    }

    public int GetYesterdayIncome() {
        return prevIncome;
    }

    public int GetYesterdaySpends() {
        return Mathf.Abs(prevSpends);
    }

    public void IncreaseMoneyCap(int increaseAmount) {
        MoneyCap += increaseAmount;
    }

    public void DecreaseMoneyCap(int decreaseAmount) {
        MoneyCap -= decreaseAmount;
        if (MoneyCap < 0)
        {
            MoneyCap = 0;
        }
        // Excess money is removed with a negative transaction: cap lowered to 600 while 800 is
        // held takes away 200.
        if (wallet.money > MoneyCap) {
            TryProcessTransaction(MoneyCap - wallet.money, false, true);
        }
    }

    public bool TryProcessTransaction(int amount, bool canGoBelowZero = false, bool playSound = true) {
        // Any deposit passes; a withdrawal is refused unless it leaves the balance at zero or
        // above, or canGoBelowZero is set.
        if (!CanProcessTransaction(amount) && !canGoBelowZero) {
            return false;
        }
        bool processedSucsessfully = false;
        if (amount > 0) {
            int newBalance = wallet.money + amount;
            // Deposit within the cap from a non-negative balance: the storages get the full
            // amount.
            if (newBalance <= MoneyCap && wallet.money >= 0) {
                if (playSound) {
                    AudioController.Play("Cash in");
                }
                if (!moneyStorageManager.TryProccessTransaction(amount)) {
                    Debug.LogWarning("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't add money to the money storages.");
                }
                processedSucsessfully = true;
            }
            // Deposit that clears a debt: from -30, adding 50 gives 20, and only those 20 go to
            // the storages.
            if (newBalance <= MoneyCap && newBalance > 0 && wallet.money < 0) {
                if (playSound) {
                    AudioController.Play("Cash in");
                }
                if (!moneyStorageManager.TryProccessTransaction(newBalance)) {
                    Debug.LogWarning("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't add money to the money storages.");
                }
                processedSucsessfully = true;
            }
            // Deposit past the cap from a positive balance is clipped: cap 100, balance 80, amount
            // 50 becomes 20.
            if (newBalance > MoneyCap && wallet.money > 0){
                if (playSound) {
                    AudioController.Play("Cash in");
                }
                amount = MoneyCap - wallet.money;
                if (!moneyStorageManager.TryProccessTransaction(amount)) {
                    Debug.LogWarning("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't add money to the money storages.");
                }
                processedSucsessfully = true;
            }
            // Deposit past the cap from zero or debt: balance -30, cap 100, amount 200 becomes 130
            // and the storages get the full cap of 100.
            if (newBalance > MoneyCap && wallet.money <= 0){
                if (playSound) {
                    AudioController.Play("Cash in");
                }
                amount = MoneyCap - wallet.money;
                if (!moneyStorageManager.TryProccessTransaction(MoneyCap)) {
                    Debug.LogWarning("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't add money to the money storages.");
                }
                processedSucsessfully = true;
            }
            // A deposit that only reduces a debt changes no storage but still counts.
            if (newBalance <= 0) {
                processedSucsessfully = true;
            }
        }

        if (amount < 0) {
            // Balance stays positive: the storages give up the full amount.
            if (wallet.money + amount > 0) {
                if (!moneyStorageManager.TryProccessTransaction(wallet.money > 0 ? amount : wallet.money + amount)) {
                    Debug.LogWarning("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't get money from the money storages.");
                }
                processedSucsessfully = true;
            }
            // Balance reaches zero or below: the storages give up only what was above zero.
            if (wallet.money + amount <= 0){
                if (wallet.money > 0)
                    if (!moneyStorageManager.TryProccessTransaction(-wallet.money)) {
                        Debug.LogWarning("MT: ¯\\_(ツ)_/¯ Something went wrong! Can't get money from the money storages.");
                    }
                processedSucsessfully = true;
            }
            if (playSound) {
                AudioController.Play("Cash out");
            }
        }

        if (amount == 0) {
            processedSucsessfully = true;
        }

        // Uses the possibly clipped amount, which RevertTransaction later subtracts; a storage
        // failure above only logs a warning and does not stop this.
        if (processedSucsessfully) {
            wallet.lastTransactionAmount = amount;
            wallet.money += amount;
            if (amount > 0) {
                CurrentIncome += amount;
                StatisticsTracker.TrackEvent("earn_money", amount, EventTrackingStrategy.Add);
                StatisticsTracker.TrackEvent("max_money", wallet.money, EventTrackingStrategy.Max);
            } else {
                CurrentSpends += amount;
                GrossSpends += amount;
            }
            StatisticsTracker.TrackEvent("money_balance", wallet.money, EventTrackingStrategy.Update);
        }

        if (processedSucsessfully) {
            if (walletUpdated != null) {
                walletUpdated();
            }
        }

        return processedSucsessfully;
    }

    /// <summary>
    /// Changes the balance directly, skipping the cap, the storages, lastTransactionAmount and the
    /// sign check; negative amounts are reported to earn_money too.
    /// </summary>
    public void AddMoney(int money)
    {
        wallet.money += money;
        if (money > 0) {
            CurrentIncome += money;
        } else {
            CurrentSpends += money;
            GrossSpends += money;
        }
        StatisticsTracker.TrackEvent("earn_money", money, EventTrackingStrategy.Add);
        StatisticsTracker.TrackEvent("max_money", wallet.money, EventTrackingStrategy.Max);
        if (walletUpdated != null) {
            walletUpdated();
        }
    }

    public bool CanProcessTransaction(int amount) {
        // With a balance of 50, -50 is allowed and -51 is not.
        if (amount > 0 || wallet.money + amount >= 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Undoes the last recorded amount in balance and counters only; storages and statistics stay
    /// as they are, no event is raised, and lastTransactionAmount is not cleared, so a second call
    /// subtracts it again.
    /// </summary>
    public void RevertTransaction() {
        wallet.money -= wallet.lastTransactionAmount;
        if (wallet.lastTransactionAmount > 0) {
            CurrentIncome -= wallet.lastTransactionAmount;
        } else {
            CurrentSpends -= wallet.lastTransactionAmount;
            GrossSpends -= wallet.lastTransactionAmount;
        }
    }

    /// <summary>
    /// Created once in the constructor, before the initial-money transaction that already uses it.
    /// </summary>
    public readonly MoneyStorageManager moneyStorageManager;
}
