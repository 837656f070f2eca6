/*
 * On the King's entry, tells the main camera Coin and destroys itself.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour {

	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.CompareTag("King")) {
			Camera.main.SendMessage("Coin",SendMessageOptions.RequireReceiver);
			Destroy(gameObject);
		}
	}
}
