// The LanteNo library's short example: an entity class of its own, a state change into the fill-bar state
// with the mouse held, an immediate and a delayed telegram, a broadcast to a type and to a channel.
using System;
using LanteNo;
using UnityEngine;
using Object = UnityEngine.Object;

public static class LanteNoExample
{
	/// <summary>An entity that prints each telegram it gets.</summary>
	public class Racer : BaseGameEntity
	{
		public override bool HandleMessage(Telegram msg)
		{
			Console.WriteLine(string.Format("  {0} #{1} got \"{2}\" from #{3} at {4:0.00} s", name, ID, msg.ExtraInfo, msg.Sender, Time.time));
			return base.HandleMessage(msg);
		}
	}

	/// <summary>One frame, with the delayed telegrams that are due delivered.</summary>
	public static void Frame()
	{
		Engine.Frame();
		MessageDispatcher.Instance().DispatchDelayedMessages();
	}

	/// <summary>Instantiates an entity of the given class into the scene, under its own name.</summary>
	public static T Spawn<T>(string name) where T : BaseGameEntity
	{
		var prefab = new GameObject(name);
		prefab.AddComponent<T>();
		var racer = ((GameObject)Object.Instantiate(prefab)).GetComponent<T>();
		racer.name = name;
		return racer;
	}

	public static void Run()
	{
		var red = Spawn<Racer>("Red");
		var blue = Spawn<Racer>("Blue");
		Frame();
		Console.WriteLine("entities: " + red.name + " #" + red.ID + ", " + blue.name + " #" + blue.ID + "; #" + blue.ID + " is " + EntityManager.Instance().GetEntityFromID(blue.ID).name);

		var fillBar = new StateCarMiniGameFillBar();
		red.ChangeState(fillBar);
		Console.WriteLine("Red's state: " + red.FSM.CurrentState.GetType().Name);
		Input.mouseButton = true;
		for (int i = 0; i < 20; i++) Frame();
		Console.WriteLine("held 0.4 s: fill " + Host.Field(fillBar, "fillValue") + ", finished " + Host.Field(fillBar, "finished"));
		Input.mouseButton = false;
		Frame();
		Console.WriteLine("released: finished " + Host.Field(fillBar, "finished"));

		var dispatcher = MessageDispatcher.Instance();
		Console.WriteLine("immediate telegram:");
		dispatcher.DispatchMessage(MessageDispatcher.SEND_MSG_IMMEDIATELY, red.ID, blue.ID, MessageType.NO_MESSAGE, "hello now");
		Console.WriteLine("delayed telegram, 0.5 s:");
		dispatcher.DispatchMessage(0.5, red.ID, blue.ID, MessageType.NO_MESSAGE, "hello later");
		for (int i = 0; i < 30; i++) Frame();
		Console.WriteLine("to every entity of the default type:");
		dispatcher.DispatchMessage(MessageDispatcher.SEND_MSG_IMMEDIATELY, red.ID, EntityType.DEFAULT_ENTITY_TYPE, MessageType.NO_MESSAGE, "to all racers", true);
		Console.WriteLine("to the enemies channel:");
		EntityManager.Instance().RegisterEntity(MessageChannel.ENEMIES_CHANNEL, blue);
		dispatcher.DispatchMessage(MessageDispatcher.SEND_MSG_IMMEDIATELY, red.ID, MessageType.NO_MESSAGE, "to enemies", false, MessageChannel.ENEMIES_CHANNEL);
		Engine.Quit();
	}
}
