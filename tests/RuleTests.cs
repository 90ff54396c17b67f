/*
 * Exercises the LanteNo entity, telegram and state-machine layer and several game rules: telegram
 * equality and sorting, ranking descriptor order, singleton survival, label localisation, road
 * tile layout and pooling, the car purchase popup and the rate-me popup. The LanteNo test steps
 * frames by hand, while the rest load the scene and drive it with commands.
 */
using System.Collections.Generic;
using System.Linq;
using LanteNo;
using UnityEngine;
using Xunit;

public class RuleTests : SceneTest
{
	/// <summary>
	/// Records the ExtraInfo of each telegram it receives, then leaves handling to the base entity.
	/// </summary>
	public class Probe : BaseGameEntity
	{
		public readonly List<string> got = new List<string>();
		public override bool HandleMessage(Telegram msg)
		{
			got.Add((string)msg.ExtraInfo);
			return base.HandleMessage(msg);
		}
	}

	/// <summary>
	/// Logs enter, execute, exit and message calls; handles sets what OnMessage returns.
	/// </summary>
	class Recorder : State
	{
		public readonly List<string> log = new List<string>();
		public bool handles;
		public override void Enter(BaseGameEntity entity) { log.Add("enter"); }
		public override void Execute(BaseGameEntity entity) { log.Add("execute"); }
		public override void ExecuteInFixedUpdate(BaseGameEntity entity) { }
		public override void Exit(BaseGameEntity entity) { log.Add("exit"); }
		public override bool OnMessage(BaseGameEntity entity, Telegram message) { log.Add("message"); return handles; }
	}

	[Fact]
	public void LanteNoEntitiesTelegramsAndStates()
	{
		// Clears entities registered by earlier tests so IDs and channels start empty.
		EntityManager.Instance().Reset();
		Probe a = LanteNoExample.Spawn<Probe>("A"), b = LanteNoExample.Spawn<Probe>("B");
		Assert.NotEqual(a.ID, b.ID);
		Assert.Same(b, EntityManager.Instance().GetEntityFromID(b.ID));
		var dispatcher = MessageDispatcher.Instance();
		dispatcher.DispatchMessage(0, a.ID, b.ID, MessageType.NO_MESSAGE, "now");
		dispatcher.DispatchMessage(0.1, a.ID, b.ID, MessageType.NO_MESSAGE, "later");
		// A zero-delay telegram arrives on the first frame, while the 0.1 second one needs several
		// more.
		LanteNoExample.Frame();
		Assert.Equal(new[] { "now" }, b.got);
		for (int i = 0; i < 6; i++) LanteNoExample.Frame();
		Assert.Equal(new[] { "now", "later" }, b.got);
		Assert.InRange(a.GetTime(), 0.1f, 0.2f);
		// With false, the type broadcast reaches b but not the sender a, as the asserts below
		// show; with true at the later dispatch, a also receives it.
		dispatcher.DispatchMessage(0, a.ID, EntityType.DEFAULT_ENTITY_TYPE, MessageType.NO_MESSAGE, "type", false);
		EntityManager.Instance().RegisterEntity(MessageChannel.ENEMIES_CHANNEL, a);
		dispatcher.DispatchMessage(0, b.ID, MessageType.NO_MESSAGE, "channel", false, MessageChannel.ENEMIES_CHANNEL);
		Assert.Equal(new[] { "channel" }, a.got);
		Assert.Equal("type", b.got.Last());
		dispatcher.DispatchMessage(0.1, a.ID, EntityType.DEFAULT_ENTITY_TYPE, MessageType.NO_MESSAGE, "both", true);
		dispatcher.DispatchMessage(0.1, b.ID, a.ID, MessageType.NO_MESSAGE, "channel later", MessageChannel.ENEMIES_CHANNEL);
		dispatcher.DispatchMessage(0.1, a.ID, b.ID, MessageType.NO_MESSAGE, "channel later", MessageChannel.ENEMIES_CHANNEL);
		for (int i = 0; i < 7; i++) LanteNoExample.Frame();
		// Skip drops the messages from the first round (one for a, three for b); sorting ignores
		// the delivery order of telegrams sent at the same time.
		Assert.Equal(new[] { "both", "channel later" }, a.got.Skip(1).OrderBy(s => s));
		Assert.Equal(new[] { "both", "channel later" }, b.got.Skip(3).OrderBy(s => s));

		Recorder first = new Recorder(), global = new Recorder { handles = true };
		var fillBar = new StateCarMiniGameFillBar();
		a.FSM.GlobalState = global;
		a.ChangeState(first);
		// After these two changes, first is the previous state, so reverting enters it again; that
		// gives its log enter, exit, enter, then execute on the next frame.
		a.ChangeState(fillBar);
		Assert.True(a.FSM.WasInState(first) && a.FSM.IsInState(typeof(StateCarMiniGameFillBar)));
		a.FSM.RevertToPreviousState();
		LanteNoExample.Frame();
		Assert.Equal(new[] { "enter", "exit", "enter", "execute" }, first.log);
		// The global state was set after the earlier frames, so it has run exactly once.
		Assert.Equal(new[] { "execute" }, global.log);
		// The current state doesn't handle the message, so the global one does and returns true.
		Assert.True(a.HandleMessage(new Telegram()));
		Assert.Equal(new[] { "execute", "message" }, global.log);

		b.ChangeState(fillBar);
		Input.mouseButton = true;
		for (int i = 0; i < 20; i++) LanteNoExample.Frame();
		// Twenty frames with the button held leave the bar between 190 and 230 and unfinished;
		// releasing finishes it.
		Assert.InRange((float)Host.Field(fillBar, "fillValue"), 190, 230);
		Assert.False((bool)Host.Field(fillBar, "finished"));
		Input.mouseButton = false;
		LanteNoExample.Frame();
		Assert.True((bool)Host.Field(fillBar, "finished"));
		var full = new StateCarMiniGameFillBar();
		b.ChangeState(full);
		Input.mouseButton = true;
		// Holding for 60 frames stops at 1000 and finishes without a release.
		for (int i = 0; i < 60; i++) LanteNoExample.Frame();
		Assert.Equal(1000f, Host.Field(full, "fillValue"));
		Assert.True((bool)Host.Field(full, "finished"));
	}

