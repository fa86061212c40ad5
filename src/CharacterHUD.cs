/*
 * Draws the overhead display of a Character on each frame it is visible: a health bar, a fatigue
 * bar for employees, a mood or effect icon and a marker for further effects. Awake builds the two
 * bars and the selection marker as child objects, Start caches the Employee, and Update reads the
 * character's data to decide what to show. A stamina mood takes priority over effect icons. The
 * health bar and both icons are hidden while the character stands behind its building view.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterHUD : MonoBehaviour {
    private enum Mood {
        Normal,
        Mid,
        Low
    }

    private Character character;
    private SlicedProgressBar healthBar;
    private SlicedProgressBar fatigueBar;
    private GameObject selectionObject;

    private Employee cachedEmployee;

    private Mood currentMood;

    [SerializeField]
    private Image image;
    [SerializeField]
    private Image moreEffectsImage;

    private Renderer cachedRenderer;

    private void Awake () {
        this.character = GetComponent<Character>();
        // Both bars are the same size, and the fatigue bar sits slightly higher, at 0.28 against
        // 0.26.
        this.healthBar = GameobjectHelpers.AttachGameObject(this.gameObject, "progressBar").GetComponentInChildren<SlicedProgressBar>();
        this.healthBar.Setup(new Vector2(12.0F, 3.0F), Color.green);
        this.healthBar.transform.localPosition = Vector3.up * 0.26F;
        DisableHealthBar();

        this.fatigueBar = GameobjectHelpers.AttachGameObject(this.gameObject, "progressBar").GetComponentInChildren<SlicedProgressBar>();
        this.fatigueBar.Setup(new Vector2(12.0F, 3.0F), Color.yellow);
        this.fatigueBar.transform.localPosition = Vector3.up * 0.28F;
        DisableFatigueBar();

        this.selectionObject = GameobjectHelpers.AttachGameObject(this.gameObject, "charSelection");
        this.selectionObject.SetActive(false);

        this.cachedRenderer = GetComponentInChildren<Renderer>();
    }

    private void Start()
    {
        this.cachedEmployee = GetComponent<Employee>();
    }

    private void Update () {
        // Nothing is updated while off screen, so the display can be one frame stale when it
        // reappears.
        if (this.cachedRenderer.isVisible == false) {
            return;
        }
        healthBar.SetProgress(this.character.GetData().currentHealth / character.GetData().health.currentValue);
        // The health bar shows only when the character is damaged and not behind the building
        // view.
        if (this.character.GetData().HasFullHealth() || this.character.IsBehindBuildingView()) {
            DisableHealthBar();
        } else {
            EnableHealthBar();
        }
        if (this.character.GetData() is EmployeeData && this.cachedEmployee != null) {
            fatigueBar.SetProgress((this.character.GetData() as EmployeeData).currentStamina / (this.character.GetData() as EmployeeData).stamina.currentValue);

            // Mid is tested before Low, so if both report true the calm icon wins. Only the low
            // mood turns the fatigue bar on.
            if (this.cachedEmployee.IsMidStamina() == true)
            {
                currentMood = Mood.Mid;
                image.sprite = SpriteBase.GetSprite("calm");
                image.gameObject.SetActive(true);
                image.SetNativeSize();
            }
            else if (this.cachedEmployee.IsLowStamina() == true)
            {
                EnableFatigueBar();
                currentMood = Mood.Low;
                image.sprite = SpriteBase.GetSprite("depressed");
                image.gameObject.SetActive(true);
                image.SetNativeSize();
            }
            else if(currentMood != Mood.Normal)
            {
                currentMood = Mood.Normal;
                image.gameObject.SetActive(false);
            }
        }
        if (this.character.IsBehindBuildingView() == false) {
            if (this.character.GetData().currentEffects.Values.Count > 0) {
                // While a stamina mood holds the icon, active effects are signalled only by the
                // more-effects marker.
                if (currentMood != Mood.Normal) {
                    moreEffectsImage.gameObject.SetActive(true);
                } else if (this.character.GetData().GetLastEffect() != null) {
                    image.sprite = SpriteBase.GetSprite(this.character.GetData().GetLastEffect().iconName);
                    image.gameObject.SetActive(true);
                    image.SetNativeSize();
                    // The marker appears when there are more effects than the one whose icon is
                    // shown.
                    if (this.character.GetData().currentEffects.Values.Count > 1) {
                        moreEffectsImage.gameObject.SetActive(true);
                    } else {
                        moreEffectsImage.gameObject.SetActive(false);
                    }
                }
            } else {
                moreEffectsImage.gameObject.SetActive(false);
                // With no effects, the icon is hidden unless it is showing a stamina mood.
                if (currentMood != Mood.Low && currentMood != Mood.Mid) {
                    image.gameObject.SetActive(false);
                }
            }
        } else {
            moreEffectsImage.gameObject.SetActive(false);
            image.gameObject.SetActive(false);
        }
    }

    public void EnableHealthBar () {
        this.healthBar.gameObject.SetActive(true);
    }

    public void DisableHealthBar () {
        this.healthBar.gameObject.SetActive(false);
    }

    public void EnableFatigueBar () {
        this.fatigueBar.gameObject.SetActive(true);
    }

    public void DisableFatigueBar () {
        this.fatigueBar.gameObject.SetActive(false);
    }

    public void OnDeselect () {
        this.selectionObject.SetActive(false);
    }

    public void OnSelect () {
        this.selectionObject.SetActive(true);
    }
}
