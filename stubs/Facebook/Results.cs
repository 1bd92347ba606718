// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces the game's callbacks read
// (Error, Cancelled, ResultDictionary), AccessToken.CurrentAccessToken, and the dictionary TryGetValue<T> helper.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		bool Cancelled { get; }

		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}

	internal abstract class ResultBase : IResult
	{
		protected ResultBase(string error, bool cancelled, IDictionary<string, object> resultDictionary)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = resultDictionary;
		}

		public string Error { get; private set; }

		public bool Cancelled { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }
	}

	internal class LoginResult : ResultBase, ILoginResult
	{
		public LoginResult(string error, bool cancelled, AccessToken token)
			: base(error, cancelled, token == null ? null : new Dictionary<string, object> { { "access_token", token.TokenString }, { "user_id", token.UserId } })
		{
		}
	}

	internal class GraphResult : ResultBase, IGraphResult
	{
		public GraphResult(string error, IDictionary<string, object> resultDictionary)
			: base(error, false, resultDictionary)
		{
		}
	}

	internal class AppRequestResult : ResultBase, IAppRequestResult
	{
		public AppRequestResult(string error, IDictionary<string, object> resultDictionary)
			: base(error, false, resultDictionary)
		{
		}
	}

	public static class ResultDictionaryExtensions
	{
		/// <summary>
		/// True when the key is there and its value is a T; value is then that value, else default(T).
		/// </summary>
		public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary.TryGetValue(key, out found) && found is T)
			{
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}
	}
}
