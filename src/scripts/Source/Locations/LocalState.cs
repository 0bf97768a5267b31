using UnityEngine;

public class LocalState : MonoBehaviour
{
    public int state;
}
