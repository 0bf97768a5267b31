using UnityEngine;

public class WaterValveLogic : MonoBehaviour
{
	public WaterValveWB[]	valves;
	public int[]			valveOrder;		// The order the valves need to be turned in
	public string			sceneName;		// Scene the flag is set in (the valves stop turning once it is set)
	public string			sceneFlagName;
	public Cutscene			solvedCutscene;

	private int				_turnCount;

	//
	//Unity Functions
	//
	private void Start()
	{
		for(int i = 0; i < valves.Length; i++)
		{
			valves[i].WaterValveTurnedEvent += OnWaterValveTurned;
		}
	}

	//Counts the valves turned in order, a wrong one starts over
	private void OnWaterValveTurned(WaterValveWB waterValve)
	{
		if(Game.Session.Player.IsSceneFlagSet(sceneName, sceneFlagName)) return;

		int valveIndex = System.Array.IndexOf(valves, waterValve);
		if(valveIndex == valveOrder[_turnCount]) _turnCount++;
		else _turnCount = (valveIndex == valveOrder[0]) ? 1 : 0;

		if(_turnCount >= valveOrder.Length || Game.Session.World.current.worldDebug.instantPuzzles)
		{
			Game.Session.Player.SetSceneFlag(sceneName, sceneFlagName);

			if(solvedCutscene != null) Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		}
	}

	//
	//Destructor
	//
	private void OnDestroy()
	{
		for(int i = 0; i < valves.Length; i++)
		{
			valves[i].WaterValveTurnedEvent -= OnWaterValveTurned;
		}
	}
}
