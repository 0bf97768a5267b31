/*
 * Holds the ordered steps of one cutscene and caches the sibling UniqueId in Awake; uniqueId stays
 * null when the object has none.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cutscene : MonoBehaviour {
    //
    // FIELDS
    //
    public List<CutsceneStep> steps=new List<CutsceneStep>();

    private UniqueId _uniqueId;

    //
    // ACCESSORS
    //
    public UniqueId uniqueId {
        get {
            return _uniqueId;
        }
    }

    //
    // UNITY METHODS
    //
    private void Awake() {
        _uniqueId = GetComponent<UniqueId>();
    }
}
