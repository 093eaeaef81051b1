/*
 * Pulses the colour of the attached Image, or of the SpriteRenderer when there is no Image,
 * between startColor and targetColor. Speed and range are picked at random in Start. Optionally it
 * also slides the object downward and wraps it back to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using GameSparks.Core;

public class Effect : MonoBehaviour
{
    public float speedMin = 0.5f;
    public float speedMax = 1.5f;
    public float waitDurationMin = 0.5f;
    public float waitDurationMax = 1.5f;
    public Color targetColor = Color.white;
    public Color startColor = new Color(1f, 1f, 1f, 0f);

    private float speed;
    private float waitDuration;
    private Color lerpedColor;

    public bool Slide;

    void Start()
    {
        speed = Random.Range(speedMin, speedMax);
        waitDuration = Random.Range(waitDurationMin, waitDurationMax);
    }

    void Update()
    {
        // PingPong bounces Time.time * speed between 0 and waitDuration, and Color.Lerp clamps t
        // above 1. With waitDuration 1.5, targetColor is held for part of each cycle.
        lerpedColor = Color.Lerp(startColor, targetColor, Mathf.PingPong(Time.time * speed, waitDuration)); // waitDuration = lerp postion limit

        if (GetComponent<Image>() != null)
            GetComponent<Image>().color = lerpedColor;
        else
            GetComponent<SpriteRenderer>().color = lerpedColor;

        if (Slide)
        {
            transform.Translate(new Vector3(0, -1, 0) * Time.deltaTime * 5);
            // Moves down 5 units per second; at local y -70 the object jumps to 70, so the slide
            // loops.
            if (transform.localPosition.y <= -70)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 70, transform.localPosition.z);
            }
        }
    }
}
