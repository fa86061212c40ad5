/*
 * Fills the finance window from wallet, employee and statistics data, then opens it through the UI
 * manager. Show computes each spending category's share of gross spends, writes the shares as
 * percentage labels and a stacked linear chart, and draws the per-day income history as a
 * histogram with min/max labels and a zero line. Its close control follows input mode: the window
 * subscribes to gamepad connect and disconnect events while enabled and swaps between an on-screen
 * close button and a gamepad "Cancel" icon.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class MoneyWindow : BlockInteractionWindow {
    [SerializeField]
    private Text currentMoney;
    [SerializeField]
    private Text yestardayIncome;
    [SerializeField]
    private Text yestardaySpends;
    [SerializeField]
    private Text yestardayBalance;
    [SerializeField]
    private Text salariesMoney;

    [SerializeField]
    private Text totalEarnings;
    [SerializeField]
    private Text totalSpends;

    [SerializeField]
    private Text bribes;
    [SerializeField]
    private Text salaries;
    [SerializeField]
    private Text roomSpends;
    [SerializeField]
    private Text otherSpends;

    [SerializeField]
    private Image bribesImg;
    [SerializeField]
    private Image salariesImg;
    [SerializeField]
    private Image roomSpendsImg;
    [SerializeField]
    private Image otherSpendsImg;

    [SerializeField]
    private Text firstDay;
    [SerializeField]
    private Text lastDay;

    [SerializeField]
    private Text minMoney;
    [SerializeField]
    private Text maxMoney;
    [SerializeField]
    private RectTransform zeroLevelLine;

    [SerializeField]
    private LinearChart linearChart;
    [SerializeField]
    private HistogramChart histogramChart;
    [SerializeField]
    private Color positiveHistColor;
    [SerializeField]
    private Color negativeHistColor;

    [Header("Controls")]
    [SerializeField]
    private GameObject gamepadControls;
    [SerializeField]
    private GameObject closeButton;
    [SerializeField]
    private Image closeGamepadIcon;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed on enable and removed on disable, so the icon state only follows input
        // changes while the window is active.
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;

        // Applies the current input mode at once instead of waiting for the next gamepad event.
        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Unsubscribes only while an InputManager instance still exists.
        if (SingletonMonoBehaviour<InputManager>.DoesInstanceExist())
        {
            InputManager.GamepadControlEnabled -= UpdateButtonIconState;
            InputManager.GamepadControlDisabled -= UpdateButtonIconState;
        }
    }

    /// <summary>
    /// With a gamepad, the close button is hidden and the gamepad controls show the icon bound to
    /// the "Cancel" action; otherwise the reverse.
    /// </summary>
    protected virtual void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            closeButton.gameObject.SetActive(false);
            gamepadControls.SetActive(true);

            GamepadUtilities.UpdateButtons(
               new System.Collections.Generic.List<Image> { closeGamepadIcon },
               new System.Collections.Generic.List<string> { "Cancel" });
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    public void Show() {
        int income = StatisticsTracker.GetEventOccurancies("earn_money");
        int salaryPayments = StatisticsTracker.GetEventOccurancies("pay_salary");
        int bribes = StatisticsTracker.GetEventOccurancies("bribe");
        int rooms = StatisticsTracker.GetEventOccurancies("spend_on_room");
        // Gross spends may be stored as a negative value, so its magnitude is the denominator for
        // every share below.
        int spends = Mathf.Abs(Wallet.Instance.GrossSpends);

        currentMoney.text = "$" + Wallet.Instance.Money + " / $" + Wallet.Instance.MoneyCap;
        salariesMoney.text = "$" + EmployeeManager.Instance.GetTotalSallary();

        yestardayIncome.text = "$" + Wallet.Instance.GetYesterdayIncome();
        yestardaySpends.text = "$" + Wallet.Instance.GetYesterdaySpends();
        // Yesterday's balance is income minus spends, e.g. 300 - 120 gives "$180".
        yestardayBalance.text = "$" + (Wallet.Instance.GetYesterdayIncome() - Wallet.Instance.GetYesterdaySpends());

        totalEarnings.text = "$" + income;
        totalSpends.text = "$" + spends;

        // A divisor of 1 stands in when spends is zero, so nothing divides by zero; in that case
        // each ratio equals its raw value.
        float bribesRatio = (float)bribes / (float)(spends == 0 ? 1 : spends);
        float salaryRatio = (float)salaryPayments / (float)(spends == 0 ? 1 : spends);
        float roomRatio = (float)rooms / (float)(spends == 0 ? 1 : spends);
        // "Other" is whatever gross spends are left after bribes, salaries and rooms, e.g. spends
        // 1000, bribes 200, salaries 500, rooms 100 gives 200, which is 0.2.
        float otherRatio = (float)(spends - bribes - salaryPayments - rooms) / (float)(spends == 0 ? 1 : spends);
        Debug.LogFormat("$ Bribes: {0} salaries: {1} rooms: {2} other {3} Total: {4}", bribes, salaryPayments, rooms, spends - bribes - salaryPayments - rooms, spends);
        Debug.LogFormat("% Bribes: {0} salaries: {1} rooms: {2} other {3} Total: {4}", bribesRatio, salaryRatio, roomRatio, otherRatio, bribesRatio + salaryRatio + roomRatio + otherRatio);
        // A ratio of 0.2 is shown as "20.00 %" after the localized label.
        this.bribes.text = LocalizationExtensions.Localize("ui_bribes") + " " + (100 * bribesRatio).ToString("0.00") + " %";
        this.salaries.text = LocalizationExtensions.Localize("ui_salaries") + " " + (100 * salaryRatio).ToString("0.00") + " %";
        this.roomSpends.text = LocalizationExtensions.Localize("ui_room_spends") + " " + (100 * roomRatio).ToString("0.00") + " %";
        this.otherSpends.text = LocalizationExtensions.Localize("ui_other") + " " + (100 * otherRatio).ToString("0.00") + " %";

        // Ratios and colours are passed in the same order, so each chart segment takes the colour
        // of its legend image.
        linearChart.Setup(184, 8, new[] { bribesRatio, salaryRatio, roomRatio, otherRatio },
            new[] { bribesImg.color, salariesImg.color, roomSpendsImg.color, otherSpendsImg.color });

        List<int> days = Wallet.Instance.GetPerDayIncome();
        // Min and Max need at least one entry in the per-day list.
        var min = days.Min();

        minMoney.text = "$" + min;
        maxMoney.text = "$" + days.Max();
        // When every day is non-negative the zero line sits at the origin; if any day is negative
        // it is raised to half the histogram's height.
        zeroLevelLine.anchoredPosition = (min >= 0) ? Vector3.zero :
            new Vector3(0, histogramChart.GetComponent<RectTransform>().rect.height / 2, 0);
        // The minimum label is shown only when some day has a negative balance.
        minMoney.gameObject.SetActive(min < 0);

        histogramChart.Setup(days, positiveColor: positiveHistColor, negativeColor: negativeHistColor);

        firstDay.text = "1 " + LocalizationExtensions.Localize("ui_day");
        // The day axis runs from day 1 to the current day number.
        lastDay.text = TimeManager.GetDayNumber() + " " + LocalizationExtensions.Localize("ui_day");

        Torretix.UI.UIManager.Instance.OpenWindow(this, true);
    }
}
