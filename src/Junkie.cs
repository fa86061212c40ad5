/*
 * Drives a junkie through a state machine: idle outdoors, queued at the building, walking to a
 * sell room, aggressive, or dead. Each frame the dose timer in its data counts down. Once it runs
 * out, the drug effect ends, the building may remove the junkie, an idle outdoor junkie joins the
 * queue, and the one at the front looks for a free dealer. A sell room calls Buy, which restarts
 * the timer and may heal, poison or anger the junkie. OnDealerLeavesRoom sends it back to the
 * front of the queue. Setup, run by the character's setup event, must come before Update, since
 * both read the data.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Junkie : MonoBehaviour, IQueueble, ITouchable
{
    enum JunkieState
    {
        Idle,
        Queued,
        ReachingDealer,
        Agressive,
        Dead,
    }

    private Fighter fighter;
    private Character character;
    private Character2dAnimator animator;
    private GameObject selection;
    private ParticleSystem drugActionFX;

    private int queuePos;
    private float timeWaited = 0f;
    /// <summary>
    /// beenAgressive and isOnDrugs block removal by the building. beenAgressive also stops a death
    /// from calling the police.
    /// </summary>
    private bool beenAgressive;
    private bool isOnDrugs;
    private bool isDisappearing;

    private JunkieData data;
    private JunkieState state;
    private SellRoom targetDealer;

    public JunkieData GetJunkieData()
    {
        return data;
    }

    public float GetWaitTime()
    {
        return timeWaited;
    }

    void Awake()
    {
        character = GetComponent<Character>();
        fighter = GetComponent<Fighter>();
        animator = GetComponent<Character2dAnimator>();
        selection = GameobjectHelpers.AttachGameObject(gameObject, "charSelection");
        selection.SetActive(false);
        // The fighter stays off until Attack enables it.
        fighter.enabled = false;

        character.OnCharacterSetupDone += Setup;
        character.OnOutdoorStateChanged += OnOutdoorStateChanged;
    }

    private void Setup(Building d, CharacterData charData)
    {
        // Unsubscribes itself so setup runs only once.
        character.OnCharacterSetupDone -= Setup;

        data = charData as JunkieData;

        character.IsOutdoor = true;
    }


    /// <summary>
    /// Changes state after a delay through a coroutine.
    /// </summary>
    private void SetState(JunkieState newState, float delay)
    {
        StartCoroutine(ChangeStateCoroutine(newState, delay));
    }

    void SetState(JunkieState newState)
    {
        // Repeating the current state does nothing, so exit and enter actions run only on a real
        // change.
        if (state != newState)
        {
            OnExitState(state);
            state = newState;
            OnEnterState(state);
        }
    }

    public bool IsLikelyToBeRemoved()
    {
        // && binds before ||, so a queued junkie counts as likely to be removed whatever
        // CanBeRemoved returns.
        return CanBeRemoved() && state == JunkieState.Idle ||
            state == JunkieState.Queued;
    }

    public bool CanBeRemoved()
    {
        return !(isOnDrugs || beenAgressive);
    }

    IEnumerator ChangeStateCoroutine(JunkieState newState, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetState(newState);
    }

    void OnOutdoorStateChanged(bool newState)
    {
        if (drugActionFX != null)
        {
            // Drug bubbles draw on the ground layer outdoors and on the character layer indoors.
            drugActionFX.GetComponent<Renderer>().sortingLayerName = newState ? "Ground" : "Character";
        }
    }


    void OnEnterState(JunkieState enterState)
    {
        switch (enterState)
        {
            case JunkieState.Idle:

                character.isFixedToPoint = false;
                if (!character.IsOutdoor)
                {
                    // An idle junkie inside the building walks to the entrance first, then to a
                    // random outdoor spot.
                    character.GoToBuildingEntrance(delegate (CharacterData d)
                    {
                        character.MoveToRandomOutdoorPos();
                    });
                }
                break;

            case JunkieState.Queued:
                character.isFixedToPoint = true;
                data.building.junkieQueue.Enqueue(this);
                break;

            case JunkieState.ReachingDealer:
                character.isFixedToPoint = true;

                break;

            case JunkieState.Agressive:
                character.isFixedToPoint = true;
                animator.isAngry = true;

                // Outdoors it walks to the entrance first and then enables its fighter. Indoors it
                // attacks at once.
                if (character.IsOutdoor)
                {
                    character.GoToBuildingEntrance( Attack );
                } else {
                    Attack();
                }

                SingletonMonoBehaviour<ThoughtManager>.Instance.ForceCreateThought("junkie_mad", character.GetComponent<ThoughtController>());
                break;

            case JunkieState.Dead:

                animator.isOverdosed = true;

                data.building.junkieQueue.Dequeue(this);

                fighter.Die();


                // Only the death of a junkie that was never aggressive, in a fraction 1 building,
                // starts a raid, and InspectionManager rate-limits raids.
                if (data.building.fraction == 1 && !beenAgressive)
                {
                    InspectionManager.Instance.SomeonePleaseCallThePolice(data.building);
                }
                break;
        }
    }

    void OnExitState(JunkieState exitState)
    {
        switch (exitState)
        {
            case JunkieState.Queued:
                data.building.junkieQueue.Dequeue(this);
                break;
            case JunkieState.ReachingDealer:
                // Leaving ReachingDealer cancels the arrival handler, and releases the claimed
                // room only if this junkie still holds it.
                character.TargetReachedEvent -= OnTargetDealerReached;
                if (targetDealer)
                {
                    if (targetDealer.junkie == this)
                        targetDealer.ResetJunkiePresence();
                    targetDealer = null;
                }
                break;
            case JunkieState.Agressive:
                animator.isAngry = false;
                break;
        }

    }

    void Update()
    {
        if (TimeManager.IsTimeFrozen())
            return;

        if (state == JunkieState.Dead)
            return;

        if (isDisappearing)
            return;

        // Counts down in game time. Nothing runs while time is frozen, after death or while
        // disappearing.
        data.timeLeftUntilNextDose -= TimeManager.deltaTime;

        if (data.timeLeftUntilNextDose <= 0f)
        {
            DestroyDrugFX();
            animator.isDrugEffect = false;
            isOnDrugs = false;

            // The building may remove this junkie here through Disappear, which sets
            // isDisappearing.
            GetJunkieData().building.characterManager.CheckJunkieQuantity();
            if (isDisappearing) // was it removed?
                return;

            // This branch runs every frame while the timer stays at or below zero, so timeWaited
            // keeps growing until Buy resets it.
            switch (state)
            {
                case JunkieState.Idle:
                    if (character.IsOutdoor)
                    {
                        SetState(JunkieState.Queued);
                    }
                    break;
                case JunkieState.Queued:
                    // Only the head of the queue without a claimed dealer searches, and it tries
                    // again each frame until a room is free.
                    if (queuePos == 0 && targetDealer == null)
                    {
                        FindDealer();
                    }
                    break;
            }
            timeWaited += TimeManager.deltaTime;
        }
    }

    public void Kill(bool callTheCops = false)
    {
        // Passing true clears beenAgressive, so entering Dead can call the police. Passing false
        // marks the junkie aggressive, so no raid follows.
        beenAgressive = !callTheCops;
        SetState(JunkieState.Dead);
    }

    public void Disappear()
    {
        // Set first, so Update and queue updates ignore this junkie during its 1 second fade.
        isDisappearing = true;
        data.building.junkieQueue.Dequeue(this);
        GetJunkieData().building.characterManager.RemoveCharacter(this.character.GetData(), 3f);
        if (character.GetData().building.fightingManager.IsFighting())
        {
            character.GetCurrentBuilding().fightingManager.RemoveFighter(fighter);
        }
        SpriteHelpers.Disappear(animator.GetView(), 1f);
    }

    public void OnDequeue()
    {
    }

    public void QueuePosChanged(int pos)
    {
        if (state == JunkieState.Dead)
            return;
        if (isDisappearing)
            return;

        queuePos = pos;

        if (character != null)
        {
            // Example: queue position 2 stands 0.4 + 0.4 = 0.8 units left of the first cell.
            character.TryMoveTo(data.building.layout.GetFirstCell().CharacterPosition() - 0.2f * Vector3.right * pos - Vector3.right * .4f);
        }
    }

    void FindDealer()
    {
        System.Collections.Generic.List<SellRoom> rooms = new System.Collections.Generic.List<SellRoom>();
        foreach (SellRoom room in data.building.layout.GetRooms<SellRoom>())
        {
            // A room qualifies only when it has assigned workers and no junkie has claimed it.
            if (room.GetRoom().HasAssignedWorkers() && room.junkie == null)
            {
                rooms.Add(room);
            }
        }
        if (rooms.Count > 0)
        {
            // Entering ReachingDealer takes the junkie out of the queue, and setting
            // targetDealer.junkie claims the room so other junkies skip it.
            SetState(JunkieState.ReachingDealer);
            targetDealer = HelperClass.Random<SellRoom>(rooms);

            targetDealer.junkie = this;
            character.GoToBuildingEntrance(ReachTargetDealer);
        }

    }

    void ReachTargetDealer( CharacterData d = null)
    {
        if (targetDealer != null)
        {
            character.TryMoveTo(targetDealer.SellSpot());
            // OnTargetDealerReached removes this handler, so it fires once per trip.
            character.TargetReachedEvent += OnTargetDealerReached;
        }
    }

    void OnTargetDealerReached()
    {
        character.TargetReachedEvent -= OnTargetDealerReached;

        if (targetDealer != null)
            targetDealer.OnJunkieReachedRoom();
    }

    IEnumerator HealNotificationDelayed(float healingValue, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Shows the healing rounded to 2 decimals, 0.5 seconds after the purchase.
        NotificationManager.ShowNotification(
            "+" + (HelperClass.Round(healingValue, 2).ToString()) + " HP",
            transform.position + Vector3.up * 0.2f,
            Color.green, false);
        yield return null;
    }

    public void Buy(StoragableType drug)
    {
        animator.Trigger("Sell");
        ProductData productData = ProductManager.Instance.GetProductData(drug);

        // Each purchase restarts the dose timer with the product's effect time.
        data.timeLeftUntilNextDose = productData.affectTime;
        if(productData.healingValue > 0)
        {
            data.Heal(productData.healingValue);
            StartCoroutine(HealNotificationDelayed(productData.healingValue, .5f));
        }
        

        // A successful aggression roll skips poisoning and the return to Idle, so the junkie stays
        // aggressive with the drug effect shown.
        if (productData.panicChance > 0f && CheckAgression(productData.panicChance))
        {
            CreateDrugFX(drug);
        }
        else
        {
            // Poisoning can kill, so the alive check below decides whether the drug takes effect.
            if (productData.poisoningChance > 0f && UnityEngine.Random.Range(0f, 1f) < productData.poisoningChance)
            {
                fighter.Hit(new HitInfo(productData.poisoningDamage));
            }

            if (GetJunkieData().IsAlive())
            {
                CreateDrugFX(drug);
                SingletonMonoBehaviour<ThoughtManager>.Instance.ForceCreateThought("junkie_buy_staff", character.GetComponent<ThoughtController>());
                isOnDrugs = true;
                animator.isDrugEffect = true;
                // Idle is entered after 1 second rather than at once.
                SetState(JunkieState.Idle, 1f);
            }
        }
        timeWaited = 0f;
    }

    void CreateDrugFX(StoragableType drugType)
    {
        // The effect prefab is chosen by the drug type's integer value and raised 0.16 units.
        drugActionFX = GameobjectHelpers.AttachGameObject(gameObject, "Fx_bubbles_" + (int)drugType).GetComponent<ParticleSystem>();
        drugActionFX.transform.localPosition += Vector3.up * 0.16f;
    }

    void DestroyDrugFX()
    {
        Destroy(drugActionFX);
    }

    public void EnqueueToFront(CharacterData d = null)
    {
        // Sets the state directly, so OnExitState and OnEnterState do not run, and only
        // EnqueueFront places the junkie in the queue.
        state = JunkieState.Queued;
        character.isFixedToPoint = true;
        data.building.junkieQueue.EnqueueFront(this);
    }

    public void OnDealerLeavesRoom()
    {
        // Clears any pending arrival handler and releases the room, then returns to the queue
        // front, walking to the entrance first when indoors.
        character.ClearTargetReachedInvocationList();
        if (targetDealer.junkie == this)
        {
            targetDealer.junkie = null;
        }
        targetDealer = null;

        if (character.IsOutdoor)
        {
            EnqueueToFront();
        }
        else
        {
            character.GoToBuildingEntrance(EnqueueToFront);
        }
    }

    public bool CheckAgression(float agressionChance)
    {
        // agressionChance is a probability from 0 to 1. For example, 0.25 angers about one
        // purchase in four.
        if (UnityEngine.Random.Range(0f, 1f) < agressionChance)
        {
            beenAgressive = true;
            SetState(JunkieState.Agressive);

            // The notification lets the player move the camera to this junkie's building.
            NotificationManager.AddInteractiveNotification(new SelfDestroyingNotificationModel(
                iconName: "junkie",
                textId: "nt_angry_junkie",
                interactionTextId: "move_to_district",
                durationTime: 0.1f, inRealTime: false,
                style: NotificationStyle.Warning,
                onInteractionCallback: () =>
                {
                    SingletonMonoBehaviour<CameraController>.Instance.MoveToBuilding(data.building, null, false);
                }));

            return true;
        }
        return false;
    }

    private void Attack(CharacterData d = null)
    {
        fighter.enabled = true;
    }

    public void ProcessTouch(Vector3 pos)
    {
        SingletonMonoBehaviour<ThoughtManager>.Instance.ForceCreateThought("junkie_select", GetComponent<ThoughtController>());
    }
}
