/*
 * Plays a named sound at the animator's position every timeBetweenSteps seconds while an animator
 * state is active.
 */
using UnityEngine;

public class PlaySound : StateMachineBehaviour
{
    [SerializeField]
    string sfxName;

    [SerializeField]
    float timeBetweenSteps;
    float waitProgress;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Starting at the full interval makes the first sound play on the first update.
        waitProgress = timeBetweenSteps;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        waitProgress += Time.deltaTime;
        if (waitProgress >= timeBetweenSteps)
        {
            waitProgress = 0;
            AudioController.Play(sfxName, animator.transform.position);
        }
    }
}
