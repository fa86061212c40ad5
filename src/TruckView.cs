/*
 * Moves a truck's view along x toward a target, easing its speed up and down, and raises
 * OnTargetReached on arrival; DeliveryTruck hooks its loading and unloading steps there. Each
 * frame it first runs the truck's own Update, then moves only while the truck's state is Moving.
 * It also handles touch selection and the context panel, and switches between basement and ground
 * sorting. When the truck is fired it releases the planned load and drives the truck off screen
 * before destroying it.
 */
using UnityEngine;
using System;

public class TruckView : MonoBehaviour, ITouchable, ISelectable, IContextual
{
    Truck truck;

    [SerializeField]
    protected Animator animator;

    [SerializeField]
    GameObject selection;

    [SerializeField]
    protected SpriteRenderer spriteView;  
    /// <summary>
    /// Set by MoveTo; arrival is judged on x alone.
    /// </summary>
    float targetPointX;
    public event Action OnTargetReached;
    /// <summary>
    /// Never reset between moves, so a new move starts at the speed the previous one ended with.
    /// </summary>
    float currentSpeed;

    [SerializeField]
    float minSpeedC = 0.1f;
    [SerializeField]
    float accelerationC = 10.0f;
    [SerializeField]
    float minDist = 1.0f;

    private void Start()
    {
        SingletonMonoBehaviour<NavigationBar>.Instance.CreateTruckView(this);
    }

    public GameObject GetView()
    {
        return spriteView.gameObject;
    }

    public Truck GetTruck()
    {
        return truck;
    }

    public void SetSortingOrder(int order)
    {
        spriteView.sortingOrder = order;

    }

    public void SetOutdoorSorting(bool outdoor)
    {
        spriteView.sortingLayerName = outdoor ? "Ground" : "Basement";
        if (outdoor)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, 0.0f);
            GetComponent<BoxCollider>().center = new Vector3(GetComponent<BoxCollider>().center.x, GetComponent<BoxCollider>().center.y, 0.05f);
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, 0.02f, 0.0f);
            GetComponent<BoxCollider>().center = new Vector3(GetComponent<BoxCollider>().center.x, GetComponent<BoxCollider>().center.y, -0.05f);
        }
    }

    public bool TryRespond(ITouchable touchable)
    {
        // Clears the current selection and declines to respond to the other touchable.
        SelectionManager.ResetCurrentSelection();
        return false;
    }

    public virtual void Setup(Truck t)
    {
        truck = t;
        t.truckView = this;
        // The controller is looked up by spriteName, the skin picked when the truck was created.
        animator.runtimeAnimatorController = Database<NamedAnimationOverrideController>.GetInstance().GetItem(truck.spriteName).controller;
    }

    public void MoveTo(float x)
    {
        SetOutdoorSorting(true);
        // Setting Moving makes Update move the truck, and it stops DeliveryTruck.Update from
        // repeating its idle step.
        truck.state = TruckState.Moving;
        targetPointX = x;
    }

    public virtual void Remove()
    {
        SingletonMonoBehaviour<NavigationBar>.Instance.RemoveTruckView(this);
        // Drops every arrival handler before the object is destroyed.
        OnTargetReached = null;
        Destroy(gameObject);
    }

    public void OnDeselect()
    {
        if (selection && selection.gameObject)
        {
            selection.gameObject.SetActive(false);
        }
        ContextPanelController.Instance.Hide(this);
    }

    public void OnSelect()
    {
        if (selection && selection.gameObject)
        {
            selection.gameObject.SetActive(true);
        }
        // The truck's panel (TruckViewContextPanel): load types and firing.
        ContextPanelController.Instance.Show(this);
    }

    public Type GetAssociatedType()
    {
        return typeof(TruckView);
    }

    public void ProcessTouch(Vector3 pos)
    {
        // Locked trucks ignore touches. If the current selection responds to this truck, that
        // response is used; otherwise a tap toggles this truck's selection.
        if (truck.state != TruckState.Locked && !SelectionManager.TryGetResponse(this))
        {
            if (!SelectionManager.IsCurrentlySelected(this))
            {
                SelectionManager.RegisterSelection(this);
            }
            else
            {
                SelectionManager.ResetCurrentSelection();
            }
        }
    }

    void Update()
    {
        truck.Update();
        if (truck.state == TruckState.Moving)
        {
            animator.SetBool("isMoving", true);            
            // Arrived when the remaining gap fits in one frame's step. OnTargetReached then fires
            // every frame until a handler changes the state or destroys the view.
            if (Mathf.Abs(transform.position.x - targetPointX) <= currentSpeed * TimeManager.deltaTime)
            {
                if (OnTargetReached != null)
                {
                    OnTargetReached.Invoke();
                }
            }
            else
            {
                if (Mathf.Abs(transform.position.x - targetPointX) < minDist)
                {
                    //deceleration
                    currentSpeed -= truck.speed * accelerationC*TimeManager.deltaTime;
                    currentSpeed = Mathf.Max(currentSpeed, minSpeedC * truck.speed);
                }
                else
                {
                    //acceleration
                    currentSpeed += truck.speed * accelerationC * TimeManager.deltaTime;
                    currentSpeed = Mathf.Min(currentSpeed, truck.speed);
                }
                Vector3 direction = transform.position.x > targetPointX ? Vector3.left : Vector3.right;
                // The sprite is turned 180° about Y when heading left and faces right otherwise.
                spriteView.transform.rotation = transform.position.x > targetPointX ? Quaternion.Euler(Vector3.up*180) : Quaternion.identity;
                transform.position += direction * currentSpeed * TimeManager.deltaTime;
            }
        }
        else 	
        {
            animator.SetBool("isMoving", false);
        }    
    }

    public void SetIdle()
    {
        // A one-shot handler: it unsubscribes itself before returning the truck to Idle.
        OnTargetReached -= SetIdle;
        truck.state = TruckState.Idle;
    }

    public void MoveToBasepoint(float x)
    {
        OnTargetReached += SetIdle;  
        MoveTo(x);
    }

    public void Fire()
    {
        DeliveryTruck t = truck as DeliveryTruck;
        if (t == null)
        {
            Debug.LogError("Fire truck: can't cast truck data to DeliveryTruck type. Avoid truck firing.");
            return;
        }
        if (t.currentDelivery != null) 
        {
            // Releases the load that the Delivery registered at its source building when it was
            // created.
            t.currentDelivery.loadBuilding.storageManager.DeregisterPlannedTransaction(t.currentDelivery.plannedLoad);     
        }       
        // Every pending handler is removed, so no loading or unloading step can fire during the
        // exit drive.
        if (OnTargetReached != null)
        {
            foreach (Delegate d in OnTargetReached.GetInvocationList())
            {
                OnTargetReached -= d as Action;
            }
        }

        SelectionManager.ResetCurrentSelection();
        GetComponent<BoxCollider>().enabled = false;
        TruckManager.Instance.RemoveDeliveryTruck(t);

        SingletonMonoBehaviour<NavigationBar>.Instance.RemoveTruckView(this);
        // DeliveryTruck.Update has no case for Moving, so the truck only drives to x = -10, where
        // the handler added next destroys it.
        MoveTo(-10.0f);
        OnTargetReached += delegate { 
            Destroy(gameObject);
        };
    }
}
