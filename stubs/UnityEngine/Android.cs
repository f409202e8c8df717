// Stand-in for the Unity engine's Android bridge: AndroidJavaClass and AndroidJavaObject call a C# class
// of this assembly that stands in for the Java class of the same full name, by reflection.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

	public static class AndroidJNI
	{
		/// <summary>
		/// Attaches nothing and always returns 0, the value Unity returns on success after
		/// attaching the thread to the Java VM.
		/// </summary>
		public static int AttachCurrentThread() { return 0; }
	}

	public class AndroidJavaObject
	{
		internal object target;
		internal Type type;

		internal AndroidJavaObject(object target, Type type) { this.target = target; this.type = type; }

		internal static Type Find(string className)
		{
			Type t = typeof(AndroidJavaObject).Assembly.GetType(className);
			if (t == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return t;
		}
		static object[] Unwrap(object[] args)
		{
			object[] r = new object[args.Length];
			for (int i = 0; i < args.Length; i++) r[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).target : args[i];
			return r;
		}
		static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return value == null ? default(T) : (T)(object)new AndroidJavaObject(value, value.GetType());
			return value == null ? default(T) : (T)value;
		}

		object Invoke(string methodName, object[] args, bool isStatic)
		{
			object[] plain = Unwrap(args);
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				if (m.Name != methodName || m.GetParameters().Length != plain.Length) continue;
				ParameterInfo[] ps = m.GetParameters();
				bool fits = true;
				for (int i = 0; i < ps.Length && fits; i++) fits = plain[i] == null || ps[i].ParameterType.IsInstanceOfType(plain[i]);
				if (fits) return m.Invoke(isStatic ? null : target, plain);
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.FullName + "." + methodName);
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }
		public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(methodName, args, false)); }
		public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(methodName, args, true)); }
		public T GetStatic<T>(string fieldName)
		{
			MemberInfo[] found = type.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (found.Length == 0) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
			object v = found[0] is FieldInfo ? ((FieldInfo)found[0]).GetValue(null) : ((PropertyInfo)found[0]).GetValue(null, null);
			return Wrap<T>(v);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(null, Find(className)) { }
	}
}