	[Fact]
	public void TelegramsWithinAQuarterSecondAreEqualAndOrderedByTime()
	{
		// 1.0 and 1.2 are 0.2 apart with the same sender, receiver and type, so they compare equal
		// and neither is less; a different receiver or a full second apart makes them unequal.
		Telegram early = new Telegram(1.0, 1, 2, MessageType.NO_MESSAGE, null), near = new Telegram(1.2, 1, 2, MessageType.NO_MESSAGE, null);
		Telegram late = new Telegram(2.0, 1, 2, MessageType.NO_MESSAGE, null), other = new Telegram(1.0, 1, 3, MessageType.NO_MESSAGE, null);
		Assert.True(early == near && !(early < near) && !(near > early));
		Assert.True(early != other && early != late && early < late && late > early);
		Telegram none = null;
		Assert.True(none == null && early != null && none != early && !early.Equals(null));
		var list = new List<Telegram> { late, early };
		// The comparer puts the earlier telegram first.
		list.Sort(new TelegramComparer<Telegram>());
		Assert.Equal(new[] { early, late }, list);
	}

	[Fact]
	public void RankingDescriptorsSortByScoreDescending()
	{
		var list = new[] { 1, 5, 3 }.Select(s => new RankingDescriptor { score = s }).ToList();
		// CompareTo sorts higher scores first, puts any descriptor ahead of null, and Equals
		// ignores the name.
		list.Sort();
		Assert.Equal(new[] { 5, 3, 1 }, list.Select(d => d.score));
		Assert.Equal(1, list[0].CompareTo(null));
		Assert.True(list[0].Equals(new RankingDescriptor { score = 5, name = "other" }));
	}

