using UnityEngine;

namespace LanteNo
{
	/// <summary>
	/// @brief Base class for game entities that own a finite state machine
	/// and can receive messages.
	/// </summary>
	public abstract class BaseGameEntity : MonoBehaviour 
	{
		//-------------------------------------------DATA
		
		//--- Unique ID automatically assigned to each new instance of an Entity
		private int mID;
		public int ID { get { return mID; } }
		
		//--- Stores the next valid ID. It is incremented each time a new ID is assigned.
		private static int sNextValidID = 0;
		
		// The type given to this entity so it can be easily identified.
		protected EntityType mType;
		
		//--- This bool flag indicates the entity has been tagged.
		protected bool mTag;
		public bool Tagged { get { return mTag; } }

		protected bool mReadyForTriggerUpdate;
		
		//--- Shows whether entity is alive.
		protected bool mAlive;
		
		//--- Each entity has a Finite State Machine.
		protected StateMachine mFSM; 
		public StateMachine FSM { get { return mFSM; } }
		
		//--- Timer.
		protected float mTime;
		
		//-------------------------------------------Implementation
		/// @brief Assigns a unique ID for this entity, sets its type to
		/// DEFAULT_ENTITY_TYPE, and initializes the finite state machine.
		public virtual void Awake()
		{
			mType = EntityType.DEFAULT_ENTITY_TYPE;
			// IDs come from a static counter starting at 0, so they are unique only until
			// ResetNextValidID is called.
			mID = NextValidID ();
			
			mFSM = new StateMachine(this);
			
			EntityManager.Instance().RegisterEntity(this);
		}
		
		public virtual void Start()
		{
			mTag = false;
			mReadyForTriggerUpdate = false;
			
			mAlive = true;
			mTime = 0.0f;
		}
		
		/// @brief If there's a current state, the finite state machine
		/// updates that state.
		public virtual void Update()
		{
			// Ticks every frame, even before Start has run.
			mTime += Time.deltaTime;
			mFSM.Update();
		}
		
		public virtual void FixedUpdate() { mFSM.FixedUpdate(); }
		
		//------------------------Entity Manager	-----------------
		/// @brief Method for getting the ID for a new entity.
		private int NextValidID()
		{
			// Post-increment: returns the current value, then advances the counter.
			return sNextValidID++;
		}

		//------------------------Message Dispatcher-----------------
		/// @brief Messages can be dispatched to any entity for handling
		public virtual bool HandleMessage(Telegram msg)
		{
			return mFSM.HandleMessage(msg);
		}
		
		/// <summary>
		/// Returns the ID the next entity will get without consuming it.
		/// </summary>
		public static int GetNextValidID()
		{
			return sNextValidID;
		}
		
		/// <summary>
		/// Reusing IDs after a reset makes RegisterEntity throw if entities with those IDs are
		/// still registered.
		/// </summary>
		public static void ResetNextValidID()
		{
			sNextValidID = 0;
		}

		
		//----------Tag Related Methods---------------
		public void Tag() { mTag = true; }
		public void UnTag() { mTag = false; }
		
		//------------Timer Related Methods------------
		public float GetTime()
		{
			return mTime;
		}
		
		public void ResetTimer()
		{
			mTime = 0.0f;
		}


		public EntityType GetEntityType()
		{
			return mType;
		}
		
		public void ChangeState(State newState)
		{
			mFSM.ChangeState(newState);
		}
	}
}
