/*
 * Animates a level-up badge: StartAnim shows the old level from UltimateController.levelUpClass
 * and plays LevelGo, and LevelGoComplete swaps in the new level and plays LevelCome.
 */
using UnityEngine;
using UnityEngine.UI;
public class LevelUpAnimation : MonoBehaviour
{

	private Text _levelText;
	private Animator _anim;
	void Start ()
	{
		_levelText = transform.GetChild(0).GetComponent<Text>();
		_anim = GetComponent<Animator>();
	}

	/// <summary>
	/// Looks the parts up again when it is called before Start has run.
	/// </summary>
	public void StartAnim()
	{
		if (_levelText == null)
		{
			_levelText = transform.GetChild(0).GetComponent<Text>();
		}

		if (_anim == null)
		{
			_anim = GetComponent<Animator>();
		}
		_levelText.text = MonoSingleton<UltimateController>.Instance.levelUpClass.oldLevel.ToString();
		_anim.Play("LevelGo");
	}

	public void LevelGoComplete()
	{
		_levelText.text = MonoSingleton<UltimateController>.Instance.levelUpClass.level.ToString();
		_anim.Play("LevelCome");
	}
}
