/*
 * Exercises the popup scripts with a PopupSink component acting as the caller. The sink receives
 * each popup's return string through the method name "Got". Each test first calls Boot, which
 * replaces the shared static parent and sink, so those fields hold only the current test's
 * objects. OK and yes/no popups come ready-made from STM.I helpers. The text, tutorial and social
 * popups are built from PopupPrefabs.Popup, and their child widgets are wired by hand. Buttons are
 * pressed only after Kit.Ready or a READY_TOUCH wait, because a popup that is still opening
 * ignores them.
 */
using UnityEngine;
using Xunit;

public class PopupSink : MonoBehaviour
{
	/// <summary>
	/// Holds the last return delivered and stays null until some popup calls back, which is how the
	/// tests tell "not yet" from "delivered".
	/// </summary>
	public string got;
	/// <summary>
	/// Each delivery overwrites got, so after several popups only the latest return is visible.
	/// </summary>
	void Got(string _ret) { got = _ret; }
}

public class PopupTests
{
	static PopupSink sink;
	static Transform parent;

	/// <summary>
	/// Boots afresh and replaces the parent and sink, so popups or returns left over from an
	/// earlier test can't satisfy this test's assertions.
	/// </summary>
	static void Boot()
	{
		Kit.Boot();
		parent = new GameObject("PopupParent").transform;
		sink = parent.gameObject.AddComponent<PopupSink>();
	}

	/// <summary>
	/// Adds a named child carrying T under root, supplying a widget that a prefab-built popup
	/// expects in one of its fields.
	/// </summary>
	static T Child<T>(GameObject root, string name) where T : Component { return Make.Add<T>(name, root.transform); }

	/// <summary>
	/// The prefab is looked up by the type's own name; the shadow object comes back separately and
	/// every caller assigns it to m_sprite_shadow itself.
	/// </summary>
	static T Popup<T>(out GameObject shadow) where T : MonoBehaviour { return PopupPrefabs.Popup<T>(typeof(T).Name, parent, out shadow); }

	[Fact]
	public void OkAndYesDeliverTheirReturnAndGoAfterTheCloseTween()
	{
		Boot();
		ScriptPopupOk ok = STM.I.PopupOk(sink, parent, "T", "X", "Got", "r1").GetComponent<ScriptPopupOk>();
		Assert.Equal(parent, ok.transform.parent);
		Assert.NotNull(ok.GetComponent<UIPanel>());
		Assert.Equal("T", ok.m_titleLabel.text);
		Assert.Equal("X", ok.m_textLabel.text);
		ok.Button_OK(); // still opening: ignored
		Assert.Null(sink.got);
		Kit.Ready(ok);
		ok.Button_OK();
		Assert.Equal("r1", sink.got);
		// The return was delivered at once, but the object is still alive two frames later; it
		// goes only once its close tween has run.
		Host.Frames(2);
		Assert.True(ok != null);
		Kit.Until(() => ok == null);

		ScriptPopupYesNo no = STM.I.PopupYesNo(sink, parent, "T", "X", "Got", "r2").GetComponent<ScriptPopupYesNo>();
		ScriptPopupYesNo yes = STM.I.PopupYesNo(sink, parent, "T", "X", "Got", "r3").GetComponent<ScriptPopupYesNo>();
		Kit.Ready(yes);
		yes.Button_Yes();
		Assert.Equal("r3", sink.got);
		// No closes its popup without calling back, so got still holds the Yes return of r3 after
		// both are gone.
		no.Button_No();
		Kit.Until(() => no == null && yes == null);
		Assert.Equal("r3", sink.got);
		Kit.NoErrors();
	}

