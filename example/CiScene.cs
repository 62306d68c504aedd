// The host's builders: the "ci" scene (logo, version check, sign-in, consent), as the scene file would hold it.
using UnityEngine;

static class CiScene
{
	public static void Build()
	{
		Transform ui = Make.Obj("UI Root").transform;
		SceneCi ci = Make.Add<SceneCi>("SceneCi", ui);
		ci.m_PopupPolicy = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupPolicy");
		ci.m_PopupParent = Make.Obj("PopupParent", ci.transform, tag: "PopupParent");
		ci.m_VerText = Make.Label("Version", ci.transform, "", 300, -600);
		ci.m_ani_ci = Make.Ani("Logo", ci.transform, Make.Logo, false);
	}
}
