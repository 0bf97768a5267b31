/*
 * Stores an integer state, with constants for off and on.
 */
using UnityEngine;

public class LocalState : MonoBehaviour
{
    public const int STATE_OFF = 0;
    public const int STATE_ON = 1;

    public int state;
}
