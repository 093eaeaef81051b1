/*
 * Moves from build scene 1 to scene 2; in any other scene it does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class Loader : MonoBehaviour
{

    public void LoadMainMenu()
    {
		if (SceneManager.GetActiveScene().buildIndex == 1)
		{
			SceneManager.LoadScene(2);
		}
	}	
}
