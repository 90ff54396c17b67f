using System.Collections.Generic;
using UnityEngine;

namespace LanteNo
{
	/// <summary>
	/// @brief This class implements a message dispatching service. It is an implementation
	/// of the singleton pattern.
	/// </summary>
	public class MessageDispatcher 
	{
		/// <summary>
		/// Any delay of zero or below is delivered synchronously inside DispatchMessage.
		/// </summary>
		public const double SEND_MSG_IMMEDIATELY = 0d;
		/// <summary>
		/// A const object can only be null.
		/// </summary>
		public const object NO_ADDITIONAL_INFO = null;
		public const int SENDER_ID_IRRELEVANT = -1;

		//-----------------------Constructor-Destructor
		
		//--- Constructor
		private MessageDispatcher() 
		{
			priorityQ = new List<Telegram>();
		}

		//--- Singleton
		private static MessageDispatcher instance = new MessageDispatcher();
		

		//-----------------------DATA
		
		/// @brief The message dispatcher employs a priority queue, that is used to
		/// store delayed messages until needed. The queue is a list, sorted by
		/// dispatch time when the delayed messages are dispatched.
		private List<Telegram> priorityQ;

		//-----------------------IMPLEMENTATION

		/// @brief This function utilizes the telegram to call the handling function of
		/// the given receiver.
		private void Discharge(ref BaseGameEntity pReceiver, Telegram msg)	
		{
			pReceiver.HandleMessage(msg);
		}

		/// @brief Returns a pointer to the MessageDispatcher class
		public static MessageDispatcher Instance() { return instance; }

		
		/// @brief This method is utilized for dispatching and delaying the messages.
		/// @param delay States the delay time until message execution.
		/// @param sender The message sender.
		/// @param receiver The message receiver.
		/// @param msg The message to dispatch.
		/// @param extraInfo Additonal parameters to pass to the receiver. 
		public void DispatchMessage(
			double delay, 
			int sender, 
			int receiver, 
			MessageType msg, 
			object extraInfo)
		{
			// First, ensure that the entity exists
			BaseGameEntity pReceiver = EntityManager.Instance().GetEntityFromID(receiver);
			if (pReceiver == null)
			{
				return;
			}
			
			Telegram telegram = new Telegram(0, sender, receiver, msg, extraInfo);
			
			// If there's no delay, send the message immediately
			if(delay <= SEND_MSG_IMMEDIATELY)
			{
				Discharge(ref pReceiver, telegram);
			}
			else
			{
				// Due time = Time.time + delay, e.g. 12.0 + 1.5 = 13.5 s of game time.
				telegram.DispatchTime = Time.time + delay;
				
				priorityQ.Add(telegram);
			}
		}
		
		public void DispatchMessage(
			double delay, 
			int sender, 
			int receiver, 
			MessageType msg, 
			object extraInfo,
			MessageChannel channel)
		{
			// First, ensure that the entity exists
			BaseGameEntity pReceiver = EntityManager.Instance().GetEntityFromID(receiver);
			if (pReceiver == null)
			{
				return;
			}
			
			// The channel is stored in the telegram but not used to pick the receiver; lookup is
			// still by ID on the broadcast channel.
			Telegram telegram = new Telegram(0, sender, receiver, msg, extraInfo, channel);
			
			// If there's no delay, send the message immediately
			if(delay <= SEND_MSG_IMMEDIATELY)
			{
				Discharge(ref pReceiver, telegram);
			}
			else
			{
				telegram.DispatchTime = Time.time + delay;
				
				priorityQ.Add(telegram);
			}
		}
		
		/// <summary>
		/// Sends to every broadcast entity whose type matches; the sender is skipped unless
		/// includeSender is set.
		/// </summary>
		public void DispatchMessage(double delay, int sender, EntityType receiversType, MessageType msg, object extraInfo, bool includeSender)
		{
			List<BaseGameEntity> entityList = EntityManager.Instance().GetListOfEntities();
			
			foreach(BaseGameEntity entity in entityList)
			{
				if (entity.GetEntityType() == receiversType)
				{
					if ((entity.ID == sender) && (!includeSender))
					{
						continue;
					}
					
					DispatchMessage(delay, sender, entity.ID, msg, extraInfo);
				
				}
			}
		}
		
		/// <summary>
		/// The channel chooses the recipients, but each telegram is sent on the broadcast path.
		/// </summary>
		public void DispatchMessage(double delay, int sender, MessageType msg, object extraInfo, bool includeSender, MessageChannel channel)
		{
			// Throws if the channel has never been created.
			List<BaseGameEntity> entityList = EntityManager.Instance().GetListOfEntities(channel);
			
			foreach(BaseGameEntity entity in entityList)
			{
				if ((entity.ID == sender) && (!includeSender))
				{
					continue;
				}
				
				DispatchMessage(delay, sender, entity.ID, msg, extraInfo);
			}
		}

		/// @brief Dispatches telegrams (and reorders the queue) knowing their time of dispatch.
		public void DispatchDelayedMessages()
		{
			// Run once per frame; a telegram is delivered on the first call after its due time has
			// passed.
			double currentTime = Time.time;

			// A sorted copy lets handlers queue new telegrams while this loop runs; those wait for
			// a later call.
			List<Telegram> telegramList = new List<Telegram>(priorityQ);
			
			TelegramComparer<Telegram> comparer = new TelegramComparer<Telegram>();
			
			telegramList.Sort(comparer);
			
			// Times of zero or below are never delivered here and stay queued.
			while( (telegramList.Count > 0) && ( (telegramList[0].DispatchTime < currentTime) && (telegramList[0].DispatchTime > 0.0) ) )
			{
				Telegram telegram = telegramList[0];
				
				// The receiver is looked up again at delivery, so one unregistered since sending
				// is skipped, but its telegram is still removed.
				BaseGameEntity pReceiver = EntityManager.Instance().GetEntityFromID(telegram.Receiver);
				
				if (pReceiver != null)
				{
					Discharge(ref pReceiver, telegram);
				}

				priorityQ.RemoveAll(t => ReferenceEquals(t, telegram));
				
				telegramList.RemoveAt(0);
			}
			
		}
	}
}