	[Fact]
	public void BackKeyClosesOnlyAReadyPopup()
	{
		Boot();
		ScriptPopupOk ok = STM.I.PopupOk(sink, parent, "T", "X", "Got", "ok").GetComponent<ScriptPopupOk>();
		ScriptPopupYesNo yn = STM.I.PopupYesNo(sink, parent, "T", "X", "Got", "yes").GetComponent<ScriptPopupYesNo>();
		// Escape two frames after creation is too early: the OK popup is left in CREATED.
		Host.Frames(2);
		Input.PressKey(KeyCode.Escape);
		Host.Frames(1);
		Assert.Equal(ScriptPopupBase.UI_STATE.CREATED, ok.m_UI_STATE);
		// Once the popups are ready, a single Escape ends both of them, as the wait below for both
		// to be null shows.
		Kit.Ready(yn);
		Input.PressKey(KeyCode.Escape);
		Host.Frames(1);
		Assert.Equal("ok", sink.got); // back on OK is OK, on yes/no it is No
		Kit.Until(() => ok == null && yn == null);

		// SERVER_NOTFOUND raises an OK popup, but INVEN_DB with an "ok" message raises none, so
		// exactly one popup with the expected text remains.
		STM.I.Default_Event(sink, parent, MSG_TYPE.SERVER_NOTFOUND, new MSG_paser(""));
		STM.I.Default_Event(sink, parent, MSG_TYPE.INVEN_DB, new MSG_paser("ok"));
		Assert.Single(parent.GetComponentsInChildren<ScriptPopupOk>());
		Assert.Equal("서버에 연결할 수 없습니다.", parent.GetComponentInChildren<ScriptPopupOk>().m_textLabel.text);
		Kit.NoErrors();
	}

	[Fact]
	public void TextPopupReturnsRetAndTypedText()
	{
		Boot();
		GameObject shadow;
		// The text popup's shadow, body, title, input and the label on the input object are wired
		// by hand before init_ok reads them.
		ScriptPopupText p = Popup<ScriptPopupText>(out shadow);
		p.m_sprite_shadow = shadow;
		p.m_bodyFramel = Child<UISprite>(p.gameObject, "Body");
		p.m_titleLabel = Child<UILabel>(p.gameObject, "Title").gameObject;
		p.m_textInput = Child<UIInput>(p.gameObject, "Input").gameObject;
		p.m_textlabel = p.m_textInput.AddComponent<UILabel>();
		// With these arguments, init_ok sets the title to "Name" and the hint to "hint", and
		// limits the input label to one line.
		p.init_ok(sink, "Got", "ret", "Name", "", "hint", false);
		Assert.Equal("Name", p.m_titleLabel.GetComponent<UILabel>().text);
		Assert.Equal("hint", p.m_textInput.GetComponent<UIInput>().defaultText);
		Assert.Equal(1, p.m_textlabel.maxLineCount);
		p.m_textInput.GetComponent<UIInput>().value = "typed";
		Kit.Until(() => p.m_UI_STATE == ScriptPopupText.UI_STATE.READY_TOUCH);
		// OK returns the given ret and the typed text joined by '|', here "ret|typed".
		p.Button_OK();
		Assert.Equal("ret|typed", sink.got);
		Kit.Until(() => p == null);
	}

	/// <summary>
	/// Wires the OK, right and left buttons, the page label and an info animation on the tutorial
	/// sheet, then starts the popup at page index start with the return "done".
	/// </summary>
	static ScriptPopupTutorial Tutorial(int start)
	{
		GameObject shadow;
		ScriptPopupTutorial t = Popup<ScriptPopupTutorial>(out shadow);
		t.m_sprite_shadow = shadow;
		t.m_buttonOk = Child<UISprite>(t.gameObject, "Ok").gameObject;
		t.m_buttonR = Child<UISprite>(t.gameObject, "R").gameObject;
		t.m_buttonL = Child<UISprite>(t.gameObject, "L").gameObject;
		t.m_page_info = Child<UILabel>(t.gameObject, "Page");
		t.m_info_ani = Child<AF_SPRITE_ANI>(t.gameObject, "Info");
		t.m_info_ani.SetSprite("Driller/Sprite/tutorial");
		t.Init_Callback(sink, "Got", "done", start);
		return t;
	}

