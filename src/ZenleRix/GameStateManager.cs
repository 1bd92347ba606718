namespace ZenleRix
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 	The global state machine. It sits on an object of the first scene, keeps one child
    /// object per state (found among its children or created in Awake) and enters the
    /// Initializing state in Start, once every manager of the scene has run Awake.
    /// </summary>
    public class GameStateManager : PersistentSingleton<GameStateManager>
    {
        /// <summary>
        /// Raised after the new state has entered, with its type.
        /// </summary>
        public event Action<GameStateType> onStateChanged;

        private readonly Dictionary<GameStateType, GameState> states = new Dictionary<GameStateType, GameState>();

        private GameState current;

        /// <summary>
        /// The state entered last; null before the first one.
        /// </summary>
        public static GameState Current
        {
            get { return instance != null ? instance.current : null; }
        }

        public static void GoToState(GameStateType type)
        {
            if (instance == null)
            {
                Debug.LogError("No GameStateManager to go to state " + type);
                return;
            }

            instance.ChangeState(type);
        }

        protected override void Awake()
        {
            base.Awake();

            // A copy being destroyed builds no states.
            if (instance != this)
            {
                return;
            }

            CreateStates();
        }

        private void Start()
        {
            if (instance == this && current == null)
            {
                ChangeState(GameStateType.Initializing);
            }
        }

        private void CreateStates()
        {
            // States already placed under this object are used as they are; their type follows
            // from their class.
            foreach (GameState state in GetComponentsInChildren<GameState>(true))
            {
                GameStateType type;
                if (TryGetStateType(state, out type))
                {
                    state.Type = type;
                    states[type] = state;
                }
            }

            AddState<InitializingState>(GameStateType.Initializing);
            AddState<LoadingMenuState>(GameStateType.LoadingMenu);
            AddState<MainMenuState>(GameStateType.MainMenu);
            AddState<LoadingGameplayState>(GameStateType.LoadingGameplay);
            AddState<PlayingGameplayState>(GameStateType.PlayingGameplay);
            AddState<FinishingGameplayState>(GameStateType.FinishingGameplay);
        }

        /// <summary>
        /// Each state gets its own child object, because a state hides its object while it is not
        /// current.
        /// </summary>
        private void AddState<T>(GameStateType type) where T : GameState
        {
            if (states.ContainsKey(type))
            {
                return;
            }

            GameObject stateObject = new GameObject(typeof(T).Name);
            stateObject.transform.SetParent(transform, false);

            T state = stateObject.AddComponent<T>();
            state.Type = type;
            states[type] = state;
        }

        private static bool TryGetStateType(GameState state, out GameStateType type)
        {
            if (state is InitializingState) type = GameStateType.Initializing;
            else if (state is LoadingMenuState) type = GameStateType.LoadingMenu;
            else if (state is MainMenuState) type = GameStateType.MainMenu;
            else if (state is LoadingGameplayState) type = GameStateType.LoadingGameplay;
            else if (state is PlayingGameplayState) type = GameStateType.PlayingGameplay;
            else if (state is FinishingGameplayState) type = GameStateType.FinishingGameplay;
            else
            {
                type = state.Type;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The old state exits before the new one enters; going to the current state enters it
        /// again. If the new state moves on to another one while entering, that change has raised
        /// its own event and this one raises none.
        /// </summary>
        private void ChangeState(GameStateType type)
        {
            GameState next;
            if (!states.TryGetValue(type, out next))
            {
                Debug.LogError("Unknown game state " + type);
                return;
            }

            GameState previous = current;
            current = next;

            if (previous != null)
            {
                previous.Exit();
            }

            next.Enter();

            if (current != next)
            {
                return;
            }

            next.CallAfterEnter();

            if (onStateChanged != null)
            {
                onStateChanged(type);
            }
        }
    }
}
