/*
 * Runs a character's indoor combat as a three-state loop: Idle looks for a target, ReachingTarget
 * walks toward it, and Fighting swings on a cooldown. Targets sit on a stack, so an attacker
 * pushed by Hit or an area call is fought first, and the previous target resumes when that
 * attacker dies or leaves. A character whose fraction differs from its building's fraction acts as
 * an offender and searches the whole building. Others react only to enemies in reach. Hit applies
 * damage and rallies nearby allies, and Die handles notifications, statistics, loot and removal.
 */
using DG.Tweening;
using Torretix.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Character))]
public class Fighter : MonoBehaviour
{
    /// <summary>
    /// The top is the current target. An entry can refer to a destroyed object, which tests false
    /// through Unity's object bool conversion.
    /// </summary>
    private Stack<Fighter> enemies = new Stack<Fighter>();

    public FighterState fighterState;

    private Character character;

    private Character2dAnimator animator;

    private CharacterStateMachine stateMachine;

    /// <summary>
    /// An absolute time on the Time.timeSinceLevelLoad clock, not the TimeManager clock.
    /// </summary>
    private float nextKickAttemptTime;

    private float nextPosCheckTime;

    /// <summary>
    /// Stays true for kickWaitTime after each kick and blocks another swing even when the cooldown
    /// has passed.
    /// </summary>
    private bool isKicking;

    /// <summary>
    /// Set on each new opponent so that, once no enemy is in reach, an employee returns to its last
    /// assignment just once.
    /// </summary>
    private bool checkLastAssignment;

    private float nextAreaCheckTime;

    private float kickWaitTime;

    /// <summary>
    /// Allies on the same floor within this many x units are pulled into the fight.
    /// </summary>
    private const float areaCallDistance = 2;

    private void Awake()
    {
        character = GetComponent<Character>();
        stateMachine = GetComponent<CharacterStateMachine>();
        animator = GetComponent<Character2dAnimator>();
    }

    private bool IsOffender()
    {
        return character.GetData().fraction != character.GetData().building.fraction;
    }

