/*
 * Marks a diggable area with conditions, hole options and an item definition; Dig only raises
 * DigZoneDugEvent with this zone and leaves the response to subscribers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// RequireComponent guarantees the UniqueId that Awake caches.
/// </summary>
[RequireComponent(typeof(UniqueId))]
public class DigZone : MonoBehaviour {
    //
    // DELEGATES
    //
    public delegate void DigZoneDelegate(DigZone digZone);

    //
    // FIELDS
    //
    public List<GameCondition> conditions=new List<GameCondition>();
    public bool noDigHole;
    public DigHoleWB altDigHolePrefab;
    public ItemDefinition itemDefinition;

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
    // EVENTS
    //
    public event DigZoneDelegate DigZoneDugEvent;

    //
    // METHODS
    //
    private void Awake() {
        _uniqueId = GetComponent<UniqueId>();

        // Moved onto World.CONTROL_PHYS_LAYER whatever layer the prefab was given.
        gameObject.layer = World.CONTROL_PHYS_LAYER;
    }

    public void Dig() {
        // With no subscribers, Dig does nothing.
        if (DigZoneDugEvent != null) {
            DigZoneDugEvent(this);
        }
    }
}
