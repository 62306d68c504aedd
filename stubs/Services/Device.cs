// Stand-ins for device plugins: the Admob test-device check (never passes by itself), the native
// alert dialog (a test answers it with NPBinding.UI.Answer), local notifications (recorded) and
// VoxelBusters' share sheet (shows nothing).
using System;
using System.Collections.Generic;

public static class AdmobHelper
{
	public static bool IgnoreCheckAdmobTestDevice;

	public static bool CheckAdmobTestDevice() { return IgnoreCheckAdmobTestDevice; }

	public static string GetAdmobDeviceId() { return "STANDIN-DEVICE"; }
}

public static class NPBinding
{
	public static NPUIService UI = new NPUIService();
	public static NPNotificationService NotificationService = new NPNotificationService();
}

public class NPUIService
{
	public string Title;
	Action<string> m_onClosed;

	public bool IsShowing { get { return m_onClosed != null; } }

	public void ShowAlertDialogWithMultipleButtons(string _title, string _text, string[] _buttons, Action<string> _onClosed)
	{
		Title = _title;
		m_onClosed = _onClosed;
	}

	// Test hook: presses a button of the open dialog.
	public void Answer(string _button)
	{
		Action<string> a = m_onClosed;
		m_onClosed = null;
		a(_button);
	}
}

public class NPNotificationService
{
	public List<string> Scheduled = new List<string>(); // "<seconds>:<text>"

	public void RegisterNotificationTypes() { }

	public void ScheduleLocalNotification(string _text, int _afterSeconds) { Scheduled.Add(_afterSeconds + ":" + _text); }
}

namespace VoxelBusters.Utility
{
	public static class Device
	{
		public static void ShareCustom(string _text) { }
	}
}