    void Update()
    {
        // Combat runs only indoors, while alive and while time is not frozen. An employee leaving
        // its building skips combat entirely.
        if (!TimeManager.IsTimeFrozen() && character.GetData().IsAlive() && !character.IsOutdoor)
        {
            if (!(GetComponent<Employee>() && GetComponent<Employee>().IsLeavingBuilding()))
            {
                if (isKicking)
                {
                    // Counts down by Time.deltaTime; the kick ends on the frame where less than
                    // one frame's time remains.
                    if (kickWaitTime > Time.deltaTime)
                    {
                        kickWaitTime -= Time.deltaTime;
                    }
                    else
                    {
                        isKicking = false;
                    }
                }
                switch (fighterState)
                {
                    case FighterState.Idle:
                        // Offenders search the whole building. When no target is found and the
                        // state machine is Idle, they wander to a random indoor spot.
                        if (IsOffender())
                        {
                            if (!FindTarget())
                            {
                                if (stateMachine.GetCurrentState() == CharacterState.Idle)
                                {
                                    character.MoveToRandoomIndoorPos();
                                }
                            }
                        }
                        else if (!FindTargetInAttackRange())
                        {
                            // Defenders engage only enemies in reach; after a fight, finding none
                            // sends an employee back to its last assignment once.
                            if (checkLastAssignment)
                            {
                                checkLastAssignment = false;
                                if (GetComponent<Employee>() != null)
                                {
                                    GetComponent<Employee>().GoToLastAssignment();
                                }
                            }
                        }
                        break;
                    case FighterState.ReachingTarget:
                        // A destroyed top entry tests false and sends the fighter back to Idle.
                        if (enemies.Peek())
                        {
                            if (CanFight(enemies.Peek()))
                            {
                                if (IsInAttackRange(enemies.Peek()))
                                {
                                    // A fighter on a building of its own fraction swings at once.
                                    // Others wait a tenth of the weapon cooldown, so a 2 s
                                    // cooldown gives a 0.2 s delay.
                                    if (character.GetData().building.fraction == GetFraction())
                                    {
                                        nextKickAttemptTime = Time.timeSinceLevelLoad;
                                    }
                                    else
                                    {
                                        nextKickAttemptTime = Time.timeSinceLevelLoad + character.GetData().currentWeapon.hitCooldown*0.1f;
                                    }
                                    character.Stop();
                                    fighterState = FighterState.Fighting;
                                }
                                else if (Time.timeSinceLevelLoad > nextPosCheckTime)
                                {
                                    // While out of reach, a new path is asked for at most once a
                                    // second.
                                    nextPosCheckTime = Time.timeSinceLevelLoad + 1;
                                    character.TryMoveTo(enemies.Peek().transform.position);
                                }
                            }
                            else
                            {
                                // A target that died or is leaving is dropped; the previous one is
                                // resumed, or the next update in Idle looks for another.
                                enemies.Pop();
                                // The leaving or dead target is popped. A remaining entry is
                                // chased next; otherwise Idle searches again.
                                fighterState = enemies.Count > 0 ? FighterState.ReachingTarget : FighterState.Idle;
                            }
                        }
                        else
                        {
                            fighterState = FighterState.Idle;
                        }
                        break;
                    case FighterState.Fighting:
                        if (enemies.Peek())
                        {
                            if (CanFight(enemies.Peek()))
                            {
                                if (IsInAttackRange(enemies.Peek()))
                                {
                                    // Flips to face the target when it stands to the right.
                                    animator.SetFlipX((enemies.Peek().transform.position.x > transform.position.x));
                                    // The weapon for the current x gap is set up on the animator
                                    // every frame.
                                    GetComponent<Character2dAnimator>().SetupWeaponAnimator(
                                        character.GetData().GetWeaponByDistance(Mathf.Abs(transform.position.x - enemies.Peek().transform.position.x)));
                                    if (Time.timeSinceLevelLoad > nextKickAttemptTime && !isKicking)
                                    {
                                        // The next swing waits for the cooldown of the weapon
                                        // chosen for this gap.
                                        nextKickAttemptTime = Time.timeSinceLevelLoad + character.GetData().GetWeaponByDistance((Mathf.Abs(transform.position.x - enemies.Peek().transform.position.x))).hitCooldown;
                                        Kick();
                                    }
                                }
                                else
                                {
                                    // Out of reach: the current weapon's animation is restored
                                    // before chasing again.
                                    GetComponent<Character2dAnimator>().SetupWeaponAnimator(character.GetData().currentWeapon);
                                    fighterState = FighterState.ReachingTarget;
                                }
                            }
                            else
                            {
                                enemies.Pop();
                                fighterState = enemies.Count > 0 ? FighterState.ReachingTarget : FighterState.Idle;
                            }
                        }
                        else
                        {
                            fighterState = FighterState.Idle;
                        }
                        break;
                }
            }
        }
    }

    public bool CanFight(Fighter fighter)
    {
        // A fighter cannot be fought while it is an employee leaving its building or while its
        // data is not alive.
        return !((fighter.GetComponent<Employee>() != null && fighter.GetComponent<Employee>().IsLeavingBuilding()) || !fighter.character.GetData().IsAlive());
    }

    public Fighter GetCurrentTarget()
    {
        if (enemies != null && enemies.Count > 0)
        {
            return enemies.Peek();
        }
        return null;
    }

