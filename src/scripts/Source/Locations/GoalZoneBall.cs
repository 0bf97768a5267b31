/*
 * Moves its object onto the goal physics layer when woken.
 */
using UnityEngine;

public class GoalZoneBall : MonoBehaviour
{
    void Awake()
    {
        gameObject.layer = World.GOAL_PHYS_LAYER;
    }
}
