/*
 * Base component for a game state whose GameObject is active only while the state is entered.
 * Enter registers subclass events, then activates it; Exit unregisters, deactivates, and ends the
 * flow point Enter opened with GameFlowAnalyser. Awake starts every state deactivated.
 */
namespace ZenleRix
{
    using UnityEngine;

    public class GameState : MonoBehaviour, IGameState
    {
        public GameStateType Type;

        public event System.Action callOnceAfterEnter;

        public bool IsActive { get; private set; }

        public void CallAfterEnter()
        {
            if( this.callOnceAfterEnter != null )
            {
                this.callOnceAfterEnter();
            }

            // Clearing after invoking makes each subscriber run at most once; later calls do
            // nothing until new handlers are added.
            this.callOnceAfterEnter = null;
        }

        protected virtual void RegisterEvents()
        {
        }

        protected virtual void UnregisterEvents()
        {
        }

        protected virtual void Awake()
        {
            this.DisableState();
        }

        protected virtual void EnableState()
        {
            this.IsActive = true;
            // Unity's overloaded null check is false for a destroyed component, so a destroyed
            // state skips touching its GameObject.
            if( this != null )
            {
                this.gameObject.SetActive(this.IsActive);
            }
        }

        protected virtual void DisableState()
        {
            this.IsActive = false;
            if( this != null )
            {
                this.gameObject.SetActive(this.IsActive);
            }
        }

        public virtual void Enter()
        {
            GameFlowAnalyser.RegisterFlowPoint( "State " + this.GetType().ToString() );

            Debug.Log( "Enter game state: " + this.GetType() );
            this.RegisterEvents();
            this.EnableState();
        }

        public virtual void Exit()
        {
            Debug.Log( "Exit game state: " + this.GetType() );
            this.UnregisterEvents();
            this.DisableState();
            GameFlowAnalyser.RegisterEndFlowPoint( "State " + this.GetType().ToString(), true );
        }
    }
}
