/*
 * Mini-game state where holding the mouse fills a bar at increasing speed. Reaching the cap, or
 * releasing after any fill, ends it.
 */
using UnityEngine;
using LanteNo;

public class StateCarMiniGameFillBar : State
{
	private float speed;
	private float fillValue;
	private bool finished;

	[SerializeField]
	private float BAR_ACCELERATION = 2500f;
	private float fillTargetMax = 800;
	private float fillTargetMin = 700;
	private float maxFill = 1000;
	
	public override void Enter(BaseGameEntity entity)
	{

	}

	public override void Execute(BaseGameEntity entity)
	{
		if(!finished)
		{
			if(Input.GetMouseButton(0))
			{
				// Speed rises linearly, so from rest the fill grows by about 1250·t² and reaches
				// 1000 after roughly 0.9 s of holding.
				speed += BAR_ACCELERATION * Time.deltaTime;
				fillValue+= speed * Time.deltaTime;
				
				if(fillValue >= maxFill)
				{
					fillValue = maxFill;
					finished = true;
				}
			}
			else
			{
				if(fillValue > 0)
					finished = true;
			}
		}
	}

	public override void ExecuteInFixedUpdate(BaseGameEntity entity)
	{

	}

	public override bool OnMessage(BaseGameEntity entity, Telegram message)
	{
		return false;
	}

	public override void Exit(BaseGameEntity entity)
	{
	}

}
