using System;

using UnityEngine;

namespace LanteNo
{
	public class Telegram 
	{
		/// <summary>
		/// Telegrams due within this many seconds of each other count as equal if sender, receiver
		/// and message also match.
		/// </summary>
		private const double smallestDelay = 0.25;
		
		/// @brief Entity that dispatches the message.
		private int sender;
		public int Sender
		{
			get { return sender; }
			set { sender = value; }
		}
		
		/// @brief BaseGameEntity instance where the message will be sent.
		private int receiver;
		public int Receiver
		{
			get { return receiver; }
			set { receiver = value; }
		}
		
		/// @brief Holds the message.
		private MessageType message;
		public MessageType Message
		{
			get { return message; }
			set { message = value; }
		}

		/// @brief Holds the dispatch time.	
		private double dispatchTime;
		public double DispatchTime
		{
			get { return dispatchTime; }
			set { dispatchTime = value; }
		}

		/// @brief Stores additional optional informaton to be sent to the receiver.
		private object extraInfo;
		public object ExtraInfo
		{
			get { return extraInfo; }
			set { extraInfo = value; }
		}
		
		private MessageChannel channel;

		//-----------------------Constructor-Destructor
		
		/// @brief Constructor method receives all the required information needed to store.
		public Telegram(
			double pDispatchTime, 
			int pSender, 
			int pReceiver, 
			MessageType pMessage,
			object pExtraInfo)
		{
			sender = pSender;
			receiver = pReceiver;
			message = pMessage;
			dispatchTime = pDispatchTime;
			extraInfo = pExtraInfo;
			channel = MessageChannel.BROADCAST_CHANNEL;
		}
		
		public Telegram(
			double pDispatchTime, 
			int pSender, 
			int pReceiver, 
			MessageType pMessage,
			object pExtraInfo,
			MessageChannel pChannel)
		{
			sender = pSender;
			receiver = pReceiver;
			message = pMessage;
			dispatchTime = pDispatchTime;
			extraInfo = pExtraInfo;
			channel = pChannel;
		}

		/// @brief Hardcoded constructor.
		public Telegram()
		{
			dispatchTime = -1;
			sender = -1;
			receiver = -1;
			message = MessageType.NO_MESSAGE;
			extraInfo = null;
			channel = MessageChannel.BROADCAST_CHANNEL;
		}

		//------------------------Overrides--------
		public override bool Equals(object pMsg)
		{
			// The cast throws for a non-Telegram argument; a null argument is not equal.
			Telegram other = (Telegram)pMsg;
			if (ReferenceEquals(other, null)) return false;
			
			return (Math.Abs(this.DispatchTime - other.DispatchTime) < smallestDelay) && 
				    this.Sender == other.Sender && this.Receiver == other.Receiver && this.Message == other.Message;
		}
		
		/// <summary>
		/// Hash is per reference, so two Equals-equal telegrams can hash differently; unsafe as a
		/// hashed key.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		
		public static bool operator ==(Telegram msg1, Telegram msg2)
		{
			if (ReferenceEquals(msg1, null)) return ReferenceEquals(msg2, null);
			return msg1.Equals(msg2);
		}			
		
		public static bool operator !=(Telegram msg1, Telegram msg2)
		{
			return !(msg1 == msg2);
		}
		
		/// <summary>
		/// Near-equal telegrams are neither less nor greater, so this ordering is not strict across
		/// the 0.25 s window.
		/// </summary>
		public static bool operator <(Telegram msg1, Telegram msg2)
		{
			if (msg1 == msg2)
			{
				return false;
			}
			
			return msg1.DispatchTime < msg2.DispatchTime;
		}
		
		public static bool operator >(Telegram msg1, Telegram msg2)
		{
			if (msg1 == msg2)
			{
				return false;
			}
			
			return msg1.DispatchTime > msg2.DispatchTime;
		}
	};

}
