/*
 * Destroys its whole GameObject in Start unless the condition list is met; the check runs once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExistConditions : MonoBehaviour {
    //
    // FIELDS
    //
    public List<GameCondition> conditions=new List<GameCondition>();

    //
    // UNITY METHODS
    //
    private void Start() {
        if (!Game.Session.Logic.IsConditionListMet(conditions)) {
			Destroy(gameObject);
		}
    }
}
