using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>The widgets and effects of the screens, run through their own components on the frame loop.</summary>
public class WidgetTests : GameTest
{
	static void AssertNoException() { Assert.False(Logged("Exception:"), string.Join("\n", EngineHost.Logged.Where(l => l.Contains("Exception:")))); }

	// The menu's page scroller: a ScrollRect whose content has 8 pages 100 apart; the snap keeps pages 5..2 as
	// pages 0..3 (x 500, 400, 300, 200).
	(HorizontalScrollSnap, Transform) Scroller()
	{
		PlayerBackend();
		ToMenu();
		var snap = Object.FindObjectOfType<HorizontalScrollSnap>();
		return (snap, snap.GetComponent<ScrollRect>().content);
	}

	static void Drag(HorizontalScrollSnap snap, Transform content, float fingerFrom, float fingerTo, float contentTo)
	{
		Input.touches = new[] { new Touch { position = new Vector2(fingerFrom, 0) } };
		snap.OnBeginDrag(new PointerEventData());
		snap.OnDrag(new PointerEventData());
		Input.touches = new[] { new Touch { position = new Vector2(fingerTo, 0) } };
		content.localPosition = new Vector3(contentTo, 0, 0);
		snap.OnDrag(new PointerEventData());
		EngineHost.Run(3);
		snap.OnEndDrag(new PointerEventData());
		EngineHost.Run(60);
	}

	[Fact]
	public void HorizontalScrollSnapSnapsToTheNearestPageAfterADrag()
	{
		var (snap, content) = Scroller();
		Drag(snap, content, 500, 480, 330);
		Assert.Equal(300f, content.localPosition.x, 2);
		Assert.Equal(2, snap.CurrentPage);
		AssertNoException();
	}

	[Fact]
	public void HorizontalScrollSnapFastSwipeGoesOnePageFromWhereTheDragBegan()
	{
		var (snap, content) = Scroller();
		Drag(snap, content, 500, 480, 300);
		// a swipe of 150 px (between 100 and 200) within 30 frames: one page on, though 295 is nearest to page 2
		Drag(snap, content, 500, 350, 295);
		Assert.Equal(1, snap.CurrentPage);
		Assert.Equal(400f, content.localPosition.x, 2);
		// a longer swipe is a plain drag again: nearest page
		Drag(snap, content, 500, 250, 310);
		Assert.Equal(2, snap.CurrentPage);
		Assert.Equal(300f, content.localPosition.x, 2);
	}

	[Fact]
	public void ThreeDotsCyclesItsDotsAndStopsOnDisable()
	{
		var dots = new GameObject("Searching").AddComponent<ThreeDots>();
		Text text = dots.text1 = dots.gameObject.AddComponent<Text>();
		var seen = new List<string>();
		for (int i = 0; i < 150; i++)
		{
			EngineHost.Step();
			if (seen.Count == 0 || seen[seen.Count - 1] != text.text) seen.Add(text.text);
		}
		Assert.Equal(new[] { "", ".", "..", "...", ".", "..", "...", ".", "..", "..." }, seen.Take(10));
		dots.enabled = false;
		string stopped = text.text;
		EngineHost.Run(60);
		Assert.Equal(stopped, text.text);
		AssertNoException();
	}

	[Fact]
	public void APopUpsAnimatorEventHidesItOnEverySecondCall()
	{
		PlayerBackend();
		FullLoginScript login = ToLogin();
		login.DeviceLogin();
		EngineHost.Run(10);
		GameObject popUp = login.privacyPopUp;
		var events = popUp.GetComponent<AnimatorEventPopUp>();
		events.DisableObject();   // the end of "PopUpCome"
		Assert.True(popUp.activeSelf);
		events.DisableObject();   // the end of "PopUpGo"
		Assert.False(popUp.activeSelf);
		popUp.SetActive(true);
		events.DisableForSure();
		Assert.False(popUp.activeSelf);
	}

	[Fact]
	public void DenemeHeldKeyMovesTheBodyWithDOTweenToItsTarget()
	{
		var deneme = new GameObject("Deneme").AddComponent<Deneme>();
		deneme.bod = new GameObject("Ball").AddComponent<Rigidbody>();
		Input.SetKey(KeyCode.Q, true);
		EngineHost.Step();
		Input.SetKey(KeyCode.Q, false);
		EngineHost.Run(10);
		Assert.InRange(deneme.bod.transform.position.x, 0.5f, 9.5f);
		EngineHost.Run(30);
		Assert.Equal(new Vector3(10f, 0f, 0f), deneme.bod.transform.position);
		AssertNoException();
	}

