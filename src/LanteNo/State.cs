/*
 * Abstract state contract for entering, per-frame and fixed-step execution, exit, and message
 * handling that returns whether the message was handled.
 */
namespace LanteNo
{
    public abstract class State
    {
        public abstract void Enter(BaseGameEntity entity);
        public abstract void Execute(BaseGameEntity entity);
        public abstract void ExecuteInFixedUpdate(BaseGameEntity entity);
        public abstract void Exit(BaseGameEntity entity);
        public abstract bool OnMessage(BaseGameEntity entity, Telegram message);
    }
}
