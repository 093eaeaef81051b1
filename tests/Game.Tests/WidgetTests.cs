using System.Collections.Generic;
using System.Linq;
using QUAREVAN.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

/// <summary>The widgets and effects of the screens, run on the frame loop where the scenes put them.</summary>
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

	static void Drag(HorizontalScrollSnap snap, Transform content, float fingerFrom, float fingerTo, float contentTo, bool mouse = false)
	{
		if (mouse) (Input.touches, Input.mousePosition) = (new Touch[0], new Vector3(fingerFrom, 0, 0));
		else Input.touches = new[] { new Touch { position = new Vector2(fingerFrom, 0) } };
		snap.OnBeginDrag(new PointerEventData());
		snap.OnDrag(new PointerEventData());
		if (mouse) Input.mousePosition = new Vector3(fingerTo, 0, 0);
		else Input.touches = new[] { new Touch { position = new Vector2(fingerTo, 0) } };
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
	}

	[Fact]
	public void HorizontalScrollSnapTakesAMouseDragAndAFastSwipeToTheRight()
	{
		var (snap, content) = Scroller();
		Drag(snap, content, 500, 480, 300);
		// the mouse, with no touch, swipes 150 px to the right: one page the other way, though 305 is nearest to page 2
		Drag(snap, content, 350, 500, 305, mouse: true);
		Assert.Equal(3, snap.CurrentPage);
		Assert.Equal(200f, content.localPosition.x, 2);
		AssertNoException();
	}

	[Fact]
	public void HorizontalScrollSnapStartsOnAKeptPageAndItsButtonsStayWithinThem()
	{
		var (snap, content) = Scroller();
		Assert.Equal(2, snap.CurrentPage);   // the middle of pages 0..3
		snap.NextScreen();
		snap.NextScreen();   // on the last page
		EngineHost.Run(60);
		Assert.Equal(3, snap.CurrentPage);
		Assert.Equal(200f, content.localPosition.x, 2);
		snap.GoToScreen(4);   // past the last page
		snap.GoToScreen(0);
		EngineHost.Run(60);
		Assert.Equal(500f, content.localPosition.x, 2);
	}

	// The menu's table carousel: play now, the three tables and the social table, 7.5 apart; the content at -7.5 k
	// centres table k.
	static (UI_InfiniteScroll, Transform, TableItem[]) Carousel()
	{
		var scroll = Object.FindObjectOfType<UI_InfiniteScroll>();
		return (scroll, scroll.GetComponent<ScrollRect>().content, scroll.TableItems);
	}

	static void Drag(UI_InfiniteScroll scroll, Transform content, float mouseFrom, float mouseTo, float contentTo)
	{
		Input.mousePosition = new Vector3(mouseFrom, 0, 0);
		scroll.OnDrag(new PointerEventData());
		Input.mousePosition = new Vector3(mouseTo, 0, 0);
		content.localPosition = new Vector3(contentTo, 0, 0);
		EngineHost.Run(3);
		scroll.OnEndDrag(new PointerEventData());
		EngineHost.Run(120);
	}

	static string Playing(TableItem table) => table.Anim.GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name;

	[Fact]
	public void TheTableCarouselFocusesTheTableItSettlesOnAndATapBackPlaysTheFocusAnimation()
	{
		PlayerBackend();
		ToMenu();
		var (scroll, content, tables) = Carousel();
		Drag(scroll, content, 500, 480, -8f);
		Assert.Equal(-7.5f, content.localPosition.x, 3);
		Assert.Equal(1f, tables[1].transform.localScale.x, 3);
		Assert.Equal(0.7f, tables[0].transform.localScale.x, 3);
		Assert.Equal("animation_04", Playing(tables[0]));

		scroll.TableButtonPressed(0);   // back to the table where the drag began
		Assert.Equal("animation_01", Playing(tables[0]));
		Assert.Equal("animation_04", Playing(tables[1]));
		EngineHost.Run(120);
		Assert.Equal(1f, tables[0].transform.localScale.x, 3);
		AssertNoException();
	}

	[Fact]
	public void TheTableCarouselStylesTheTablesAlongADragAndAQuickSwipeRightGoesBackOne()
	{
		PlayerBackend();
		ToMenu();
		var (scroll, content, tables) = Carousel();
		Input.mousePosition = new Vector3(500, 0, 0);
		scroll.OnDrag(new PointerEventData());
		content.localPosition = new Vector3(-14f, 0, 0);   // most of the way from table 1 to table 2
		EngineHost.Step();
		Assert.Equal(0.74f, tables[1].transform.localScale.x, 3);
		Assert.Equal(0.96f, tables[2].transform.localScale.x, 3);
		Input.mousePosition = new Vector3(400, 0, 0);
		scroll.OnEndDrag(new PointerEventData());   // 100 px, no fast swipe: it settles on table 2
		EngineHost.Run(120);
		Assert.Equal(-15f, content.localPosition.x, 3);

		// 150 px to the right within a few frames: back to table 1, though -13 is nearest to table 2
		Drag(scroll, content, 350, 500, -13f);
		Assert.Equal(-7.5f, content.localPosition.x, 3);
		Assert.Equal(1f, tables[1].transform.localScale.x, 3);
		AssertNoException();
	}

	/// <summary>The menu's gold texts: tens and hundreds of millions in millions (the player's gold and a table's top bet).</summary>
	[Fact]
	public void GoldOfTensAndHundredsOfMillionsShowsInMillions()
	{
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'gold':800", "'gold':250000000");
		answers["GET_META_DATA"] = answers["GET_META_DATA"].Replace("'maxBet':100,", "'maxBet':25000000,");
		PlayerBackend();
		MainMenuController menu = ToMenu();
		Assert.Equal("250 M", menu.gold.text);
		menu.OpenCrateRoom(0);
		Assert.Equal("25 M", menu.createRoomItem.MaxBet.text);
	}

	/// <summary>The menu's showcases of the daily leaders: a leader with no picture gets the first avatar.</summary>
	[Fact]
	public void ADailyLeaderWithNoPictureShowsTheFirstAvatarInTheShowcase()
	{
		answers["LB_GET_ENTRIES_MULTIPLE"] = "{'scriptData':{'entries_LB_DAILY_MOST_EARNING':[{'rank':1,'playerId':'q1','displayName':'Cy','gold':9000,'goldEarned':300,'imageUrl':''}]}}";
		PlayerBackend();
		MainMenuController menu = ToMenu();
		Assert.Same(Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite)), menu.showcases[0].GetComponent<Image>().sprite);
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

	/// <summary>A menu table's Spine animation (its TableItem.Anim) plays an animation by name after the delay.</summary>
	[Fact]
	public void SpineObjectPlaysAnAnimationByNameAfterItsDelay()
	{
		PlayerBackend();
		ToMenu();
		SpineObject spine = Object.FindObjectOfType<UI_InfiniteScroll>().TableItems[0].Anim;
		Spine.AnimationState state = spine.GetComponent<SkeletonGraphic>().AnimationState;
		spine.PlayAnimWithName("win", 0.5f);
		EngineHost.Run(10);
		Assert.NotEqual("win", state.GetCurrent(0)?.Animation.Name);
		EngineHost.Run(10);
		Assert.Equal("win", state.GetCurrent(0).Animation.Name);
		Assert.False(state.GetCurrent(0).Loop);
		AssertNoException();
	}

	/// <summary>
	/// The level-up pop-up that a LEVEL_UP opens in the menu: its coins fly to their places in thirty steps and start over,
	/// its shine turns clockwise, its sparkles pulse and one of them slides down and round again.
	/// </summary>
	[Fact]
	public void TheLevelUpPopUpsCoinsShineAndSparklesMoveOnceItOpens()
	{
		PlayerBackend();
		MainMenuController menu = ToMenu();
		Push("LEVEL_UP", "{'level':4,'bonus':500,'playerId':'p1'}");
		EngineHost.Step();
		Assert.True(menu.levelUpPopUp.activeSelf);
		LevelUpCoinMover mover = Object.FindObjectOfType<LevelUpCoinMover>();
		var coin = (RectTransform)mover.transform;
		Transform shine = Object.FindObjectOfType<ShineRotate>().transform;
		Effect[] sparkles = Object.FindObjectsOfType<Effect>();
		Image pulsing = sparkles.First(e => !e.Slide).GetComponent<Image>();
		Transform sliding = sparkles.Single(e => e.Slide).transform;
		var alphas = new List<float>();
		var path = new List<Vector3>();
		for (int i = 0; i < 300 && (path.Count == 0 || coin.localPosition != Vector3.zero); i++)
		{
			EngineHost.Step();
			alphas.Add(pulsing.color.a);
			if (coin.localPosition != Vector3.zero) path.Add(coin.localPosition);
			if (i == 19) Assert.Equal(350f, shine.eulerAngles.z, 2);
			if (i == 29) Assert.Equal(-5f, sliding.localPosition.y, 2);   // 5 units a second
		}
		// 29 steps of a thirtieth of the way are seen; the 30th reaches the place and puts the coin back at the origin, at 70x70
		Assert.Equal(29, path.Count);
		Assert.Equal(mover.newPos.x * 29 / 30, path[28].x, 2);
		Assert.Equal(mover.newPos.y * 29 / 30, path[28].y, 2);
		Assert.Equal(Vector3.zero, coin.localPosition);
		Assert.Equal(new Vector2(70, 70), coin.sizeDelta);
		EngineHost.Run(420);
		Assert.InRange(sliding.localPosition.y, 0f, 70f);   // from -70 back up to 70
		Assert.True(alphas.Max() - alphas.Min() > 0.4f);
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

	/// <summary>
	/// The test scene (4), which the game never loads: Space sends TestCode's balls to x 10 in a second, the second on an
	/// arc, and runs its timer; Q moves Deneme's body there with DOTween; a click empties SpineTest's loop, which comes back.
	/// </summary>
	[Fact]
	public void TheTestScenesKeysMoveTheBallsAndTheBodyAndAClickRestartsTheSpineLoop()
	{
		EngineHost.LoadScene(4);
		var test = Object.FindObjectOfType<TestCode>();
		Transform body = Object.FindObjectOfType<Deneme>().bod.transform;
		Spine.AnimationState spine = Object.FindObjectOfType<SpineTest>().GetComponent<SkeletonGraphic>().AnimationState;
		EngineHost.Step();
		Assert.Equal("play_default", spine.GetCurrent(0).Animation.Name);
		Assert.True(spine.GetCurrent(0).Loop);

		Input.SetKey(KeyCode.Space, true);
		Input.SetKey(KeyCode.Q, true);
		EngineHost.Step();
		Input.SetKey(KeyCode.Q, false);
		Input.PressMouseButton(0);
		EngineHost.Run(14);
		Assert.True(test.ball2.transform.position.y > test.ball3.transform.position.y + 1f);
		Assert.InRange(body.position.x, 0.5f, 9.5f);
		Assert.NotEqual("play_default", spine.GetCurrent(0).Animation.Name);
		EngineHost.Run(30);
		foreach (GameObject ball in new[] { test.ball, test.ball2, test.ball3 })
			Assert.Equal(new Vector3(10, 0, 0), ball.transform.position);
		Assert.Equal(new Vector3(10f, 0f, 0f), body.position);
		Assert.True(float.Parse(test.timer.text, System.Globalization.CultureInfo.InvariantCulture) > 1f);
		EngineHost.Run(120);
		Assert.Equal("play_default", spine.GetCurrent(0).Animation.Name);
		AssertNoException();
	}
}
