/*
 * Repeatedly moves a UI coin from the local origin toward newPos, growing it on the way, then
 * snaps it back to the origin at 70 by 70 and flies it again. OnEnable launches a flight at once
 * when the coin starts away from the origin. Otherwise Update starts each flight after a random
 * delay between startTimeMin and startTimeMax. _readyForFlight is cleared before each coroutine
 * starts and set again only when the flight finishes, so Update cannot start a second flight while
 * one is running.
 */
using System.Collections;
using UnityEngine;

public class LevelUpCoinMover : MonoBehaviour
{
    public Vector3 newPos;
    public float startTimeMin;
    private float startTime;
    public float startTimeMax = 6;
    private float speed;
    private float scaleDelta;

    private bool _readyForFlight = true;

    private void OnEnable()
    {
        if (transform.localPosition == new Vector3(0,0,0))
        {
            _readyForFlight = true;
        }
        else
        {
            _readyForFlight = false;
            startTime = 0;
            // The int overload of Random.Range excludes its upper bound, so speed is 5 to 9. The
            // step wait, speed / 1500 seconds, is at most 6 ms, so in practice the coin takes
            // about one step per frame.
            speed = UnityEngine.Random.Range(5, 10);
            scaleDelta = 3;
            StartCoroutine(MoveRotate(this.gameObject, newPos));
        }
    }

    /// <summary>
    /// _readyForFlight is set again when a flight ends, so the coin loops forever while enabled.
    /// </summary>
    private void Update()
    {
        if (_readyForFlight == true)
        {
            _readyForFlight = false;
            startTime = UnityEngine.Random.Range(startTimeMin, startTimeMax);
            speed = UnityEngine.Random.Range(5, 10);
            scaleDelta = 3;
            StartCoroutine(MoveRotate(this.gameObject, newPos));
        }
    }

    private IEnumerator MoveRotate(GameObject go, Vector3 pos)
    {
        yield return new WaitForSeconds(startTime);
        // The offset is fixed once, so each step covers 1/30 of it and the coin arrives after
        // about 30 steps. The size grows by 3 per axis on each step, about 90 in all.
        float xDifPos = go.transform.localPosition.x - pos.x;
        float yDifPos = go.transform.localPosition.y - pos.y;
        while (!(go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
               go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f))
        {
            yield return new WaitForSeconds(speed / 1500f);
            go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 30f,
                go.transform.localPosition.y - yDifPos / 30f, go.transform.localPosition.z);
            RectTransform rectTransform = go.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x + scaleDelta, rectTransform.sizeDelta.y + scaleDelta);
        }

        // Returning to the origin and the 70 by 70 size restores the resting state, and setting
        // the flag lets Update schedule the next flight.
        go.transform.localPosition = new Vector3(0,0,0);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
        _readyForFlight = true;
    }
}
