/*
 * Cycles a Text through one, two and three dots, changing every half second, by having a coroutine
 * restart itself after each pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThreeDots : MonoBehaviour
{
    public Text text1;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(CycleDots());
    }

    private void OnDisable()
    {
        // Ends the chain of coroutines. Start runs only once per object, so nothing here restarts
        // the dots after the object is enabled again.
        StopAllCoroutines();
    }

    IEnumerator CycleDots()
    {
        yield return new WaitForSeconds(.5f);
        text1.GetComponent<Text>().text = ".";
        yield return new WaitForSeconds(.5f);
        text1.GetComponent<Text>().text = "..";
        yield return new WaitForSeconds(.5f);
        text1.GetComponent<Text>().text = "...";
        yield return new WaitForSeconds(.5f);
        text1.GetComponent<Text>().text = ".";
        yield return new WaitForSeconds(.5f);
        text1.GetComponent<Text>().text = "..";
        yield return new WaitForSeconds(.5f);
        text1.GetComponent<Text>().text = "...";
        // Each pass lasts three seconds, and "..." stays until the new pass shows "." half a
        // second later.
        StartCoroutine(CycleDots());
    }
}
