/*
 * Runs coroutines for code that has no MonoBehaviour of its own. The first StartStaticCoroutine
 * creates a hidden persistent object that carries this component, and every later start or stop
 * goes through that single instance. The returned Coroutine handle is what StopStaticCoroutine
 * needs to cancel a run.
 */
using UnityEngine;
using System.Collections;

public class StaticCoroutine : MonoBehaviour
{ 
    static StaticCoroutine instance = null;
	
    public static Coroutine StartStaticCoroutine(IEnumerator enumerator)
    {		
        if (instance == null)
        {
            GameObject go = new GameObject("StaticCoroutine");
            // Requests started in the frame of a scene load go on in the next scene.
            DontDestroyOnLoad(go);
            go.AddComponent<StaticCoroutine>();
            instance = go.GetComponent<StaticCoroutine>();
        }
      return  instance.CoroutineStarter(enumerator);
    }

    public static void StopStaticCoroutine(Coroutine coroutine)
    {
        // A null handle is ignored.
        if (coroutine != null)
        {
            instance.CoroutineStopper(coroutine);
        }
    }

    Coroutine CoroutineStarter(IEnumerator enumerator)
    {
      return  StartCoroutine(enumerator);
    }

    void CoroutineStopper(Coroutine coroutine)
    {
        StopCoroutine(coroutine);
    }

    /// <summary>
    /// Destroying the runner ends every coroutine it started.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
     
    }       
}
