// Stand-in for the Unity engine's bridge to the device's Java side (AndroidJavaObject,
// AndroidJavaClass) and for the Java classes of the device that the code reaches. Java classes are
// C# classes registered under their Java names; members are reached by reflection under their Java
// names. An AndroidJavaObject argument is passed as the object it wraps; a result that is not a
// primitive or a string comes back wrapped in a new AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// What Unity throws for a Java exception: here a missing class, method or field.
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type> {
			{ "com.unity3d.player.UnityPlayer", typeof(AndroidDevice.UnityPlayer) },
			{ "priritec.support.kemcoeulalib.priritecEulaClass", typeof(EulaLibrary.priritecEulaClass) },
			{ "priritec.support.kemcoeulalib.EulaActivity", typeof(EulaLibrary.EulaActivity) }
		};

		// Plugs a stand-in Java class in under its Java name.
		public static void RegisterClass(string javaName, Type csType) { classes[javaName] = csType; }

		internal Type javaClass;
		internal object instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaClass = FindClass(className);
			object[] a = Unwrap(args);
			try {
				instance = Activator.CreateInstance(javaClass, a);
			} catch (MissingMethodException) {
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " takes " + a.Length + " arguments");
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		internal AndroidJavaObject(object wrapped) { instance = wrapped; javaClass = wrapped.GetType(); }

		protected AndroidJavaObject() { }

		public void Call(string methodName, params object[] args) { Invoke(instance, methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => Result<ReturnType>(Invoke(instance, methodName, args));

		public void CallStatic(string methodName, params object[] args) { Invoke(null, methodName, args); }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Result<ReturnType>(Invoke(null, methodName, args));

		public FieldType Get<FieldType>(string fieldName) => Result<FieldType>(Read(instance, fieldName));

		public FieldType GetStatic<FieldType>(string fieldName) => Result<FieldType>(Read(null, fieldName));

		// Drops the reference to the Java object, as Unity deletes its JNI reference.
		public void Dispose() { instance = null; }

		internal static Type FindClass(string className)
		{
			if (!classes.TryGetValue(className, out Type t)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return t;
		}

		object Invoke(object target, string methodName, object[] args)
		{
			object[] a = Unwrap(args);
			BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in javaClass.GetMethods(flags)) {
				if (m.Name != methodName || m.GetParameters().Length != a.Length) continue;
				try {
					return m.Invoke(target, a);
				} catch (TargetInvocationException e) {
					throw e.InnerException;
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + methodName + " with " + a.Length + " arguments in " + javaClass.Name);
		}

		object Read(object target, string fieldName)
		{
			BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo f = javaClass.GetField(fieldName, flags);
			if (f != null) return f.GetValue(target);
			PropertyInfo p = javaClass.GetProperty(fieldName, flags);
			if (p != null) return p.GetValue(target);
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no field " + fieldName + " in " + javaClass.Name);
		}

		static object[] Unwrap(object[] args)
		{
			if (args == null) return new object[0];
			object[] a = new object[args.Length];
			for (int i = 0; i < args.Length; i++) a[i] = args[i] is AndroidJavaObject j ? j.instance : args[i];
			return a;
		}

		static T Result<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null || value is AndroidJavaObject ? value : new AndroidJavaObject(value));
			return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
		}
	}

	// A reference to a Java class itself: only its static members.
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { javaClass = FindClass(className); }
	}
}

// The device's Java side as the code reaches it: the player's current activity and its display
// metrics. The values are those of a phone with a 2x screen.
namespace AndroidDevice
{
	public class UnityPlayer
	{
		public static Activity currentActivity { get; } = new Activity();
	}

	public class Activity
	{
		readonly JavaResources resources = new JavaResources();

		public JavaResources getResources() => resources;
	}

	public class JavaResources
	{
		readonly DisplayMetrics metrics = new DisplayMetrics();

		public DisplayMetrics getDisplayMetrics() => metrics;
	}

	public class DisplayMetrics
	{
		public float density = 2.0f;
	}
}
