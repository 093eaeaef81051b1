/*
 * On each Space press, moves three balls to x = 10 over one second through two helper coroutine
 * routines and shows the seconds since the press in the timer text. Start positions are read at
 * the moment of the press, so y and z stay as they were.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class TestCode : MonoBehaviour {

    public Text timer;
    public GameObject ball;
    public GameObject ball2;
    public GameObject ball3;

    
    float offset;
	// Use this for initialization
	void Start () {
		
	}
    
	// Update is called once per frame
	void Update ()
    {
		// Each press restarts the offset and adds another RunTimer coroutine alongside any still
		// running.
		if(Input.GetKeyDown(KeyCode.Space))
        {
            StartAnimating();
            offset = Time.time;
            StartCoroutine(RunTimer());
        }
	}

    
    public void StartAnimating() {
        StartCoroutine(Animating.Interpolate(
        ball.transform.position,
        new Vector3(10,ball.transform.position.y,ball.transform.position.z),
        1,
        (v3) => {
          ball.transform.position =v3;
          return AnimationState.Play;
        },
        EaseType.None
      ));
      
      // The ball2 and ball3 calls differ only in their final argument, 2f against 0f.
      StartCoroutine(Coroutines.ChangeV3(ball2.transform.position,
        new Vector3(10,ball2.transform.position.y,ball2.transform.position.z),
        1f,EaseType.None,
        (x)=>{
            ball2.transform.position =x;
        },2f));
      
      StartCoroutine(Coroutines.ChangeV3(ball3.transform.position,
        new Vector3(10,ball3.transform.position.y,ball3.transform.position.z),
        1f,EaseType.None,
        (x)=>{
            ball3.transform.position =x;
        },0f));
   }
    
    /// <summary>
    /// Every running copy reads the shared offset, so they all write the same value. The loop has
    /// no exit; the copies end only when this object is deactivated or destroyed.
    /// </summary>
    IEnumerator RunTimer()
    {
        while(true)
        {
            timer.text = (Time.time - offset).ToString();
            yield return new WaitForFixedUpdate();
        }
    }

}
