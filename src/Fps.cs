using UnityEngine;

public class Fps : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		gameObject.GetComponent<GUIText>().text=(1.0F/Time.deltaTime).ToString("#.00");
	}
}
