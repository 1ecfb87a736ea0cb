// Stand-in for the Unity engine's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJNI, jvalue) and for the Android device behind it. android.media.MediaPlayer plays any file for
// five seconds of game time, moved on by the engine's frames, and the frame loop calls its completion
// listener. Other Java calls are logged ("Android: <class>.<method>(<args>)") and answer plain values:
// a String or Uri keeps its text (Uri.parse and Uri.encode hand the path back unchanged), SDK_INT is 24,
// HONEYCOMB 11, UnityPlayer.currentActivity an activity object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal string m_className;
		// The text of a String or Uri, or of the first argument the object was made from.
		internal string m_text;
		private readonly AndroidMediaPlayer m_mediaPlayer;

		// A value the device hands back, or a class: nothing is logged.
		internal AndroidJavaObject()
		{
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = JavaName(className);
			if (m_className == AndroidMediaPlayer.CLASS_NAME)
			{
				m_mediaPlayer = new AndroidMediaPlayer(this);
				return;
			}
			Log(m_className + ".<init>", args);
			m_text = args.Length > 0 ? TextOf(args[0]) : null;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Result<T>(Invoke(methodName, args));
		}

		public IntPtr GetRawObject()
		{
			return JavaHandles.Of(this);
		}

		public IntPtr GetRawClass()
		{
			return JavaHandles.Of("class " + m_className);
		}

		// Calls the Java method of that name; a Java exception is thrown as an AndroidJavaException.
		internal object Invoke(string methodName, object[] args)
		{
			if (m_mediaPlayer != null)
			{
				return m_mediaPlayer.Call(methodName, args);
			}
			Log(m_className + "." + methodName, args);
			if (methodName == "getApplicationContext")
			{
				return new AndroidJavaObject { m_className = "android.app.Application" };
			}
			return null;
		}

		// The answer as the caller asks for it; no answer gives a plain value ("", 0, false, a new object).
		internal static T Result<T>(object value)
		{
			if (value is T t)
			{
				return t;
			}
			Type type = typeof(T);
			if (type == typeof(string))
			{
				string text = TextOf(value) ?? (value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty);
				return (T)(object)text;
			}
			if (type == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject { m_className = "java.lang.Object" };
			}
			if (value is IConvertible && type.IsPrimitive)
			{
				return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			return default(T);
		}

		internal static string JavaName(string className)
		{
			return className.Replace('/', '.');
		}

		internal static string TextOf(object arg)
		{
			return arg as string ?? (arg as AndroidJavaObject)?.m_text;
		}

		// A field when args is null, else a call.
		internal static void Log(string member, object[] args)
		{
			Debug.Log("Android: " + member + (args == null ? string.Empty : "(" + string.Join(", ", Array.ConvertAll(args, Describe)) + ")"));
		}

		private static string Describe(object arg)
		{
			if (arg == null)
			{
				return "null";
			}
			if (arg is string text)
			{
				return "\"" + text + "\"";
			}
			if (arg is AndroidJavaObject o)
			{
				if (o.m_className == "java.lang.String")
				{
					return "\"" + o.m_text + "\"";
				}
				return o.m_text != null ? o.m_className + "(\"" + o.m_text + "\")" : o.m_className;
			}
			if (arg is AndroidJavaProxy proxy)
			{
				return proxy.m_javaInterface;
			}
			if (arg is bool flag)
			{
				return flag ? "true" : "false";
			}
			return arg is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : arg.ToString();
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		private static AndroidJavaObject s_currentActivity;

		public AndroidJavaClass(string className)
		{
			m_className = JavaName(className);
		}

		public T GetStatic<T>(string fieldName)
		{
			Log(m_className + "." + fieldName, null);
			switch (m_className + "." + fieldName)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					if (s_currentActivity == null)
					{
						s_currentActivity = new AndroidJavaObject { m_className = "com.unity3d.player.UnityPlayerActivity" };
					}
					return Result<T>(s_currentActivity);
				case "android.os.Build$VERSION.SDK_INT":
					return Result<T>(24);
				case "android.os.Build$VERSION_CODES.HONEYCOMB":
					return Result<T>(11);
				default:
					return Result<T>(null);
			}
		}

		public void CallStatic(string methodName, params object[] args)
		{
			InvokeStatic(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Result<T>(InvokeStatic(methodName, args));
		}

		private object InvokeStatic(string methodName, object[] args)
		{
			Log(m_className + "." + methodName, args);
			string text = args.Length > 0 ? TextOf(args[0]) : null;
			switch (m_className + "." + methodName)
			{
				case "android.net.Uri.parse":
					return new AndroidJavaObject { m_className = "android.net.Uri", m_text = text };
				case "android.net.Uri.encode":
					return new AndroidJavaObject { m_className = "java.lang.String", m_text = text };
				default:
					return null;
			}
		}
	}

	// A Java interface implemented in C#: the bridge calls the proxy's method of the same name.
	public class AndroidJavaProxy
	{
		internal readonly string m_javaInterface;

		public AndroidJavaProxy(string javaInterface)
		{
			m_javaInterface = javaInterface;
		}

		internal void Invoke(string methodName, params object[] args)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == methodName && method.GetParameters().Length == args.Length)
					{
						try
						{
							method.Invoke(this, args);
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException);
						}
						return;
					}
				}
			}
			Debug.LogErrorFormat("No such proxy method: {0}.{1}", GetType().Name, methodName);
		}
	}

	// A Java exception thrown back through the bridge; its message is the Java one.
	public sealed class AndroidJavaException : Exception
	{
		internal AndroidJavaException(string message) : base(message)
		{
		}
	}

