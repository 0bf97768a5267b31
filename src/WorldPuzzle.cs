using UnityEngine;

public class BasementDoorsLogic : MonoBehaviour
{
    public System.Collections.Generic.List<BuildingWB> doors; // Ordered buildings the player needs to enter
    public Waypoint waypoint; // Waypoint to be entered to reset the puzzle
    public int[] doorOrder; // The order the building need to be entered in
    public string sceneName; // Name of the scene the buildings goes to
    public string targetName; // Name of the target defined in the building's scene itself this puzzle is found in
    public string globalFlag; // The global flag that will be set during the puzzle state
    public ItemDefinition requiredItemDefinition; // Item definition that is required to initiate the puzzle      

    private void Start()
    {
        for (int i = 0; i < doors.Count; i++)
            doors[i].BuildingEnterEvent += OnDoorEnter;

        waypoint.WaypointEnterEvent += OnWaypointEnter;
    }

    private void OnDoorEnter(BuildingWB building)
    {
        if (Game.Session.Player.GetInventoryItemCount(requiredItemDefinition) == 0)
            return;

        int value = Game.Session.Player.GetGlobalFlag(globalFlag) + 1;
        if ((doors.IndexOf(building) + 1) == doorOrder[value])
        {
            if (value == (doorOrder.Length - 1))
            {
                Game.Session.Player.SetGlobalFlag(globalFlag, -1);

                building.destinationSceneName = sceneName;
                building.destinationTargetName = targetName;
            }
            else
                Game.Session.Player.SetGlobalFlag(globalFlag, value);
        }
        else
            Game.Session.Player.SetGlobalFlag(globalFlag, -1);
    }

    private void OnWaypointEnter(Waypoint waypoint)
    {
        Game.Session.Player.SetGlobalFlag(globalFlag, -1);
    }

    private void OnDestroy()
    {
        for (int i = 0; i < doors.Count; i++)
            doors[i].BuildingEnterEvent -= OnDoorEnter;

        waypoint.WaypointEnterEvent -= OnWaypointEnter;
    }
}

public class BlinkOrbPedestalsLogic : MonoBehaviour
{
    public BlinkOrbPedestalWB[] orbPedestals; // Ordered orb pedestals the player needs to cycle through
    public int[] blinkOrder; // The order the orb pedestals need to blink
    public float blinkDelay; // Time in between blinks
    public float cycleDelay; // Time in between cycles
    public string startGlobalFlag; // The global flag that will be set to start the puzzle
    public string endGlobalFlag; // The global flag that will be set at the end of the puzzle

    private bool _blinkOrbs;
    private int _blinkCount;
    private bool _inCycleDelay;
    private float _blinkTimestamp;

    private void Start()
    {
        for (int i = 0; i < orbPedestals.Length; i++)
            orbPedestals[i].OrbChangedEvent += OnOrbChanged;

        Refresh();
    }

    private void Update()
    {
        if (!_blinkOrbs)
            return;

        float curDelay = _inCycleDelay ? cycleDelay : blinkDelay;
        if ((Game.Session.Lifetime(true) - _blinkTimestamp) >= curDelay)
        {
            if (_inCycleDelay)
            {
                _blinkCount = 0;
                _blinkTimestamp = Game.Session.Lifetime(true);
                _inCycleDelay = false;
            }
            else
            {
                orbPedestals[blinkOrder[_blinkCount]].Blink();
                _blinkCount++;
                _blinkTimestamp = Game.Session.Lifetime(true);
                if (_blinkCount >= blinkOrder.Length)
                    _inCycleDelay = true;
            }

            if (Game.Session.Player.GetGlobalFlag(endGlobalFlag) != -1)
                _blinkOrbs = false;
        }
    }

    private void Refresh()
    {
        if (Game.Session.Player.GetGlobalFlag(startGlobalFlag) == -1 || Game.Session.Player.GetGlobalFlag(endGlobalFlag) != -1)
            return;

        _blinkOrbs = true;
        _blinkTimestamp = Game.Session.Lifetime(true);
    }

    private void OnOrbChanged(BlinkOrbPedestalWB blinkOrbPedestal)
    {
        bool complete = false;
        for (int i = 0; i < orbPedestals.Length; i++)
        {
            if (orbPedestals[i].worldObject.playerData.state == 0)
                complete = true;
        }

        if (!complete)
        {
            Game.Session.Player.SetGlobalFlag(startGlobalFlag, 0);
            Refresh();
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < orbPedestals.Length; i++)
            orbPedestals[i].OrbChangedEvent -= OnOrbChanged;
    }
}
