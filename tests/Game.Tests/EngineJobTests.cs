/*
 * Drives coroutines, tweens, the persistent singleton and the login scene's loader through
 * EngineHost's frame loop. Each test asserts on the values the callbacks record and on the objects
 * left after each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The helpers that every screen leans on: coroutines, singletons, scene loading.</summary>
public class EngineJobTests : GameTest
{
	[Fact]
	public void AnimatingInterpolateEasesToItsEndValueOnTheFrameLoop()
	{
		var values = new List<float>();
		StaticCoroutine.StartStaticCoroutine(Animating.Interpolate(0f, 10f, 1f, v => { values.Add(v); return AnimationState.Play; }, EaseType.EaseOutCubic));
		EngineHost.Run(60);
		// The third argument compares to 3 decimal places, allowing for float rounding at the
		// tween's end.
		Assert.Equal(10f, values[values.Count - 1], 3);
		// ease out: the first half of the time covers more than half of the way
		Assert.True(values[values.Count / 2] > 5f);
	}

	[Fact]
	public void CoroutinesMoveEndsOnItsTarget()
	{
		Vector3 last = Vector3.zero;
		StaticCoroutine.StartStaticCoroutine(Coroutines.Move(Vector3.zero, new Vector3(3, 4, 0), 0.5f, EaseType.None, v => last = v));
		EngineHost.Run(5);
		// After 5 frames the move is still under way, so x has not reached 3 yet.
		Assert.NotEqual(3f, last.x);
		EngineHost.Run(60);
		Assert.Equal(new Vector3(3, 4, 0), last);
	}

	[Fact]
	public void StaticCoroutineRunsAndStopsACoroutine()
	{
		int ticks = 0;
		IEnumerator Tick() { while (true) { ticks++; yield return null; } }
		Coroutine c = StaticCoroutine.StartStaticCoroutine(Tick());
		EngineHost.Run(3);
		Assert.True(ticks >= 3);
		StaticCoroutine.StopStaticCoroutine(c);
		int stoppedAt = ticks;
		EngineHost.Run(3);
		Assert.Equal(stoppedAt, ticks);
		// Stopping a null coroutine comes last, to show that it does not throw.
		StaticCoroutine.StopStaticCoroutine(null);
	}

	[Fact]
	public void MonoSingletonKeepsOneInstanceAcrossASceneLoad()
	{
		TestSingleton first = MonoSingleton<TestSingleton>.Instance;
		first.animTime = 2f;
		EngineHost.LoadScene(1);
		EngineHost.Step();
		Assert.Same(first, MonoSingleton<TestSingleton>.Instance);
		Assert.Equal(2f, MonoSingleton<TestSingleton>.Instance.animTime);

		var duplicate = new GameObject("Duplicate").AddComponent<TestSingleton>();
		EngineHost.Step();
		// The extra TestSingleton is destroyed on the next step and compares equal to null, while
		// the first instance stays.
		Assert.True(duplicate == null);
		Assert.True(first != null);
	}

	[Fact]
	public void TheLoginScenesLoaderLoadsTheMainMenu()
	{
		ToLogin();
		Object.FindObjectOfType<Loader>().LoadMainMenu();
		EngineHost.Step();
		Assert.Equal(2, ActiveScene);
	}
}
