/*
 * Holds run score and combo counters, zeroed by RestartGame, and mirrors two of them to text
 * meshes every physics step.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {

	internal int totalScore;
	internal int totalCombos;
	internal int totalCombosAtaTime;
	public TextMesh combos;
	public TextMesh score;
	// Use this for initialization
	void Start () {
		totalScore=0;
		totalCombos=0;
		totalCombosAtaTime=0;
	}
	
	void FixedUpdate () {
		combos.text=totalCombosAtaTime.ToString();
		score.text=totalScore.ToString();
	}
}
