/*
 * Keeps a character's body and weapon Animators in step and controls where its sprite draws and
 * where it is touched. Every boolean property, SetBool and Trigger send the same parameter name to
 * both animators, so both controllers need that parameter. Awake gives each instance a sorting
 * order from a shared counter, and SetBackSorting moves the input collider's depth along with that
 * order. Setup reads the skin and current weapon from the Character's data to pick controllers.
 * The outdoor and in-room setters report the new layer and order through SortingChanged.
 */
using System;
using UnityEngine;

public class Character2dAnimator : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; each Awake takes the current value and then advances it.
    /// </summary>
    private static int initialSortingOrder = 1;
    private int myInitialSortingOrder = 1;

    [SerializeField]
    private SpriteRenderer characterView;
    [SerializeField]
    private Animator weaponAnimator;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private BoxCollider inputCollider;

    public Action<string, int> SortingChanged;

    public bool isMoving { set { SetBool("isMoving", value); } }

    public bool isFighting { set { SetBool("isFighting", value); } }

    public bool isDead { set { SetBool("isDead", value); } }

    public bool isWorking { set { SetBool("isWorking", value); } }

    public bool isResting { set { SetBool("isResting", value); } }

    public bool isCarrying { set { SetBool("isCarrying", value); } }

    public bool isAngry { set { SetBool("isAngry", value); } }

    public bool isOverdosed { set { SetBool("isOverdosed", value); } }

    public bool isTraining { set { SetBool("isTraining", value); } }

    public bool isHealing { set { SetBool("isHealing", value); } }

    public bool isDrugEffect { set { SetBool("isDrugEffect", value); } }

    public void Awake()
    {
        // The modulo keeps orders in 0 to 999: the first instance gets 1, the 999th gets 999 and
        // the 1000th wraps to 0.
        myInitialSortingOrder = initialSortingOrder++ % 1000;
        // Replaces the serialized collider with this object's own BoxCollider, which may be null;
        // SetBackSorting allows for that.
        inputCollider = GetComponent<BoxCollider>();
		SetBackSorting(false);
    }

    public void SetBool(string key, bool val)
    {
        animator.SetBool(key, val);
        weaponAnimator.SetBool(key, val);
    }

    public string GetSortingLayerName()
    {
        return characterView.sortingLayerName;
    }

    public int GetSortingOrder()
    {
        return characterView.sortingOrder;
    }

    public int SetBackSorting(bool back)
    {
        characterView.sortingOrder = back ? -1 : myInitialSortingOrder;
        if (inputCollider == null)
        {
            return characterView.sortingOrder;
        }
        Vector3 center = inputCollider.center;
        // Maps the order to a depth between about -1 and -2: order 500 gives z -1.5, and order -1
        // (back) gives -0.999.
        center.z = -1 - (float)characterView.sortingOrder / 1000;
        inputCollider.center = center;
        return characterView.sortingOrder;
    }

    public void SetupWeaponAnimator(WeaponItem item)
    {
        animator.SetFloat("weapon", (int)item.weaponType);
        weaponAnimator.SetFloat("weapon", (int)item.weaponType);
        // Fists keep whatever controller the weapon animator already has; other types load the
        // override controller named by the item.
        if (item.weaponType != WeaponType.Fist)
        {
            weaponAnimator.runtimeAnimatorController = Database<NamedAnimationOverrideController>.GetInstance().GetItem(item.animatorName).controller;
        }
    }

    public void Setup()
    {
        CharacterData data = GetComponent<Character>().GetData();
        animator.runtimeAnimatorController = Database<NamedAnimationOverrideController>.GetInstance().GetItem(data.characterSkin).controller;
        SetupWeaponAnimator(data.currentWeapon);
    }

    public void Trigger(string state)
    {
        animator.SetTrigger(state);
        weaponAnimator.SetTrigger(state);
    }

    public void SetFlipX(bool flip)
    {
        animator.transform.localScale = flip ? new Vector3(-1, 1, 1) : Vector3.one;
    }

    public void SetOutdoorSorting(bool outdoor)
    {
        characterView.sortingLayerName = outdoor ? "Ground" : "Character";
        if (SortingChanged != null) SortingChanged(characterView.sortingLayerName, characterView.sortingOrder);
    }

    public void SetInRoomSorting(bool inRoom)
    {
        characterView.sortingLayerName = inRoom ? "Basement" : "Character";
        // Leaving the room goes through SetBackSorting(false), which also restores the collider
        // depth for the instance order.
        characterView.sortingOrder = inRoom ? 1 : SetBackSorting(false);
        if (SortingChanged != null) SortingChanged(characterView.sortingLayerName, characterView.sortingOrder);
    }

    public SpriteRenderer GetView()
    {
        return characterView;
    }
}
