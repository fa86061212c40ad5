/*
 * One entry in the research list, bound to a product type. Setup sets the type and background, and
 * UpdateState asks ProductManager which research actions apply and shows or hides the matching
 * ResearchWindow buttons. UpdateState also fills the stat labels with base values plus coloured
 * differences from the researched data. Selecting the entry makes it the window's selection and
 * refreshes everything, and SetState greys it out and hides every action.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

public class ResearchItem : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler, IPointerClickHandler
{
    [SerializeField]
    private Text nameLabel;

    [SerializeField]
    private Text timeLabel;

    [SerializeField]
    private Text priceLabel;

    [SerializeField]
    private Text explodeLabel;

    [SerializeField]
    private Text explodeDamageLabel;

    [SerializeField]
    private Text healthLabel;

    [SerializeField]
    private Text healthDamageLabel;

    [SerializeField]
    private Text panicLabel;

    [SerializeField]
    private Text healValueLabel;

    [SerializeField]
    private Image productView;       

    [SerializeField]
    private GameObject[] backgroundFx;

    [SerializeField]
    private Image progress;

    [SerializeField]
    private GameObject selection;

    [SerializeField]
    private Animator[] animations;
      
    [SerializeField]
    private Slider leveling;

    private CanvasGroup canvasGroup;

    private Selectable selectable;

    /// <summary>
    /// Set by Setup; productData looks this up on each access.
    /// </summary>
    public StoragableType type;

    private ResearchWindow myWindow;

    /// <summary>
    /// Set to false by SetState to hide all research actions.
    /// </summary>
    private bool state = true;

    public ProductData productData 
    {
        get
        {
            return ProductManager.Instance.GetProductData(type);
        }
    }

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        selectable = GetComponent<Selectable>();
        myWindow = UIManager.Instance.GetWindow<ResearchWindow>();
    }

    public void Setup(int itemData) {
        // The background shown is number type minus 1, so type 1 shows element 0. A type of 0 or
        // beyond the array shows no background.
        type = (StoragableType)itemData;
        for (int i = 0; i < backgroundFx.Length; ++i) {
            backgroundFx[i].SetActive(((int)type - 1) == i);
        }       
        UpdateState();
    }     

    public void UpdateState()
    {
        nameLabel.text = productData.nameKey.Localize();
        // The researched data's fields are shown below as signed differences next to the base
        // values.
        ProductData researchedProductData = ProductManager.Instance.GetResearchedProductData();
        ProductResearchData currentResearch = ProductManager.Instance.GetCurrentResearch();
        // A disabled item hides all four actions and returns before the labels are refreshed; only
        // the name is set.
        if (!state)
        {
            myWindow.SetApplyResearchState(false);
            myWindow.SetRevertResearchState(false);
            myWindow.SetCancelResearchState(false);
            myWindow.SetStartResearchState(false);
            return;
        }
        if (ProductManager.Instance.HasResearchRoom())
        {
            if (currentResearch != null)
            {
                // While research runs, Apply is shown only once researched data is available, and
                // Cancel is always shown.
                if (researchedProductData != null)
                {
                    myWindow.SetApplyResearchState(true);
                    myWindow.SetRevertResearchState(false);
                    myWindow.SetCancelResearchState(true);
                     myWindow.SetStartResearchState(false);
                }
                else
                {
                    myWindow.SetApplyResearchState(false);
                    myWindow.SetRevertResearchState(false);
                    myWindow.SetCancelResearchState(true);
                    myWindow.SetStartResearchState(false);
                }
                progress.enabled = true;
            }
            else
            {
                if (ProductManager.Instance.GetCurrentResearch() == null && ProductManager.Instance.CanBeResearched(type))
                {
                    myWindow.SetStartResearchState(true);
                    // The cost is negated because the wallet checks a signed amount; a cost of 100
                    // checks a transaction of -100.
                    if (Wallet.Instance.CanProcessTransaction(-ProductManager.Instance.GetNextResearch(type).researchCost))
                    {
                        myWindow.SetStartResearchAvailable(true);
                    }
                    else
                    {
                        myWindow.SetStartResearchAvailable(false);
                    }
                }
                else
                {
                    myWindow.SetStartResearchState(false);
                }
                myWindow.SetApplyResearchState(false);
                myWindow.SetRevertResearchState(ProductManager.Instance.CanBeReverted(type));
                myWindow.SetCancelResearchState(false);
                progress.enabled = false;
            }
        }
        else
        {
            progress.enabled = false;
            myWindow.SetApplyResearchState(false);
            myWindow.SetRevertResearchState(false);
            myWindow.SetCancelResearchState(false);
            myWindow.SetStartResearchState(false);
        }

        // Research is called with a zero step, and the fill is one minus its result.
        progress.fillAmount = 1.0f - ProductManager.Instance.Research(0.0f);
        // One applied research shows the slider at 0.
        leveling.value = ProductManager.Instance.GetAppliedResearchesCount(type) - 1;

        productView.sprite = SpriteBase.GetSprite(researchedProductData != null ? researchedProductData.imageName : productData.imageName);
        productView.SetNativeSize();
        // Time
        timeLabel.text = productData.affectTime.ToString() + 'd' +
            (researchedProductData != null && Mathf.Abs(researchedProductData.affectTime) > 0.001f ? (researchedProductData.affectTime > 0 ? "<color=red>(+" : "<color=green>(") + researchedProductData.affectTime + ")</color>" : string.Empty);
        // Price
        priceLabel.text = "$" + productData.productPrice + 
            (researchedProductData != null && Mathf.Abs(researchedProductData.productPrice) > 0 ? (researchedProductData.productPrice > 0 ? "<color=green>(+$" : "<color=red>($") + researchedProductData.productPrice + ")</color>" : string.Empty);
        // For chances, time and damage, a positive difference is red and a negative one green. A
        // negative value prints its own minus sign, so 0.05 with a difference of 0.02 reads
        // "5%(+2%)".
        explodeLabel.text = (productData.explodeChance * 100f).Round(1) + "%" +
            (researchedProductData != null && Mathf.Abs(researchedProductData.explodeChance) > 0.001f ? (researchedProductData.explodeChance > 0 ? "<color=red>(+" : "<color=green>(") + (researchedProductData.explodeChance * 100f).Round(1) + "%)</color>" : string.Empty);
        // The base is rounded to 3 places, but the difference to 1.
        explodeDamageLabel.text = productData.explosionDamage.Round(3) +
            (researchedProductData != null && Mathf.Abs(researchedProductData.explosionDamage) > 0.001f ? (researchedProductData.explosionDamage > 0 ? "<color=red>(+" : "<color=green>(") + researchedProductData.explosionDamage.Round(1) + ")</color>" : string.Empty);
        healthLabel.text = (productData.poisoningChance * 100f).Round(1) + "%" +
            (researchedProductData != null && Mathf.Abs(researchedProductData.poisoningChance) > 0.001f ? (researchedProductData.poisoningChance > 0 ? "<color=red>(+" : "<color=green>(") + (researchedProductData.poisoningChance * 100f).Round(1) + "%)</color>" : string.Empty);
        healthDamageLabel.text = productData.poisoningDamage.Round(3) +
            (researchedProductData != null && Mathf.Abs(researchedProductData.poisoningDamage) > 0.001f ? (researchedProductData.poisoningDamage > 0 ? "<color=red>(+" : "<color=green>(") + researchedProductData.poisoningDamage.Round(1) + ")</color>" : string.Empty);
        // Healing uses the reverse colours to the other stats, so a gain is green.
        healValueLabel.text = productData.healingValue.Round(3) +
            (researchedProductData != null && Mathf.Abs(researchedProductData.healingValue) > 0.001f ? (researchedProductData.healingValue > 0 ? "<color=green>(+" : "<color=red>(") + researchedProductData.healingValue.Round(1) + ")</color>" : string.Empty);
        panicLabel.text = (productData.panicChance * 100f).Round(1) + "%" +
            (researchedProductData != null && Mathf.Abs(researchedProductData.panicChance) > 0.001f ? (researchedProductData.panicChance > 0 ? "<color=red>(+" : "<color=green>(") + (researchedProductData.panicChance * 100f).Round(1) + "%)</color>" : string.Empty);
    }

    public void SetSelection(bool state)
    {
        selection.SetActive(state);
    }

    public void SetState(bool state)
    {
        this.state = state;
        // Alpha comes from one of two colour entries in the database, and interactable and the
        // animators follow the same state.
        canvasGroup.alpha = Database<KeyColorPair>.GetInstance().GetItem(state ? "gamepad_normal" : "gamepad_unavailable").color.a;
        selectable.interactable = state;
        foreach (var anim in animations)
        {
            anim.enabled = state;
        }
    }

	private void Help(InputActionEventData data)
	{
	}

    public virtual void OnSelect(BaseEventData eventData)
    {
        // Selecting makes this the window's current item before its buttons are refreshed.
        myWindow.SetSelected(this);
        UpdateState();
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {        
    }

    public virtual void OnSubmit(BaseEventData eventData)
    {
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {              
    }
}