	[Fact]
	public void ASingletonKeepsItsFirstInstance()
	{
		Load();
		var popup = MessagePopup.Instance;
		var copy = (GameObject)Object.Instantiate(popup.gameObject);
		Do("wait 0.02");
		// Unity's == reports the destroyed duplicate as null one frame after it is made.
		Assert.True(copy == null);
		Assert.Same(popup, MessagePopup.Instance);
	}

	[Fact]
	public void OnlyLabelsNamedFromDynAreLocalised()
	{
		Load();
		Get<tk2dTextMesh>("LastScore").name = "x_dyn_play";
		// Only names that begin with _dyn_ are translated, so x_dyn_play keeps its score text.
		Get<tk2dTextMesh>("BestScore").name = "_dyn_pl_dyn_ay";
		StringTable.ReplaceTexts();
		Assert.Contains("x_dyn_play: 0 | _dyn_best: Récord | _dyn_pl_dyn_ay: Jugar", Host.Shown());
	}

	[Fact]
	public void MirroredTilesAreOffsetAndTheInitialTileReturnsFirst()
	{
		Load();
		var road = RoadTileManager.Instance;
		// The mirrored tile sits at x 42 with scale -1 and the plain one at 0, so every first
		// child lands at world x 21.
		Assert.Contains(road.onUseRoadtileList, t => t.transform.localScale.x == -1 && t.transform.position.x == 42);
		Assert.Contains(road.onUseRoadtileList, t => t.transform.localScale.x == 1 && t.transform.position.x == 0);
		Assert.All(road.onUseRoadtileList, t => Assert.Equal(21, t.transform.GetChild(0).position.x));
		Race("wait 8");
		Fall();
		Do("click Play");
		var pool = (List<Tile>)Host.Field(road, "tileList");
		Assert.Equal("000InitialTile", road.onUseRoadtileList[0].name);
		Assert.DoesNotContain(pool, t => t.name == "000InitialTile");
		// After a replay the initial tile leads the road and is out of the pool; 14 distinct tiles
		// across both lists means none were lost or duplicated.
		Assert.Equal(14, pool.Concat(road.onUseRoadtileList).Distinct().Count());
	}

	[Fact]
	public void BuyingWithoutCoinsOrSayingNoOwnsNothing()
	{
		Load();
		// PopupButton1 dismisses the offer, while PopupButton2 without coins leads to the Not
		// enough coins title; the Truck flag stays 0 either way.
		Do("click CarButton(Clone) 2", "wait 0.5", "click PopupButton1");
		Assert.DoesNotContain("Title", Do("wait 0.5"));
		Do("click CarButton(Clone) 2", "wait 0.5", "click PopupButton2");
		Assert.Contains("Title: Not enough coins", Do("wait 1"));
		Assert.DoesNotContain("Title", Do("click PopupButton1", "wait 0.5"));
		Assert.Equal(0, PlayerPrefs.GetInt("Truck"));
	}

	[Fact]
	public void RateMeNoNeverAndEscapeClose()
	{
		Load("RateMePopupDisplayedTimes=2");
		RateMePopup.Instance.Show();
		// At this display count the Never option is absent; each later show in the loop has it.
		Assert.DoesNotContain("_dyn_never", Do("wait 0.5"));
		// A one-star rating followed by Yes opens no URL.
		Do("click Star 1", "click Yes");
		Assert.DoesNotContain("Open URL", output.ToString());
		foreach (var close in new[] { "press escape", "click No", "click Never" })
		{
			// The flag is set again before each show so every close path gets a popup to dismiss.
			PlayerPrefs.SetInt("ShouldShowRateMePopup", 1);
			RateMePopup.Instance.Show();
			Assert.Contains("_dyn_never: Nunca", Do("wait 0.5"));
			Assert.DoesNotContain("_dyn_rate_title", Do(close, "wait 0.5"));
		}
		Assert.Equal(0, PlayerPrefs.GetInt("ShouldShowRateMePopup"));
	}
}
