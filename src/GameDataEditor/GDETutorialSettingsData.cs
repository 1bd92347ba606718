using System.Collections.Generic;
using GameDataEditor;

namespace GameDataEditor
{
	/// 
	/// Class containing GDE data for TutorialSettings
	/// 
	public class GDETutorialSettingsData : IGDEData
	{
#region Key Variables
		/// <summary>
		/// Each saved entry is stored under "&lt;record key&gt;_&lt;field name&gt;", so renaming a
		/// key leaves values saved under the old name unread.
		/// </summary>
		static string paramNameKey = "paramName";
		static string valueKey = "value";
#endregion
		
#region Members
		string _paramName;
		string _value;
#endregion
		
#region Constructors
		/// 
		/// Default constructor
		/// 
		public GDETutorialSettingsData()
		{
			_key = string.Empty;
			
		}
		/// 
		/// Constructor taking a data key
		/// 
		public GDETutorialSettingsData(string key)
		{
			this._key = key;
			
		}
#endregion
		
#region Public Variable Accessors
		
/// 
/// Gets or sets the "paramName" value.
/// Auto saves to GDE data store on set.
/// 

		public string paramName
		{
			get
			{
				return _paramName;
			}
			set
			{
				// The store is written only on a real change, so setting an equal value does not
				// trigger a save.
				if (_paramName != value)
				{
					_paramName = value;
					GDEDataManager.SetString(_key + "_" + paramNameKey, _paramName);

				}
			}
		}
		
		
		
		
/// 
/// Gets or sets the "value" value.
/// Auto saves to GDE data store on set.
/// 

		public string value
		{
			get
			{
				return _value;
			}
			set
			{
				if (_value != value)
				{
					_value = value;
					GDEDataManager.SetString(_key + "_" + valueKey, _value);

				}
			}
		}
		
		
		
		
#endregion
		
		
#region Public Interface Methods
		
		/// 
		/// Load data from a Dictionary
		/// 
		/// (Optional) The data key
		/// Dictionary of data
		override public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			this._key = dataKey;
			if (dict != null)
			{
				
				// Editor defaults load first, and saved player values then override them.
				dict.TryGetString(paramNameKey, out _paramName);
				dict.TryGetString(valueKey, out _value);
				
				LoadFromSavedData(dataKey);
			}
			else
			{
				LoadFromSavedData(dataKey);
			}
		}
		
		
		// Load values from previously saved data.
		override public void LoadFromSavedData(string dataKey)
		{
			this._key = dataKey;
			
			
			// The current field serves as the fallback, so a field with nothing saved keeps its
			// default.
			_paramName   = GDEDataManager.GetString(_key + "_" + paramNameKey, _paramName);
			_value   = GDEDataManager.GetString(_key + "_" + valueKey, _value);
				
		}
		
		
#region Variable Resetters
		
		/// 
		/// Resets "paramName" to it's editor default.
		/// 
		public void Reset_paramName()
		{
			// After the reset, the editor default is read back so the in-memory field matches the
			// store.
			GDEDataManager.ResetToDefault(this._key, paramNameKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			_data.TryGetString(paramNameKey, out _paramName);
		}
		
		/// 
		/// Resets "value" to it's editor default.
		/// 
		public void Reset_value()
		{
			GDEDataManager.ResetToDefault(this._key, valueKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			_data.TryGetString(valueKey, out _value);
		}
		
		
		/// 
		/// Resets All data to the it's editor default values
		/// 
		public void ResetAll()
		{
			GDEDataManager.ResetToDefault(this._key, paramNameKey);
			GDEDataManager.ResetToDefault(this._key, valueKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			
			// The full reload puts defaults and saved values back in the same order as the first
			// load.
			LoadFromDict(this._key, _data);
		}
#endregion
#endregion
	}
}
