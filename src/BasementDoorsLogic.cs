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
        // Entries without the required item are ignored and keep the current progress.
        if (Game.Session.Player.GetInventoryItemCount(requiredItemDefinition) == 0)
            return;

        // The flag holds the index of the last correct step, and -1 means reset. So value is the
        // step being checked now. For example, flag -1 gives value 0.
        int value = Game.Session.Player.GetGlobalFlag(globalFlag) + 1;
        // doorOrder holds 1-based positions in doors. For example, doorOrder {3,1,2} means
        // doors[2] must be entered first.
        if ((doors.IndexOf(building) + 1) == doorOrder[value])
        {
            // Last step: the flag is reset, and only this building is pointed at the puzzle scene.
            // Its enter event fires before the animation, so the new destination is used once that
            // ends.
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
