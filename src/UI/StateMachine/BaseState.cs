namespace Assets.Scripts.UI.StateMachine
{
    /// <summary>
    /// One input state of the UI; UIService enters, updates (once a frame) and exits it.
    /// </summary>
    public abstract class BaseState
    {
        public abstract StateType StateType { get; }

        public abstract void OnEnter();

        public abstract void OnExit();

        public abstract void Update();
    }
}
