using System;
using System.Collections.Generic;

/// <summary>
/// Implemented by binding contexts whose disabled buttons explain themselves: ProButton asks the
/// context for the localization key of the message shown when an inactive button is tapped.
/// </summary>
public interface IInactiveButtonClickHandler
{
	/// <summary>
	/// Generators of message keys, keyed by button key.
	/// </summary>
	Dictionary<string, Func<string>> InactiveClickKeyGenerators { get; }

	string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary);
}