    /// <summary>
    /// Counts how many living allies target each fighter and keeps filter as the highest count.
    /// Candidates are the living enemies nobody targets, followed by every already-targeted fighter
    /// in increasing count. The candidate with the shortest path wins, and a tie goes to the
    /// earlier candidate.
    /// </summary>
    private bool FindTarget()
    {
        int dist = -1;
        int minDist = -1;
        int filter = -1;
        Character minDistChar = null;

        BuildingLayout l = character.GetData().building.layout;
        Dictionary<Fighter, int> opponentCounter = new Dictionary<Fighter, int>();
        List<Fighter> potentialOpps = new List<Fighter>();
        foreach (Employee e in character.GetData().building.characterManager.GetCharacters<Employee>())
        {
            if (e.GetEmployeeData().IsAlive())
            {
                if (e.GetEmployeeData().fraction == character.GetData().fraction)
                {
                    if (e.GetComponent<Fighter>().GetCurrentTarget())
                    {
                        if (!opponentCounter.ContainsKey(e.GetComponent<Fighter>().GetCurrentTarget()))
                        {
                            opponentCounter.Add(e.GetComponent<Fighter>().GetCurrentTarget(), 0);
                        }
                        opponentCounter[e.GetComponent<Fighter>().GetCurrentTarget()]++;
                        // filter ends as the highest number of allies on any one target.
                        if (filter == -1 || filter < opponentCounter[e.GetComponent<Fighter>().GetCurrentTarget()])
                        {
                            filter = opponentCounter[e.GetComponent<Fighter>().GetCurrentTarget()];
                        }
                    }
                }
                else
                {
                    potentialOpps.Add(e.GetComponent<Fighter>());
                }
            }
        }

        List<Fighter> validOpps = new List<Fighter>();
        foreach (Fighter fPO in potentialOpps)
        {
            if (!opponentCounter.ContainsKey(fPO))
            {
                validOpps.Add(fPO);
            }
        }
        if (opponentCounter.Keys.Count > 0)
        {
            // Adds targeted fighters by count from 0 up to filter: with C at 1 and D at 3, C is
            // added at i = 1 and D at i = 3. The loop stops once i passes filter and the list is
            // not empty.
            for (int i = 0; i <= filter || validOpps.Count == 0; i++)
            {
                foreach (Fighter fSC in opponentCounter.Keys)
                {
                    if (opponentCounter[fSC] == i)
                    {
                        validOpps.Add(fSC);
                    }
                }
            }
        }
        foreach (Fighter fVO in validOpps)
        {
            // Distance is the number of cells in the layout path between the two current cells.
            dist = l.GetPath(character.GetCurrentCell(), fVO.GetComponent<Character>().GetCurrentCell()).Count;
            // The strict comparison keeps the first candidate on ties, so untargeted enemies win
            // ties.
            if (minDist == -1 || minDist > dist)
            {
                minDist = dist;
                minDistChar = fVO.GetComponent<Character>();
            }

        }
        if (minDistChar != null)
        {
            SetOpponent(minDistChar.GetComponent<Fighter>());
            return true;
        }
        return false;
    }

    private bool FindTargetInAttackRange()
    {
        // Scans at most once a second. A hit returns before the timer is pushed, so the next idle
        // check may scan again at once.
        if (Time.timeSinceLevelLoad > nextAreaCheckTime)
        {
            foreach (Employee e in character.GetData().building.characterManager.GetCharacters<Employee>())
            {
                if (e.GetEmployeeData().fraction != character.GetData().fraction)
                {
                    if (CanFight(e.fighter))
                    {
                        if (IsInAttackRange(e.fighter))
                        {
                            SetOpponent(e.GetComponent<Fighter>());
                            // The enemy found in reach is also shared with nearby idle allies.
                            AreaNotification(e.GetComponent<Fighter>());
                            return true;
                        }
                    }
                }
            }

            nextAreaCheckTime = Time.timeSinceLevelLoad + 1;
        }
        return false;
    }

    private bool IsInAttackRange(Fighter enemy)
    {
        // The same floor means a y difference under 0.2. Reach uses the current weapon's distance:
        // with 1.5, an x gap of 1.4 is in reach and 1.6 is not.
        if (Mathf.Abs(transform.position.y - enemy.transform.position.y) < 0.2f)
        {
            return (Mathf.Abs(transform.position.x - enemy.transform.position.x) < character.GetData().currentWeapon.distance);
        }

        return false;
    }

    public bool HasOpponent()
    {
        return enemies.Count > 0;
    }

    public void SetOpponent(Fighter op)
    {
        // Pushes without checking for duplicates; Hit checks the stack before calling.
        enemies.Push(op);
        fighterState = FighterState.ReachingTarget;
        // Lets the first path request happen on the next ReachingTarget update.
        nextPosCheckTime = Time.timeSinceLevelLoad;
        checkLastAssignment = true;
        Employee e = GetComponent<Employee>();
        if (e != null)
        {
            // An employee drawn into a fight empties its storage and drops its pending assignment
            // and presence.
            e.GetStorage().Clean();
            e.ResetPreAssignment();
            e.ResetPresence();
        }
    }

