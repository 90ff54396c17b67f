/*
 * Drives a current state and an optional global state for one owner entity, which is passed to
 * every state call. Update and FixedUpdate run the global state first, then the current one.
 * Messages go the other way, with the current state first. ChangeState records the old state as
 * previous, exits it, then enters the new one.
 */
using System;
using UnityEngine;

namespace LanteNo
{
    public class StateMachine
    {

        private BaseGameEntity owner;

        private State mCurrentState;
        private State mPreviousState;
        private State mGlobalState;

        public StateMachine(BaseGameEntity owner)
        {
            this.owner = owner;
            mCurrentState = null;
            mPreviousState = null;
            mGlobalState = null;
        }

        public State CurrentState
        {
            get { return mCurrentState; }
            set { mCurrentState = value; }
        }

        public State GlobalState
        {
            get { return mGlobalState; }
            set { mGlobalState = value; }
        }

        public State PreviousState
        {
            get { return mPreviousState; }
            set { mPreviousState = value; }
        }

        public void Update()
        {
            if (mGlobalState != null) mGlobalState.Execute(owner);
            if (mCurrentState != null) mCurrentState.Execute(owner);
        }

        public void FixedUpdate()
        {
            if (mGlobalState != null) mGlobalState.ExecuteInFixedUpdate(owner);
            if (mCurrentState != null) mCurrentState.ExecuteInFixedUpdate(owner);
        }

        public bool HandleMessage(Telegram msg)
        {
			
            // The first state that returns true consumes the message, so the global state only
            // sees messages the current state declines.
            if (mCurrentState != null && mCurrentState.OnMessage(owner, msg)) return true;
            if (mGlobalState != null && mGlobalState.OnMessage(owner, msg)) return true;
			
            return false;
        }

        public void ChangeState(State newState)
        {
            // A null target is rejected without any change, so reverting when there is no previous
            // state only logs an error.
            if (newState == null) { Debug.LogError("Trying to assign a null state to current"); return; }
            mPreviousState = mCurrentState;
            if (mCurrentState != null) mCurrentState.Exit(owner);
            mCurrentState = newState;
            mCurrentState.Enter(owner);
        }

        public void RevertToPreviousState()
        {
            // This swaps current and previous, so two reverts in a row return to the starting
            // state.
            ChangeState(mPreviousState);
        }

        public bool IsInState(Type state)
        {
            // This needs an exact type match; a state derived from the given type does not count.
            if (mCurrentState != null && mCurrentState.GetType() == state) return true;
            return false;
        }

        public bool WasInState(State state)
        {
            // we don't check for null because we never should
            if (mPreviousState == null)
                return false;

            // The comparison is by class, so any instance of the same state class matches.
            if (mPreviousState.GetType() == state.GetType()) return true;
            return false;
        }

        private string GetNameOfCurrentState()
        {
            return mCurrentState.GetType().Name;
        }
    }
}
