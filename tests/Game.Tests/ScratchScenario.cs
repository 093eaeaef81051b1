using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchScenario : GameTest
{
	readonly ITestOutputHelper output;
	public ScratchScenario(ITestOutputHelper output) { this.output = output; EngineHost.Quiet = false; Console.SetOut(log); }
	static System.IO.StringWriter log = new System.IO.StringWriter();

	void Dump(string stage)
	{
		string[] ex;
		lock (EngineHost.Logged) ex = EngineHost.Logged.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
		output.WriteLine("== " + stage + ": " + ex.Length + " exceptions, scene " + ActiveScene);
		foreach (var g in ex.GroupBy(e => e)) output.WriteLine(g.Count() + "x " + g.Key);
		lock (EngineHost.Logged) EngineHost.Logged.Clear();
		Console.WriteLine("=============== " + stage);
		System.IO.File.WriteAllText("/tmp/scratch/log.txt", log.ToString());
	}

	[Fact]
	public void Flow()
	{
		PlayerBackend();
		var menu = ToMenu();
		EngineHost.Run(300);
		Dump("menu");
		output.WriteLine("tables: " + menu.table1.MinBet.text + " / " + menu.table2.MinBet.text + " / " + menu.table3.MinBet.text);
		PlayNowFromMenu(menu);
		Dump("table dealt");
		EngineHost.Run(300);
		Dump("table 300");
	}
	void PlayNowFromMenu(MainMenuController m) { m.OpenCrateRoom(4); var uc = UltimateController.Instance; EngineHost.RunUntil(() => ActiveScene == 3 && uc.myCards.Count == 10 && uc.enemyCard.Count == 10, 300); output.WriteLine("cards " + uc.myCards.Count); }
}
