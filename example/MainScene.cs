// The host's builders: the "MainScene" scene (the main menu), as the scene file would hold it.
using UnityEngine;

static class MainScene
{
	public static void Build()
	{
		Transform ui = Make.Obj("UI Root").transform;
		Make.Obj("PopupParent", ui, tag: "PopupParent");
		// Created before the menu: its Start loads the tables that MineralUpgrader's Start reads.
		Make.Obj("DataManagerLoader").AddComponent<DataManagerLoader>();

		Transform menu = Make.Add<DrillerMainScene>("MainMenu", ui).transform;
		MineralUpgrader mineral = Make.Add<MineralUpgrader>("MineralUpgrade", menu, 0, -300);
		mineral.price = Make.Label("Price", mineral.transform, "", 0, -40);
		mineral.upgradeLevelLabel = Make.Label("Level", mineral.transform, "");
		Make.Label("StarCount", menu, "0", 310, 580).gameObject.AddComponent<StarLabelRefresher>();
	}
}
