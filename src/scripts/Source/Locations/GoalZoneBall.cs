using UnityEngine;

public class GoalZoneBall : MonoBehaviour
{
    void Awake()
    {
        gameObject.layer = 12;
    }
}
