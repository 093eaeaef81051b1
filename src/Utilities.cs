/*
 * Static UI helpers: two coroutines download an image from a URL and show it as a sprite, on an
 * Image sized by an AspectRatioFitter or on a SpriteRenderer, falling back to a bundled avatar
 * when there is no usable picture. The rest format a gold amount with K/M/B/T suffixes, shorten a
 * name to initials and search cards by id. Both coroutines must be run with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Utilities : MonoBehaviour
{
	public static IEnumerator LoadImage(string loadedURL, GameObject go)
	{
		// Waits one frame before go is read or changed.
		yield return null;
		Sprite sprite;
		// A null, empty or fixed 'undefined' picture URL skips the download and uses the bundled
		// avatar, and any fitter is removed so the avatar keeps the Image's own layout.
		if (loadedURL == null || loadedURL == string.Empty || loadedURL == "http://graph.facebook.com/undefined/picture")
		{
			sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
			if (go.GetComponent<AspectRatioFitter>() != null)
			{
				UnityEngine.Object.Destroy(go.GetComponent<AspectRatioFitter>());
			}
		}
		else
		{
			Texture2D texture = new Texture2D(5, 5);
			WWW www = new WWW(loadedURL);
			// Suspends the coroutine until the request finishes.
			yield return www;
			texture = www.texture;
			if (texture == null)
			{
				sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
				if (go.GetComponent<AspectRatioFitter>() != null)
				{
					UnityEngine.Object.Destroy(go.GetComponent<AspectRatioFitter>());
				}
			}
			else
			{
				sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), default(Vector2));
				// Example: a 400x200 texture gives 2.0, and EnvelopeParent then makes the image
				// cover its parent at that ratio.
				float aspectRatio = (float)texture.width / texture.height;
				if (go.GetComponent<AspectRatioFitter>() == null)
				{
					go.AddComponent<AspectRatioFitter>();
				}
				go.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
				go.GetComponent<AspectRatioFitter>().aspectRatio = aspectRatio;
			}
		}
		// Every branch ends here, so go must carry an Image component.
		go.GetComponent<Image>().sprite = sprite;
		yield break;
	}

	private IEnumerator LoadSprite(string loadedURL, GameObject go)
	{
		Texture2D texture = new Texture2D(5, 5);
		// The query asks for a 200x200 square picture, and the 'undefined' check below compares
		// the bare loadedURL without this query.
		WWW www = new WWW(loadedURL + "?type=square&height=200&width=200");
		yield return www;
		texture = www.texture;
		Sprite sprite;
		if (texture == null || loadedURL == "http://graph.facebook.com/undefined/picture")
		{
			sprite = (Sprite)Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite));
		}
		else
			sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), default(Vector2));
		go.GetComponent<SpriteRenderer>().sprite = sprite;
		yield break;
	}

	public static void InsertGold(GameObject go, float goldAmount)
	{
		// While level-up is showing, an amount equal to the profile's gold is shown without the
		// level-up bonus.
		if (UltimateController.Instance.showLevelUp && goldAmount == UltimateController.Instance.playerProfileClass.gold)
		{
			goldAmount -= UltimateController.Instance.levelUpClass.bonus;
		}
		Text text = go.GetComponent<Text>();
		// Example: 2,500,000 shows as "2.5 M", since "##.###" keeps up to three decimals and drops
		// trailing zeros.
		if (goldAmount >= 1E+12f)
		{
			text.text = (goldAmount / 1E+12f).ToString("##.###") + " T";
		}
		else if (goldAmount >= 1E+09f)
		{
			text.text = (goldAmount / 1E+09f).ToString("##.###") + " B";
		}
		else if (goldAmount >= 1000000f)
		{
			text.text = (goldAmount / 1000000f).ToString("##.###") + " M";
		}
		else if (goldAmount >= 1000f)
		{
			text.text = (goldAmount / 1000f).ToString("##.###") + " K";
		}
		else
		{
			text.text = goldAmount.ToString("N0");
		}
	}

	public static int InsertName(string name, GameObject go)
	{
		// Example: "Anna Maria Lee" becomes "Anna M. L.", and empty words from repeated spaces are
		// skipped.
		string[] words = name.Split(new char[]
		{
			' '
		});
		string text = words[0];
		for (int i = 1; i < words.Length; i++)
		{
			if (!(words[i] == string.Empty))
			{
				text = text + " " + words[i][0] + ".";
			}
		}
		go.GetComponent<Text>().text = text;
		return text.Length;
	}

	public static bool ContainsCard(List<CardInfo> handCards, int cardId)
	{
		// Linear scan that returns on the first match, and false for an empty list.
		int count = handCards.Count;
		int i = 0;
		while (i < count)
		{
			if (handCards[i].cardId == cardId)
			{
				return true;
			}
			i++;
		}
		return false;
	}
}
