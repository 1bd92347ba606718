using System.Collections.Generic;
using GameDataEditor;

namespace GameDataEditor
{
	/// 
	/// Class containing GDE data for TriggeredRewards
	/// 
	public class GDETriggeredRewardsData : IGDEData
	{
#region Key Variables
		/// <summary>
		/// Field names double as the suffix of each saved entry, so a saved value lives at
		/// "&lt;record key&gt;_&lt;field name&gt;"; renaming one orphans values already saved under
		/// the old name.
		/// </summary>
		static string isEnabledKey = "isEnabled";
		static string rewardIdKey = "rewardId";
		static string chestRewardKey = "chestReward";
		static string triggerConditionStringKey = "triggerConditionString";
#endregion
		
#region Members
		bool _isEnabled;
		string _rewardId;
		string _chestReward;
		string _triggerConditionString;
#endregion
		
#region Constructors
		/// 
		/// Default constructor
		/// 
		public GDETriggeredRewardsData()
		{
			_key = string.Empty;
			
		}
		/// 
		/// Constructor taking a data key
		/// 
		public GDETriggeredRewardsData(string key)
		{
			this._key = key;
			
		}
#endregion
		
#region Public Variable Accessors
		
/// 
/// Gets or sets the "isEnabled" value.
/// Auto saves to GDE data store on set.
/// 

		public bool isEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				// Saving happens only when the value actually changes, so assigning the current
				// value costs no write.
				if (_isEnabled != value)
				{
					_isEnabled = value;
					GDEDataManager.SetBool(_key + "_" + isEnabledKey, _isEnabled);

				}
			}
		}
		
		
		
		
/// 
/// Gets or sets the "rewardId" value.
/// Auto saves to GDE data store on set.
/// 

		public string rewardId
		{
			get
			{
				return _rewardId;
			}
			set
			{
				if (_rewardId != value)
				{
					_rewardId = value;
					GDEDataManager.SetString(_key + "_" + rewardIdKey, _rewardId);

				}
			}
		}
		
		
		
		
/// 
/// Gets or sets the "chestReward" value.
/// Auto saves to GDE data store on set.
/// 

		public string chestReward
		{
			get
			{
				return _chestReward;
			}
			set
			{
				if (_chestReward != value)
				{
					_chestReward = value;
					GDEDataManager.SetString(_key + "_" + chestRewardKey, _chestReward);

				}
			}
		}
		
		
		
		
/// 
/// Gets or sets the "triggerConditionString" value.
/// Auto saves to GDE data store on set.
/// 

		public string triggerConditionString
		{
			get
			{
				return _triggerConditionString;
			}
			set
			{
				if (_triggerConditionString != value)
				{
					_triggerConditionString = value;
					GDEDataManager.SetString(_key + "_" + triggerConditionStringKey, _triggerConditionString);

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
			// The key is set before loading so that later setters and resetters save under the
			// same record key.
			this._key = dataKey;
			if (dict != null)
			{
				
				// Editor defaults load first, then saved player values override them; reversing
				// the order would discard the player's changes.
				dict.TryGetBool(isEnabledKey, out _isEnabled);
				dict.TryGetString(rewardIdKey, out _rewardId);
				dict.TryGetString(chestRewardKey, out _chestReward);
				dict.TryGetString(triggerConditionStringKey, out _triggerConditionString);
				
				LoadFromSavedData(dataKey);
			}
			else
			{
				// With no dictionary, fields keep whatever they held and only saved values are
				// applied over them.
				LoadFromSavedData(dataKey);
			}
		}
		
		
		// Load values from previously saved data.
		override public void LoadFromSavedData(string dataKey)
		{
			this._key = dataKey;
			
			
			// The current field value is passed as the fallback, so a field with nothing saved
			// keeps its editor default.
			_isEnabled   = GDEDataManager.GetBool(_key + "_" + isEnabledKey, _isEnabled);
			_rewardId   = GDEDataManager.GetString(_key + "_" + rewardIdKey, _rewardId);
			_chestReward   = GDEDataManager.GetString(_key + "_" + chestRewardKey, _chestReward);
			_triggerConditionString   = GDEDataManager.GetString(_key + "_" + triggerConditionStringKey, _triggerConditionString);
				
		}
		
		
#region Variable Resetters
		
		/// 
		/// Resets "isEnabled" to it's editor default.
		/// 
		public void Reset_isEnabled()
		{
			// The stored value is reset first and the editor default is then read back, so the
			// field and the data store agree afterwards.
			GDEDataManager.ResetToDefault(this._key, isEnabledKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			_data.TryGetBool(isEnabledKey, out _isEnabled);
		}
		
		/// 
		/// Resets "rewardId" to it's editor default.
		/// 
		public void Reset_rewardId()
		{
			GDEDataManager.ResetToDefault(this._key, rewardIdKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			_data.TryGetString(rewardIdKey, out _rewardId);
		}
		
		/// 
		/// Resets "chestReward" to it's editor default.
		/// 
		public void Reset_chestReward()
		{
			GDEDataManager.ResetToDefault(this._key, chestRewardKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			_data.TryGetString(chestRewardKey, out _chestReward);
		}
		
		/// 
		/// Resets "triggerConditionString" to it's editor default.
		/// 
		public void Reset_triggerConditionString()
		{
			GDEDataManager.ResetToDefault(this._key, triggerConditionStringKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			_data.TryGetString(triggerConditionStringKey, out _triggerConditionString);
		}
		
		
		/// 
		/// Resets All data to the it's editor default values
		/// 
		public void ResetAll()
		{
			// The reset order does not matter, since every field is reset before anything is
			// reloaded.
			GDEDataManager.ResetToDefault(this._key, rewardIdKey);
			GDEDataManager.ResetToDefault(this._key, isEnabledKey);
			GDEDataManager.ResetToDefault(this._key, chestRewardKey);
			GDEDataManager.ResetToDefault(this._key, triggerConditionStringKey);
			
			Dictionary<string, object> _data;
			GDEDataManager.Get(_key, out _data);
			
			// Reloading through LoadFromDict reapplies defaults and then any saved values, so
			// every field is refreshed in one pass.
			LoadFromDict(this._key, _data);
		}
#endregion
#endregion
	}
}