    public int GetFraction()
    {
        return character.GetData().fraction;
    }

    private void Kick()
    {
        isKicking = true;
        WeaponItem weap = character.GetData().GetWeaponByDistance(Mathf.Abs(transform.position.x - enemies.Peek().transform.position.x));
        GetComponent<Character2dAnimator>().SetupWeaponAnimator(weap);
        // Damage is (critical roll ? modifier : 1) × (weapon damage + own damage stat). The own
        // stat is left out for weapon types at or after Spear in the enum. With weapon 5, stat 3
        // and a 2× critical, the result is 16; a Spear-or-later weapon with the same numbers gives
        // 10.
        float val =
            (Random.Range(0, 1f) < weap.criticalDamageChance ? weap.criticalDamageModifier : 1) *
                (weap.damage + ((weap.weaponType >= WeaponType.Spear) ? 0 : character.GetData().damage.currentValue));

        if (!string.IsNullOrEmpty(weap.shootFxName))
        {
            GameObject go = GameobjectHelpers.AttachFx(gameObject, weap.shootFxName, 1f);
            // Turns the effect 180° around y when the target is to the right.
            go.transform.localRotation = Quaternion.Euler(0, transform.position.x < enemies.Peek().transform.position.x ? 180 : 0, 0);
            AudioController.Play(weap.shootFxName, transform.position, null);
        }

        // Each attack effect rolls on its own, with its weight as the chance, and lands on the
        // current target's data.
        foreach (WeightedSettings ws in weap.attackEffects)
        {
            if (Random.Range(0, 1f) < ws.weight)
            {
                GetCurrentTarget().character.GetData().ApplyEffect(ws.key);
            }
        }
        // The hit names this fighter as sender, which makes the target fight back and rally
        // allies.
        enemies.Peek().Hit(new HitInfo(val, this, weap, true));
        animator.Trigger("Kick");
        // Paired with isKicking, this blocks the next swing for 0.6 s.
        kickWaitTime = 0.6f;
    }

    private void AreaNotification(Fighter op)
    {
        foreach (Employee e in character.GetData().building.characterManager.GetCharacters<Employee>())
        {
            if (e.GetEmployeeData().fraction == character.GetData().fraction)
            {
                // Only living allies without an opponent answer, and only those on the same floor:
                // a y difference under 0.01, tighter than the reach check, and an x gap under
                // areaCallDistance.
                if (e.GetEmployeeData().IsAlive() && !e.fighter.HasOpponent())
                {
                    if (Mathf.Abs(transform.position.y - e.transform.position.y) < 0.01f)
                    {
                        if (Mathf.Abs(transform.position.x - e.transform.position.x) < areaCallDistance)
                        {
                            e.fighter.SetOpponent(op);
                        }
                    }
                }
            }
        }
    }

    public void Hit(HitInfo hit)
    {
        if (character.GetData().IsAlive())
        {
            // A new sender becomes the current target and alerts allies. A sender already on the
            // stack does not.
            if (hit.sender != null && !enemies.Contains(hit.sender))
            {
                SetOpponent(hit.sender);
                AreaNotification(hit.sender);
            }

            if (hit.weapon != null && !string.IsNullOrEmpty(hit.weapon.shootedFxName))
            {
                GameobjectHelpers.AttachFx(gameObject, hit.weapon.shootedFxName, 1f);
            }

            character.GetData().currentHealth -= hit.hitPoints;
            NotificationManager.ShowNotification("-" + hit.hitPoints, transform.position + Vector3.up * 0.2f, Color.red, false);
            if (character.GetData().currentHealth <= 0)
            {
                // A junkie hurt with no sender dies through its own Kill path instead of Die.
                if (GetComponent<Junkie>() != null && hit.sender == null)
                {
                    GetComponent<Junkie>().Kill(true);
                }
                else
                {
                    // A living employee attacker earns "kill" experience.
                    if (hit.sender != null && hit.sender.character.GetData().IsAlive() && hit.sender.GetComponent<Employee>() != null)
                    {
                        hit.sender.GetComponent<Employee>().GainExperience("kill");
                    }
                    // The kill counts as the player's when the sender belongs to fraction 1.
                    Die(hit.sender != null && hit.sender.GetFraction() == 1);
                }
            }
            else
            {
                // A hit that does not kill interrupts the current action; the hit sound plays only
                // when asked for.
                character.Interrupt();
                if (hit.isPlayingSound)
                {
                    AudioController.Play("Hit", transform);
                }
            }
        }
    }