	[Fact]
	public void TutorialPagesAndCallsBackAfterClose()
	{
		Boot();
		ScriptPopupTutorial t = Tutorial(0);
		Kit.Until(() => t.m_UI_STATE == ScriptPopupTutorial.UI_STATE.READY_TOUCH);
		// On page one the left arrow is hidden and the right arrow is shown.
		string page = t.m_page_info.text + t.m_buttonL.activeSelf + t.m_buttonR.activeSelf;
		Assert.Equal("1/3FalseTrue", page);
		// BACK on the first page has nothing to go back to, so the popup stays on 1/3.
		t.Button_BACK();
		Assert.Equal("1/3", t.m_page_info.text);
		// OK turns the page until the last one; on page 2 both arrows show and the animation
		// switches to tutorial_2.
		t.Button_OK();
		Assert.Equal("2/3TrueTrue", t.m_page_info.text + t.m_buttonL.activeSelf + t.m_buttonR.activeSelf);
		Assert.Equal("tutorial_2", t.m_info_ani.GetAnimationName());
		t.Button_OK();
		Assert.Equal("3/3TrueFalse", t.m_page_info.text + t.m_buttonL.activeSelf + t.m_buttonR.activeSelf);
		// OK on page 3 closes the popup, but the callback waits for the popup to be destroyed, so
		// got is still null two frames in.
		t.Button_OK();
		Host.Frames(2);
		Assert.Null(sink.got);
		Kit.Until(() => t == null);
		Assert.Equal("done", sink.got);

		// A start index past the last page is clamped, so index 7 shows 3/3.
		ScriptPopupTutorial late = Tutorial(7);
		Host.Frames(1);
		Assert.Equal("3/3", late.m_page_info.text);
		Kit.NoErrors();
	}

	static ScriptPopupSocial Social()
	{
		GameObject shadow;
		ScriptPopupSocial s = Popup<ScriptPopupSocial>(out shadow);
		s.m_sprite_shadow = shadow;
		return s;
	}

	[Fact]
	public void SocialSignsInFirstAndShowsAchievements()
	{
		Boot();
		ScriptPopupSocial s = Social();
		// Sign-in happens first, so nothing is shown at once; the achievements view appears only
		// after the Google Play sign-in has completed.
		s.Show_Achievement();
		Assert.Empty(G.Platform.Game.Shown);
		Kit.Until(() => G.Platform.Game.Shown.Count == 1);
		Assert.True(G.Platform.IsAuth(ServiceType.GooglePlay));
		// Once signed in, the leaderboard is shown straight away with its id.
		s.Show_Leaderboard();
		Assert.Equal(new[] { "achievements", "leaderboard:LeaderboardId" }, G.Platform.Game.Shown);
	}

	[Fact]
	public void SocialSignInFailureShowsItsPopup()
	{
		Boot();
		// With sign-in made to fail, an OK popup with the failure text opens as a child of the
		// social popup instead of the achievements view.
		G.Platform.FailAuth = true;
		ScriptPopupSocial s = Social();
		s.Show_Achievement();
		Kit.Until(() => s.GetComponentInChildren<ScriptPopupOk>() != null);
		Assert.Equal("소셜 연동에 실패했습니다.", s.GetComponentInChildren<ScriptPopupOk>().m_textLabel.text);

		// On the iPhone platform, the leaderboard request gets a different prompt and, as on
		// failure, nothing is shown.
		Application.platform = RuntimePlatform.IPhonePlayer;
		ScriptPopupSocial ios = Social();
		ios.Show_Leaderboard();
		Kit.Until(() => ios.GetComponentInChildren<ScriptPopupOk>() != null);
		Assert.Equal("Game Center 로그인을 해주세요.", ios.GetComponentInChildren<ScriptPopupOk>().m_textLabel.text);
		Assert.Empty(G.Platform.Game.Shown);
	}
}
