/*
 * Polls each frame until the current world reports its poly nav map built, then destroys the
 * assigned collider once; the flag stops further checks.
 */
using UnityEngine;

public class ComponentRemover : MonoBehaviour {
    public Collider2D removeCollider;

    private bool _colliderRemoved;

    private void Start() {

    }

    private void Update() {
        if (!_colliderRemoved && Game.Session.World.current.polyNavMapBuilt) {
            _colliderRemoved = true;

            if (removeCollider != null) {
                Destroy(removeCollider);
                removeCollider = null;
            }
        }
    }
}
