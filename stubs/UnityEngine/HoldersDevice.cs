// Stand-in for the Unity engine: the handheld device and Android JNI. They only record what is
// asked of them, for the driver to read.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Hidden }

	public static class Handheld
	{
		public static int VibrateCount { get; private set; }
		public static readonly List<string> PlayedMovies = new List<string>();

		public static void Vibrate() { VibrateCount++; }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			PlayedMovies.Add(path);
			return true;
		}

		internal static void Reset() { VibrateCount = 0; PlayedMovies.Clear(); }
	}

	// Each call is recorded in Calls as "<object>.<method>(<args>)"; an object made by a call or a
	// static field is named by that path, e.g.
	// "com.unity3d.player.UnityPlayer.currentActivity.getSystemService(vibrator).vibrate(500)".
	public class AndroidJavaObject
	{
		public static readonly List<string> Calls = new List<string>();
		public readonly string path;

		public AndroidJavaObject(string className, params object[] args) { path = className; }

		public void Call(string method, params object[] args) { Record(method, args); }
		public T Call<T>(string method, params object[] args) => Make<T>(Record(method, args));
		public T GetStatic<T>(string field) => Make<T>(path + "." + field);

		string Record(string method, object[] args)
		{
			string call = path + "." + method + "(" + string.Join(",", args) + ")";
			Calls.Add(call);
			return call;
		}

		static T Make<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