#pragma warning disable CS8981 // Unity's name for JNI's jvalue
	public struct jvalue
	{
		public IntPtr l;
	}
#pragma warning restore CS8981

	// Raw JNI: handles from GetRawObject / GetRawClass / GetMethodID reach the same objects' methods by name.
	public static class AndroidJNI
	{
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
		{
			return JavaHandles.Of("method " + name + sig);
		}

		// An object argument that is not one of the bridge's handles (a native pointer) is passed as it is.
		public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			AndroidJavaObject target = JavaHandles.Get(obj) as AndroidJavaObject;
			string method = JavaHandles.Get(methodID) as string;
			if (target == null || method == null || !method.StartsWith("method ", StringComparison.Ordinal))
			{
				throw new ArgumentException("CallVoidMethod: not a Java object and method");
			}
			int end = method.IndexOf('(');
			string name = method.Substring(7, (end < 0 ? method.Length : end) - 7);
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				values[i] = JavaHandles.Get(args[i].l) ?? (object)args[i].l;
			}
			target.Invoke(name, values);
		}
	}

	// JNI references: small numbers below any address a native library can hand out.
	internal static class JavaHandles
	{
		private static readonly Dictionary<object, IntPtr> s_handles = new Dictionary<object, IntPtr>();
		private static readonly Dictionary<IntPtr, object> s_objects = new Dictionary<IntPtr, object>();
		private static long s_next = 0x1000;

		internal static IntPtr Of(object o)
		{
			IntPtr handle;
			if (!s_handles.TryGetValue(o, out handle))
			{
				handle = new IntPtr(s_next);
				s_next += 8;
				s_handles[o] = handle;
				s_objects[handle] = o;
			}
			return handle;
		}

		internal static object Get(IntPtr handle)
		{
			object o;
			return s_objects.TryGetValue(handle, out o) ? o : null;
		}
	}

	// android.media.MediaPlayer on the device: prepare needs the file to exist; started and not paused, the
	// position moves with the game time of each frame (Engine.Frame calls Tick); at the end it stops (or
	// loops) and the frame loop calls the completion listener's onCompletion once.
	internal sealed class AndroidMediaPlayer
	{
		internal const string CLASS_NAME = "android.media.MediaPlayer";
		// Every file lasts this long: the ads here are placeholder files with no length of their own.
		private const int DURATION_MS = 5000;

		private static readonly List<AndroidMediaPlayer> s_players = new List<AndroidMediaPlayer>();

		private readonly AndroidJavaObject m_owner;
		private string m_source;
		private bool m_prepared;
		private bool m_playing;
		private bool m_looping;
		private bool m_released;
		private double m_position;
		private AndroidJavaProxy m_completionListener;

		internal AndroidMediaPlayer(AndroidJavaObject owner)
		{
			m_owner = owner;
			s_players.Add(this);
		}

		internal object Call(string method, object[] args)
		{
			if (m_released)
			{
				throw new AndroidJavaException("java.lang.IllegalStateException");
			}
			switch (method)
			{
				case "reset":
					m_source = null;
					m_prepared = m_playing = false;
					m_position = 0;
					return null;
				case "setDataSource":
					m_source = args.Length > 0 ? AndroidJavaObject.TextOf(args[args.Length - 1]) : null;
					return null;
				case "prepare":
					if (m_source == null)
					{
						throw new AndroidJavaException("java.lang.IllegalStateException");
					}
					string path = m_source.StartsWith("file://", StringComparison.Ordinal) ? m_source.Substring("file://".Length) : m_source;
					if (!File.Exists(path))
					{
						throw new AndroidJavaException("java.io.IOException: Prepare failed.: status=0x1");
					}
					m_prepared = true;
					m_position = 0;
					return null;
				case "setLooping":
					m_looping = (bool)args[0];
					return null;
				case "start":
					if (!m_prepared)
					{
						throw new AndroidJavaException("java.lang.IllegalStateException");
					}
					if (m_position >= DURATION_MS)
					{
						m_position = 0;
					}
					m_playing = true;
					return null;
				case "pause":
					m_playing = false;
					return null;
				case "seekTo":
					m_position = Math.Max(0, Math.Min(DURATION_MS, Convert.ToDouble(args[0], CultureInfo.InvariantCulture)));
					return null;
				case "stop":
					m_playing = m_prepared = false;
					return null;
				case "release":
					m_released = true;
					m_playing = false;
					m_completionListener = null;
					s_players.Remove(this);
					return null;
				case "setSurface":
					return null;
				case "setOnCompletionListener":
					m_completionListener = args[0] as AndroidJavaProxy;
					return null;
				case "getDuration":
					return m_prepared ? DURATION_MS : -1;
				case "getCurrentPosition":
					return (int)m_position;
				case "isPlaying":
					return m_playing;
				default:
					AndroidJavaObject.Log(CLASS_NAME + "." + method, args);
					return null;
			}
		}

		internal static void Tick(float deltaTime)
		{
			foreach (AndroidMediaPlayer player in s_players.ToArray())
			{
				if (!player.m_playing)
				{
					continue;
				}
				player.m_position += deltaTime * 1000.0;
				if (player.m_position < DURATION_MS)
				{
					continue;
				}
				if (player.m_looping)
				{
					player.m_position -= DURATION_MS;
					continue;
				}
				player.m_position = DURATION_MS;
				player.m_playing = false;
				if (player.m_completionListener != null)
				{
					player.m_completionListener.Invoke("onCompletion", player.m_owner);
				}
			}
		}
	}
}
