/*
 * Awards combo and score points once, when an object leaves this trigger and all of this object's
 * children are gone. The child count taken at start sets the award: each child is one combo and
 * ten points, added to the ScoreManager on the object named GameManager. If children remain, the
 * running combo streak is reset to zero. After an award, two text meshes showing the streak and
 * its points fade in, hold for two seconds, and fade out.
 */
using UnityEngine;
using System.Collections;

public class ScoreScript : MonoBehaviour {

    /// <summary>
    /// Only the first exit that gets evaluated counts; later exits still start the coroutine but
    /// change nothing.
    /// </summary>
    private bool isTriggeredOnce = false;
    private int childCount;
    private GameObject gameManger;

    // Use this for initialization
    void Start () {
        isTriggeredOnce = false;
        // Read before any children are removed, so it sets the award size: for example, 3 children
        // give 3 combos and 30 points.
        childCount = transform.childCount;
        gameManger = GameObject.Find("GameManager");
    }
    
    // Update is called once per frame
    void Update () {
	}

    void OnTriggerExit(Collider collider) {
        StartCoroutine(ScoreUpgrage());
    }

    IEnumerator ScoreUpgrage() {
        yield return new WaitForSeconds(0.2f);
        if (!isTriggeredOnce) {
            if (transform.childCount == 0) {
                gameManger.GetComponent<ScoreManager>().totalCombos += childCount;
                gameManger.GetComponent<ScoreManager>().totalCombosAtaTime += childCount;
                gameManger.GetComponent<ScoreManager>().totalScore += childCount * 10;
                StartCoroutine(ShowScore());
            } else {
                gameManger.GetComponent<ScoreManager>().totalCombosAtaTime = 0;
            }
            isTriggeredOnce = true;
        }
    }

    IEnumerator ShowScore() {
        GameObject scoreIncrement = GameObject.Find("ScoreIncrement");
        GameObject comboIncrement = GameObject.Find("ComboIncrement");
        
        comboIncrement.GetComponent<TextMesh>().text = gameManger.GetComponent<ScoreManager>().totalCombosAtaTime + " COMBO";
        // Shows the whole streak rather than only this award: a streak of 2 plus 3 children reads
        // "5 COMBO" and "+50".
        scoreIncrement.GetComponent<TextMesh>().text = "+" + gameManger.GetComponent<ScoreManager>().totalCombosAtaTime * 10;
        // Fades in at one alpha unit per second. The loops check only the combo text, so both texts
        // must start at the same alpha.
        while (comboIncrement.GetComponent<TextMesh>().color.a < 1) {
            Vector4 currentColor = comboIncrement.GetComponent<TextMesh>().color;
            currentColor.w += Time.deltaTime;
            comboIncrement.GetComponent<TextMesh>().color = currentColor;

            currentColor = scoreIncrement.GetComponent<TextMesh>().color;
            currentColor.w += Time.deltaTime;
            scoreIncrement.GetComponent<TextMesh>().color = currentColor;
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        while (comboIncrement.GetComponent<TextMesh>().color.a > 0) {
            Vector4 currentColor = comboIncrement.GetComponent<TextMesh>().color;
            currentColor.w -= Time.deltaTime;
            comboIncrement.GetComponent<TextMesh>().color = currentColor;

            currentColor = scoreIncrement.GetComponent<TextMesh>().color;
            currentColor.w -= Time.deltaTime;
            scoreIncrement.GetComponent<TextMesh>().color = currentColor;
            yield return null;
        }
    }
}
