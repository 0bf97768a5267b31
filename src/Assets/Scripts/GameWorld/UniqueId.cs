/*
 * Attaches a public string field, uId, to a game object.
 */
using UnityEngine;

public class UniqueId : MonoBehaviour {
	public string uId;
}