	[Fact]
	public void ShineRotateSpinsClockwiseByItsSpeedEachFrame()
	{
		var shine = new GameObject("Shine").AddComponent<ShineRotate>();
		EngineHost.Run(20);
		Assert.Equal(350f, shine.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void EffectPingPongsTheImageColourAndSlidesInALoop()
	{
		var go = new GameObject("Sparkle");
		var image = go.AddComponent<Image>();
		var effect = go.AddComponent<Effect>();
		effect.speedMin = effect.speedMax = 1f;
		effect.waitDurationMin = effect.waitDurationMax = 1f;
		effect.Slide = true;
		go.transform.localPosition = new Vector3(0, -68, 0);
		EngineHost.Run(15);
		Assert.Equal(0.5f, image.color.a, 2);
		// 5 units a second down, and from -70 back up to 70
		Assert.InRange(go.transform.localPosition.y, 69f, 70f);
		EngineHost.Run(15);
		Assert.Equal(1f, image.color.a, 2);
		EngineHost.Run(15);
		Assert.Equal(0.5f, image.color.a, 2);
		AssertNoException();
	}

	[Fact]
	public void SpineObjectPlaysAnAnimationByNameAfterItsDelay()
	{
		var go = new GameObject("Win");
		var graphic = go.AddComponent<SkeletonGraphic>();
		var spine = go.AddComponent<SpineObject>();
		EngineHost.Step();
		spine.PlayAnimWithName("win", 0.5f);
		EngineHost.Run(10);
		Assert.Null(graphic.AnimationState.GetCurrent(0));
		EngineHost.Run(10);
		Assert.Equal("win", graphic.AnimationState.GetCurrent(0).Animation.Name);
		Assert.False(graphic.AnimationState.GetCurrent(0).Loop);
		AssertNoException();
	}

	[Fact]
	public void LevelUpCoinMoverFliesTheCoinToItsTargetInThirtyStepsThenStartsOver()
	{
		var coin = new GameObject("Coin").AddComponent<RectTransform>();
		coin.sizeDelta = new Vector2(70, 70);
		var mover = coin.gameObject.AddComponent<LevelUpCoinMover>();
		mover.newPos = new Vector3(90, -60, 0);
		mover.startTimeMin = mover.startTimeMax = 1f;
		EngineHost.Run(25);
		Assert.Equal(Vector3.zero, coin.localPosition);
		var path = new List<Vector3>();
		for (int i = 0; i < 60 && (path.Count == 0 || coin.localPosition != Vector3.zero); i++)
		{
			EngineHost.Step();
			if (coin.localPosition != Vector3.zero) path.Add(coin.localPosition);
		}
		// 29 steps of (3, -2) are seen; the 30th reaches the target and puts the coin back at the origin, at 70x70
		Assert.Equal(29, path.Count);
		Assert.Equal(87f, path[28].x, 2);
		Assert.Equal(-58f, path[28].y, 2);
		Assert.Equal(Vector3.zero, coin.localPosition);
		Assert.Equal(new Vector2(70, 70), coin.sizeDelta);
		// and it takes off again after its delay
		EngineHost.Run(40);
		Assert.NotEqual(Vector3.zero, coin.localPosition);
		AssertNoException();
	}

	[Fact]
	public void TheCreateRoomCloseAnimationsEndClosesTheRoomAndTheOverviewToggles()
	{
		PlayerBackend();
		MainMenuController menu = ToMenu();
		menu.OpenCrateRoom(0);
		menu.CloseCreateRoom();
		var events = menu.canvas.GetComponent<AnimatorEvent>();
		events.AnimFinished();   // the open animation's end
		Assert.True(menu.createRoom.activeSelf);
		events.AnimFinished();   // the close animation's end
		Assert.False(menu.createRoom.activeSelf);
		events.OverviewOpen();
		Assert.True(events.overviewMenu.activeSelf);
		events.OverviewOpen();
		Assert.False(events.overviewMenu.activeSelf);
		AssertNoException();
	}

	[Fact]
	public void TestCodeSpaceMovesTheBallsToTenTheSecondOnAnArcAndRunsTheTimer()
	{
		var test = new GameObject("Test").AddComponent<TestCode>();
		EngineHost.FillInspector(test);
		Input.SetKey(KeyCode.Space, true);
		EngineHost.Run(15);
		Assert.True(test.ball2.transform.position.y > test.ball3.transform.position.y + 1f);
		EngineHost.Run(30);
		foreach (GameObject ball in new[] { test.ball, test.ball2, test.ball3 })
			Assert.Equal(new Vector3(10, 0, 0), ball.transform.position);
		Assert.True(float.Parse(test.timer.text, System.Globalization.CultureInfo.InvariantCulture) > 1f);
		AssertNoException();
	}

	[Fact]
	public void SpineTestLoopsItsAnimationAndAClickEmptiesTheTrackThenQueuesItAgain()
	{
		var go = new GameObject("Spine");
		var graphic = go.AddComponent<SkeletonGraphic>();
		graphic.SkeletonData.Animations.Add(new Spine.Animation("play_default", 2f));
		go.AddComponent<SpineTest>();
		EngineHost.Step();
		Assert.Equal("play_default", graphic.AnimationState.GetCurrent(0).Animation.Name);
		Assert.True(graphic.AnimationState.GetCurrent(0).Loop);
		Input.PressMouseButton(0);
		EngineHost.Step();
		Assert.NotEqual("play_default", graphic.AnimationState.GetCurrent(0).Animation.Name);
		EngineHost.Run(160);
		Assert.Equal("play_default", graphic.AnimationState.GetCurrent(0).Animation.Name);
		AssertNoException();
	}
}
