using UnityEngine;

// Container under the World holding the scene's objects, the player and its followers
public class WorldObjects : MonoBehaviour
{
}
