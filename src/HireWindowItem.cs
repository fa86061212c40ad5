/*
 * A list row for one hire candidate. It adds the hire price, icons for why hiring is blocked,
 * dimming of the row and avatar, and hiring on submit or double click. Setup fetches the
 * HireWindow and the HUD money and slot labels before base.Setup, then adds the "price" highlight
 * once the base map exists. TryToHire checks CanHire and, on failure, punches the relevant labels
 * and plays a sound. Otherwise it charges the wallet and hands the data to HireWindow.Hire.
 */
using DG.Tweening;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HireWindowItem : BaseCharacterManagementWindowItem {

    [SerializeField] private Text hirePrice;
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("Unavailable icons")]
    [SerializeField] private GameObject moneyReason;
    [SerializeField] private GameObject slotsReason;

    [SerializeField] private Image hireAnimation;
    private Transform moneyLabel;
    private Transform slotsLabel;

    /// <summary>
    /// Hides the flash overlay, so an interrupted animation does not leave it visible when the row
    /// is shown again.
    /// </summary>
    private void OnDisable() {
        hireAnimation.gameObject.SetActive(false);
    }

    public override void Setup(EmployeeData itemData) {
        myWindow = UIManager.Instance.GetWindow<HireWindow>();
        moneyLabel = UIManager.Instance.moneyLabel;
        slotsLabel = UIManager.Instance.slotsLabel;

        base.Setup(itemData);
        highlightImages.Add("price", hirePrice.transform.parent.GetComponent<Image>());
    }

    public override void UpdateState() {
        base.UpdateState();
        hirePrice.text = "$" + data.HireCost;
        // The money icon shows when the wallet cannot pay HireCost, and the slots icon shows when
        // no slots remain.
        moneyReason.SetActive(!Wallet.Instance.CanProcessTransaction(-data.HireCost));
        slotsReason.SetActive(EmployeeManager.Instance.GetAvailableSlots() <= 0);

        // Only the alpha of the stored color is used. The avatar parts get the "item_unavailable"
        // material while hiring is blocked and their default material otherwise.
        canvasGroup.alpha = Database<KeyColorPair>.GetInstance().GetItem(CanHire() ? "gamepad_normal" : "gamepad_unavailable").color.a;

        foreach (Image img in avatarInstance.allParts) {
            if (img != null) {
                img.material = CanHire() ? img.defaultMaterial : Database<KeyMaterialPair>.GetInstance().GetItem("item_unavailable").mat;
            }
        }
    }

    /// <summary>
    /// Returns true if there's enough money to hire the employee and
    /// either a building layout is selected or there are free slots.
    /// </summary>
    /// <returns></returns>
    private bool CanHire() {
        // A BuildingLayout selection passes the slot test even when no slots are free.
        return Wallet.Instance.CanProcessTransaction(-data.HireCost) && (SelectionManager.GetCurrentSelection() is BuildingLayout || EmployeeManager.Instance.GetAvailableSlots() > 0);
    }

    public override void OnSubmit(BaseEventData eventData) {
        base.OnSubmit(eventData);
        TryToHire();
    }

    public override void OnPointerClick(PointerEventData eventData) {
        // Only a double click hires; single clicks do nothing here.
        if (eventData.clickCount == 2) {
        
            TryToHire();
        }

    }

    public void TryToHire() {
        if (!CanHire()) {
            // Sets the global DOTween default, not just these tweens.
            DOTween.defaultTimeScaleIndependent = true;
            // Tween ids 1416 and 1417 keep one punch per label at a time, so repeated presses
            // within the 0.5 s do not stack.
            if (!Wallet.Instance.CanProcessTransaction(-data.HireCost) && !DOTween.IsTweening(1416)) {
                moneyLabel.DOPunchScale(Vector3.one * 0.1f, 0.5f, 0, 0).SetId(1416);

            }

            if (EmployeeManager.Instance.GetAvailableSlots() <= 0 && !DOTween.IsTweening(1417)) {
                slotsLabel.DOPunchScale(Vector3.one * 0.1f, 0.5f, 0, 0).SetId(1417);
            }

            AudioController.Play("Selection negative");
            return;
        }
        // The charge happens first, and Hire is only called if slots remain.
        if (Wallet.Instance.TryProcessTransaction(-data.HireCost)) {
            if (EmployeeManager.Instance.GetAvailableSlots() > 0) {
                (myWindow as HireWindow).Hire(data);
            }
        }
        else {
            AudioController.Play("Selection negative");
        }
    }

    public void AppearAnimation() {
        hireAnimation.gameObject.SetActive(true);
        // Ignores time scale: the overlay fades to 0.8 alpha in 0.15 s, then to 0 in 0.10 s, and
        // is hidden after 0.25 s in total.
        var seq = DOTween.Sequence()
            .SetUpdate(true)
            .OnComplete(() => {
                hireAnimation.gameObject.SetActive(false);
            });
        seq.Append(hireAnimation.DOColor(new Color(1, 1, 1, 0.8f), 0.15f));
        seq.Append(hireAnimation.DOColor(new Color(1, 1, 1, 0f), 0.10f) );
    }
}
