/*
 * Keeps the first instance alive across scene loads and destroys any later duplicate object.
 */
using UnityEngine;

public class GameSparksManager : MonoBehaviour {

    static GameSparksManager instance = null;



    void Awake()
    {
        if(instance == null)
        {
             instance = this;
             DontDestroyOnLoad(gameObject);
        }
        else{
            Destroy(gameObject);
        }
    }
	
	
}
