using System.Collections.Generic;

namespace LanteNo
{
	/// <summary>
	/// @brief Keeps track of the registered entities, grouped by message channel.
	/// </summary>
	public class EntityManager 
	{
		//--------------------------------Constructor-Destructor
		
		//--- Singleton
		private static EntityManager sInstance = new EntityManager();
		public static EntityManager Instance() { return sInstance; }
		
		//--------------------------------DATA
		private Dictionary <MessageChannel, Dictionary<int, BaseGameEntity> > mEntityMap = new Dictionary<MessageChannel, Dictionary<int, BaseGameEntity> >();
		
		//-------------------------------IMPLEMENTATION
		
		/// @brief Registers a new BaseGameEntity instance handler to be ready
		/// to receive Messages.
		public void RegisterEntity(BaseGameEntity newEntity)				
		{
			// Every entity sits on the broadcast channel; other channels are extra memberships.
			RegisterEntity(MessageChannel.BROADCAST_CHANNEL, newEntity);
		} 
		
		public void RegisterEntity(MessageChannel channel, BaseGameEntity newEntity)
		{
			if (!mEntityMap.ContainsKey(channel))
			{
				mEntityMap.Add(channel, new Dictionary<int, BaseGameEntity>());
			}
			
			// Dictionary.Add throws if this ID is already on the channel.
			mEntityMap[channel].Add(newEntity.ID, newEntity);	
		}
		
		/// @brief Given an ID it returns its proper Entity handler.
		public BaseGameEntity GetEntityFromID(int id)				
		{ 
			if (mEntityMap[MessageChannel.BROADCAST_CHANNEL].ContainsKey(id))
			{
				return mEntityMap[MessageChannel.BROADCAST_CHANNEL][id];
			}
			
			return null;	
		} 
		
		/// @brief Removes a BaseGameEntity instance handler
		public void UnregisterEntity(BaseGameEntity pEntity)		
		{
			// Removes the entity from every channel, broadcast included.
			foreach(Dictionary<int, BaseGameEntity> it in mEntityMap.Values)
			{
				if (it.ContainsKey(pEntity.ID))
				{
					it.Remove(pEntity.ID);
				}
			}
		}
		
		public void UnregisterEntity(MessageChannel channel, BaseGameEntity pEntity)		
		{
			// Throws if the channel was never created.
			if (mEntityMap[channel].ContainsKey(pEntity.ID))
			{
				mEntityMap[channel].Remove(pEntity.ID);
			}
		}
		
		/// @brief Removes all entities' references. 
		public void Reset()											
		{ 
			mEntityMap.Clear(); 
		}
		
		public void Reset(MessageChannel channel)											
		{ 
			if (mEntityMap.ContainsKey(channel))
			{
				mEntityMap[channel].Clear();
			}
		}

		/// @brief Returns all entities.
		public List<BaseGameEntity> GetListOfEntities() 
		{
			// A copy, so callers may change registrations while iterating over it.
			return new List<BaseGameEntity>(mEntityMap[MessageChannel.BROADCAST_CHANNEL].Values);
		}
		
		public List<BaseGameEntity> GetListOfEntities(MessageChannel channel) 
		{
			return new List<BaseGameEntity>(mEntityMap[channel].Values);
		}
	};
}
