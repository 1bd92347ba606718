// Stand-in for UnityEngine.Assertions.Assert and AssertionException: a failed assertion is logged as LogType.Assert
// (raiseExceptions false, Unity's default) or thrown as AssertionException when raiseExceptions is set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		readonly string m_UserMessage;

		public AssertionException(string message, string userMessage) : base(message)
		{
			m_UserMessage = userMessage;
		}

		public override string Message
		{
			get
			{
				string m = base.Message;
				if (m_UserMessage != null) m = m + "\n" + m_UserMessage;
				return m;
			}
		}
	}

	/// <summary>
	/// Unity marks these methods as compiled only when UNITY_ASSERTIONS is defined, so release
	/// builds drop the calls. This stub has no such condition, so every call runs and can log or
	/// throw.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
		}

		static bool IsNullValue(object value)
		{
			if (value is Object) return (Object)value == null;
			return value == null;
		}

		public static void IsNotNull(object value) { IsNotNull(value, null); }

		public static void IsNotNull(object value, string message)
		{
			if (IsNullValue(value)) Fail("Assertion failure. Value was Null", message);
		}

		public static void IsNull(object value) { IsNull(value, null); }

		public static void IsNull(object value, string message)
		{
			if (!IsNullValue(value)) Fail("Assertion failure. Value was not Null", message);
		}

		public static void IsTrue(bool condition) { IsTrue(condition, null); }

		public static void IsTrue(bool condition, string message)
		{
			if (!condition) Fail("Assertion failure. Value was False", message);
		}

		public static void IsFalse(bool condition) { IsFalse(condition, null); }

		public static void IsFalse(bool condition, string message)
		{
			if (condition) Fail("Assertion failure. Value was True", message);
		}

		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!EqualityComparer<T>.Default.Equals(actual, expected))
				Fail("Assertion failure. Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}

		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }

		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(actual, expected))
				Fail("Assertion failure. Values are equal.\nExpected: " + expected + " != " + actual, message);
		}
	}
}
