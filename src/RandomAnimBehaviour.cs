/*
 * Each time the state machine is entered, sets "RandAnim" to a random 0 to 3.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomAnimBehaviour : StateMachineBehaviour {
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
		animator.SetInteger ("RandAnim", Random.Range (0,4));
	}
}
