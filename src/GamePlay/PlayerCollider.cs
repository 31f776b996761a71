/*
 * Forwards the player's physics collision and trigger events to the GameController set in the
 * inspector.
 */
using UnityEngine;

namespace GamePlay {
    public class PlayerCollider : MonoBehaviour {
        [SerializeField]
        private GameController _gameCTRL;

        private void 
        OnCollisionEnter(Collision collision) {
            _gameCTRL.PlayerOnCollisionEnter(collision);
        }

        private void 
        OnTriggerEnter(Collider other) {
            _gameCTRL.PlayerOnTriggerEnter(other);
        }
    }
}
