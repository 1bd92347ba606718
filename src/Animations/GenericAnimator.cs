using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

namespace Animations
{
    /// <summary>
    /// Wraps the Animator; the state id, specialId and speed are applied together, and Set* calls
    /// also record the value for GetPropertyValue.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class GenericAnimator : MonoBehaviour
    {
        /// <summary>
        /// Represents animation.
        /// </summary>
        public struct AnimState
        {
            public int state;
            public int specialId;
            public float speed;

            public AnimState(int st, int sp, float spd)
            {
                state = st;
                specialId = sp;
                speed = spd;
            }
        }

        public delegate void OnStateChangedDelegate(AnimState prev, AnimState next);

        /// <summary>
        /// Event called whenever the animation state is changed.
        /// </summary>
        public OnStateChangedDelegate onStateChanged;

        /// <summary>
        /// Flag indicating whether entity is pressed.
        /// </summary>
        [HideInInspector]
        public bool isPressed;

        /// <summary>
        /// Reference to the Animator component.
        /// </summary>
        protected Animator animator;

        protected AnimState animState;
        /// <summary>
        /// Non-null while a temporary state is in effect; holds the state to go back to.
        /// </summary>
        protected AnimState? beforeTmpAnimState;

        private float attackShuffleFloat;

        private Dictionary<string, object> propertyToValue = new Dictionary<string, object>();

        /// <summary>
        /// Gets a value indicating whether this instance is temporary state (see <see cref="SetTemporaryState"/>).
        /// </summary>
        /// <value><c>true</c> if this instance is temporary state; otherwise, <c>false</c>.</value> 
        public bool IsTemporaryState { get { return beforeTmpAnimState != null; } }

        /// <summary>
        /// Gets the animator.
        /// </summary>
        /// <value>The animator.</value>
        public Animator Animator { get { return animator; } }

        /// <summary>
        /// Gets the current animation state.
        /// </summary>
        /// <value>The current animation state.</value>
        public AnimState CurrentAnimationState { get { return animState; } }

        /// <summary>
        /// Gets the transform of the gameobject reference by this class.
        /// </summary>
        /// <value>The transform of the gameobject reference by this class.</value>
        public Transform Trans { get; private set; }

        /// <summary>
        /// Sets the state temporarily and after the specified time back to previous state.
        /// </summary>
        /// <param name="state">New id of state.</param>
        /// <param name="specialId">Subid of the state.</param>
        /// <param name="speed">Speed for the state.</param>
        /// <param name="time">How long to stay in this state.</param>
        public void SetTemporaryState(int state, int specialId, float speed, float time)
        {
            if (animator == null)
            {
                return;
            }

            // A temporary state set during another temporary state keeps the original saved state,
            // so going back always returns to the state from before the first temporary one.
            if (beforeTmpAnimState == null)
            {
                beforeTmpAnimState = animState;
            }

            SetInstantState(state, specialId, speed);
            // Each call starts its own coroutine; the earliest one to expire restores the state
            // and ends all the temporary states set so far.
            StartCoroutine(TemporaryStateStop(time));
        }

        /// <summary>
        /// Sets the state.
        /// </summary>
        /// <param name="state">New id of the state.</param>
        /// <param name="speed">Speed of the state.</param>
        /// <param name="specialId">Subid of the state.</param>
        public void SetState(int state, float speed, int specialId = -1)
        {
            if (animator == null || animator.runtimeAnimatorController == null)
            {
                return;
            }

            AnimState prev = animState;
            animState = new AnimState(state, specialId, speed);

            // During a temporary state, the new state only replaces the saved one and is applied
            // when the temporary state ends; onStateChanged is not raised in that case.
            if (beforeTmpAnimState != null)
            {
                beforeTmpAnimState = animState;
            }
            else
            {
                SetAnimatorFields();

                if (onStateChanged != null)
                {
                    onStateChanged(prev, animState);
                }
            }
        }

        /// <summary>
        /// Sets the state instantely.
        /// </summary>
        /// <param name="state">New id of the state.</param>
        /// <param name="specialId">Subid of the state.</param>
        /// <param name="speed">Speed of the state.</param>
        public void SetInstantState(int state, int specialId, float speed, float normalizedTime = 0)
        {
            // Bypasses onStateChanged and the temporary-state bookkeeping; normalizedTime is not
            // used.
            animState = new AnimState(state, specialId, speed);
            SetAnimatorFields();
        }

        public void SetInt(string propertyName, int value)
        {
            // Every Set* call requires the Animator, which Awake fetches; calls made before Awake
            // will throw.
            animator.SetInteger(propertyName, value);
            propertyToValue[propertyName] = value;
        }

        public void SetBool(string propertyName, bool value)
        {
            animator.SetBool(propertyName, value);
            propertyToValue[propertyName] = value;
        }

        public void SetFloat(string propertyName, float value)
        {
            animator.SetFloat(propertyName, value);
            propertyToValue[propertyName] = value;
        }

        /// <summary>
        /// Sets the speed of the animation by event.
        /// </summary>
        /// <param name="speed">Speed for the animation.</param>
        public void SetSpeed(float speed)
        {
            animState.speed = speed;
            animator.speed = speed;
        }

        /// <summary>
        /// Sets the trigger.
        /// </summary>
        /// <param name="animationTrigger">Animation trigger.</param>
        public void SetTrigger(AnimationTrigger animationTrigger)
        {
            // The trigger name is the enum member name, so the Animator controller parameters must
            // use the same spelling.
            animator.SetTrigger(animationTrigger.ToString());
        }

        /// <summary>
        /// Sets the trigger.
        /// </summary>
        /// <param name="animationTrigger">Animation trigger.</param>
        public void SetTrigger(string animationTrigger)
        {
            animator.SetTrigger(animationTrigger);
        }

        /// <summary>
        /// Returns null for a property never set through this class.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            object value = null;
            propertyToValue.TryGetValue(propertyName, out value);
            return value;
        }

        protected virtual void Awake()
        {
            animator = GetComponent<Animator>();
            Trans = transform;
        }

        protected IEnumerator TemporaryStateStop(float time)
        {
            // With a time of 0 or less, the state is restored on the first coroutine step, with no
            // wait.
            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            }

            // Skips if a previous coroutine has already restored the state.
            if (IsTemporaryState)
            {
                animState = beforeTmpAnimState.Value;
                beforeTmpAnimState = null;
                SetAnimatorFields();
            }
        }

        protected virtual void SetAnimatorFields()
        {
            SetInt("state", animState.state);
            SetInt("specialId", animState.specialId);
            animator.speed = animState.speed;
        }
    }
}