    public void Die(bool killedByPlayer = false)
    {
        if (character.GetData().fraction == 1)
        {
            // Employees of fraction 1 leave a notification whose action moves the camera to their
            // building.
            NotificationManager.AddInteractiveNotification(new SelfDestroyingNotificationModel("skull", "nt_employee_died", "move_to_district", 0.1f, true, NotificationStyle.Warning, () =>
            {
                CameraController.Instance.MoveToBuilding(character.GetData().building, null, false);
            }, string.Empty, string.Empty));
        }
        AudioController.Play("Drop body", transform);
        ThoughtManager.Instance.ForceCreateThought("character_die", character.GetComponent<ThoughtController>());
        animator.isDead = true;

        if (killedByPlayer)
        {
            StatisticsTracker.TrackEvent("kill_" + character.GetData().key, 1, EventTrackingStrategy.Add);
        }
        // After Dead is set, the state machine ignores any further state change.
        stateMachine.SetState(CharacterState.Dead);
        character.GetData().building.characterManager.RemoveCharacter(character.GetData(), 3);
        // Fraction 0 and other non-player fractions count kills only when the player made them.
        // Fraction 1 always counts a lost employee, and a lost team when no employees remain.
        switch (GetFraction())
        {
            case 0:
                if (killedByPlayer)
                {
                    StatisticsTracker.TrackEvent("kill_neutral", 1, EventTrackingStrategy.Add);
                }
                break;
            case 1:
                StatisticsTracker.TrackEvent("lose_employee", 1, EventTrackingStrategy.Add);
                StatisticsTracker.TrackEvent("lose_employee_" + character.GetData().key, 1, EventTrackingStrategy.Add);
                if (EmployeeManager.Instance.GetEmployeeCount() == 0)
                {
                    StatisticsTracker.TrackEvent("lose_all_employees", 1, EventTrackingStrategy.Add);
                }
                break;
            default:
                if (killedByPlayer)
                {
                    StatisticsTracker.TrackEvent("kill_ai", 1, EventTrackingStrategy.Add);
                }
                break;
        }

        // Loot needs a player kill and an open "FuncLoot" lock. The item is drawn by weight from
        // availableLoot and added to the inventory at once.
        if (killedByPlayer && LockManager.Instance.GetLockState("FuncLoot"))
        {
            if (Random.Range(0f, 1f) < character.GetData().lootDropChance)
            {
                string itemKey = HelperClass.WeightedRandom(character.GetData().availableLoot);
                CharacterItemManager.Instance.AddItem(itemKey, 1);
                CharacterItem ci = Database<CharacterItem>.GetInstance().GetItem(itemKey);
                NotificationManager.AddInteractiveNotification(new SelfDestroyingNotificationModel(ci.viewName, ci.nameKey, "ui_check_loot", 0.1f, true, NotificationStyle.Info, () =>
                {
                    // The notification opens the item shop only if this fighter still has a target
                    // when it is clicked.
                    if (GetCurrentTarget() != null)
                    {
                        UIManager.Instance.ToggleWindow<CharacterItemShopWindow>().SetWithoutCharacter();
                    }
                }, string.Empty, "nt_looted"));
            }
        }

        // The check reads the data's building, but the removal uses the character's current
        // building.
        if (character.GetData().building.fightingManager.IsFighting())
        {
            character.GetCurrentBuilding().fightingManager.RemoveFighter(this);
        }
    }

}
