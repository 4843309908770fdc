/*
 * Animates a waiting message on this object's TextMeshPro text, adding one dot per second up to
 * three and then starting over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class WaitingTurn : MonoBehaviour
{   
    private TextMeshProUGUI text;

    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();

        StartCoroutine(waitingAnim());
    }

    IEnumerator waitingAnim()
    {
        text.SetText("Waiting For Your Turn");
        yield return new WaitForSeconds(1f);
        text.SetText("Waiting For Your Turn .");
        yield return new WaitForSeconds(1f);
        text.SetText("Waiting For Your Turn . .");
        yield return new WaitForSeconds(1f);
        text.SetText("Waiting For Your Turn . . .");
        yield return new WaitForSeconds(1f);
        // Loops by starting a fresh coroutine each cycle.
        StartCoroutine(waitingAnim());
    }
}
