/*
 * Holds one record made of a boolean flag, a name and 135 numbered string slots. Values are cached
 * in private serialized fields, and every change is mirrored into GDEDataManager's saved data
 * under a composite key: the record key, an underscore, then the field name. LoadFromDict fills
 * the fields from a dictionary and then calls LoadFromSavedData, which re-reads each field through
 * GDEDataManager, passing the dictionary value as the second argument. The Reset_ methods and
 * ResetAll ask GDEDataManager to restore stored defaults and then re-read fields. Every path
 * relies on the inherited _key, which a constructor or a load call must set first.
 */
using GameDataEditor;
using System.Collections.Generic;
namespace GameDataEditor
{
	/// <summary>
	/// Lets Unity serialize instances, which includes the private fields tagged SerializeField
	/// below. The static key strings are not part of that, because Unity does not serialize static
	/// fields.
	/// </summary>
	[System.Serializable]
	public class GDEChestCardsGroupData : GameDataEditor.IGDEData
	{
		/// <summary>
		/// Creates an unbound record. _key becomes the empty string, and every data field keeps its
		/// language default until LoadFromDict or LoadFromSavedData runs: false for the flag, null
		/// for name and all slots.
		/// </summary>
		public GDEChestCardsGroupData()
		{
			// With the empty key, any setter called before a load builds saved keys that begin
			// with the underscore, such as "_name" or "_toDraw_1". Those writes are not tied to
			// any named record.
			_key = string.Empty;
		}
		
		/// <summary>
		/// Binds the record to a key but reads nothing, so every field stays false or null. Callers
		/// normally follow this with LoadFromDict or LoadFromSavedData before reading any property.
		/// </summary>
		public GDEChestCardsGroupData(string key)
		{
			// The key is stored as given. A null key acts like an empty one in the concatenations
			// below, because C# treats a null operand of string + as empty text.
			_key = key;
		}
		/// <summary>
		/// SerializeField lets Unity serialize this private backing field. The getter can then
		/// return a value Unity restored, as well as one set by a load, a reset or the setter.
		/// </summary>
		[UnityEngine.SerializeField]
		private bool _forceJustGiveCards;
		/// <summary>
		/// This text serves as the entry name read from the dictionary in LoadFromDict and
		/// Reset_forceJustGiveCards. It is also the suffix of the saved key. Changing the text
		/// changes where existing saved values are looked up.
		/// </summary>
		private static string forceJustGiveCardsKey = "forceJustGiveCards";
		/// <summary>
		/// The getter returns only the cached field and never calls into GDEDataManager. A value
		/// changed directly in saved data stays invisible here until a load method runs again.
		/// </summary>
		public bool forceJustGiveCards
		{
			get { return _forceJustGiveCards; }
			set 
			{
				// Equal assignments skip the save call entirely. For example, setting true while
				// the flag is already true writes nothing.
				if (_forceJustGiveCards != value)
				{
					_forceJustGiveCards = value;
					// The saved key is the record key, an underscore, then the field name, so _key
					// "chestA" writes to "chestA_forceJustGiveCards". The field is assigned before
					// this call, so if the call throws, the getter already returns the new value.
					GDEDataManager.SetBool( _key + "_" + forceJustGiveCardsKey, _forceJustGiveCards);
				}
			}
		}
		/// <summary>
		/// Starts null on a new instance. It changes only through the setter, LoadFromDict,
		/// LoadFromSavedData, Reset_name or ResetAll.
		/// </summary>
		[UnityEngine.SerializeField]
		private string _name;
		/// <summary>
		/// The same text is the dictionary entry that LoadFromDict and Reset_name read, and the
		/// suffix of the saved key "&lt;_key&gt;_name".
		/// </summary>
		private static string nameKey = "name";
		/// <summary>
		/// Returns whatever the last load, reset or assignment left in _name, which is null right
		/// after construction.
		/// </summary>
		public string name
		{
			get { return _name; }
			set 
			{
				// String != compares characters ordinally and case-sensitively. Replacing "Box"
				// with "box" counts as a change and is written, while a different string object
				// holding the same characters is not.
				if (_name != value)
				{
					_name = value;
					// For example, with _key "chestA", assigning "Gold" stores under
					// "chestA_name"; assigning "Gold" again is stopped by the check above.
					GDEDataManager.SetString( _key + "_" + nameKey, _name);
				}
			}
		}
		/// <summary>
		/// This begins the first of 135 numbered slots, toDraw_1 through toDraw_135. Each one
		/// repeats the pattern used for name: a serialized backing field, a static key text
		/// "toDraw_N", and a change-checked setter that writes "&lt;_key&gt;_toDraw_N".
		/// </summary>
		[UnityEngine.SerializeField]
		private string _toDraw_1;
		private static string toDraw_1Key = "toDraw_1";
		/// <summary>
		/// The number in the name is the only link between slots, and nothing here ties one slot to
		/// another. Clearing toDraw_1 does not shift the later slots down.
		/// </summary>
		public string toDraw_1
		{
			get { return _toDraw_1; }
			set 
			{
				// != treats null as unequal to any non-null string, including the empty string. A
				// change from null to text, or from text to null, therefore passes this check and
				// is written.
				if (_toDraw_1 != value)
				{
					_toDraw_1 = value;
					// With _key "chestA", this writes "chestA_toDraw_1": the separator goes
					// between the record key and the field name, so the slot number ends the saved
					// key.
					GDEDataManager.SetString( _key + "_" + toDraw_1Key, _toDraw_1);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_2;
		private static string toDraw_2Key = "toDraw_2";
		/// <summary>
		/// Saved and dictionary lookups use the whole key text. With _key "chestA", slot 2 lives at
		/// "chestA_toDraw_2", distinct from "chestA_toDraw_20" and "chestA_toDraw_21".
		/// </summary>
		public string toDraw_2
		{
			get { return _toDraw_2; }
			set 
			{
				if (_toDraw_2 != value)
				{
					_toDraw_2 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_2Key, _toDraw_2);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_3;
		private static string toDraw_3Key = "toDraw_3";
		public string toDraw_3
		{
			get { return _toDraw_3; }
			set 
			{
				// Assigning "" to a slot that holds null counts as a change and hands "" to
				// SetString. Assigning "" again afterwards writes nothing.
				if (_toDraw_3 != value)
				{
					_toDraw_3 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_3Key, _toDraw_3);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_4;
		private static string toDraw_4Key = "toDraw_4";
		/// <summary>
		/// Only this setter writes slot 4 to saved data. LoadFromDict, LoadFromSavedData and
		/// Reset_toDraw_4 assign _toDraw_4 directly, so loading or resetting never triggers a
		/// SetString call.
		/// </summary>
		public string toDraw_4
		{
			get { return _toDraw_4; }
			set 
			{
				if (_toDraw_4 != value)
				{
					_toDraw_4 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_4Key, _toDraw_4);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_5;
		/// <summary>
		/// One static text serves every instance. Records with _key "chestA" and "chestB" store
		/// slot 5 under "chestA_toDraw_5" and "chestB_toDraw_5"; only the instance key separates
		/// them.
		/// </summary>
		private static string toDraw_5Key = "toDraw_5";
		public string toDraw_5
		{
			get { return _toDraw_5; }
			set 
			{
				if (_toDraw_5 != value)
				{
					_toDraw_5 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_5Key, _toDraw_5);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_6;
		private static string toDraw_6Key = "toDraw_6";
		public string toDraw_6
		{
			get { return _toDraw_6; }
			set 
			{
				// The comparison is against the cached field, not against saved data. If saved
				// data was changed elsewhere since the last load, assigning the cached value again
				// writes nothing, even though storage holds something else.
				if (_toDraw_6 != value)
				{
					_toDraw_6 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_6Key, _toDraw_6);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_7;
		private static string toDraw_7Key = "toDraw_7";
		/// <summary>
		/// The value is not checked at all. Any text, including whitespace or an unknown
		/// identifier, is cached and handed to SetString unchanged.
		/// </summary>
		public string toDraw_7
		{
			get { return _toDraw_7; }
			set 
			{
				if (_toDraw_7 != value)
				{
					_toDraw_7 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_7Key, _toDraw_7);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_8;
		private static string toDraw_8Key = "toDraw_8";
		public string toDraw_8
		{
			get { return _toDraw_8; }
			set 
			{
				if (_toDraw_8 != value)
				{
					// The field is updated before the write. Code that reads toDraw_8 right after
					// assigning it sees the new value whatever GDEDataManager does with the write.
					_toDraw_8 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_8Key, _toDraw_8);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_9;
		private static string toDraw_9Key = "toDraw_9";
		/// <summary>
		/// Slots are separate properties, not an array. Code that wants to visit all 135 has to
		/// name each one, because toDraw_9 cannot be reached through an index value of 9.
		/// </summary>
		public string toDraw_9
		{
			get { return _toDraw_9; }
			set 
			{
				if (_toDraw_9 != value)
				{
					_toDraw_9 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_9Key, _toDraw_9);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_10;
		/// <summary>
		/// First two-digit slot. Its key text is its own literal, so renaming slots means editing
		/// this literal, the matching LoadFromDict and LoadFromSavedData lines, Reset_toDraw_10 and
		/// the ResetAll entry together.
		/// </summary>
		private static string toDraw_10Key = "toDraw_10";
		public string toDraw_10
		{
			get { return _toDraw_10; }
			set 
			{
				if (_toDraw_10 != value)
				{
					_toDraw_10 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_10Key, _toDraw_10);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_11;
		private static string toDraw_11Key = "toDraw_11";
		public string toDraw_11
		{
			get { return _toDraw_11; }
			set 
			{
				if (_toDraw_11 != value)
				{
					_toDraw_11 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_11Key, _toDraw_11);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_12;
		private static string toDraw_12Key = "toDraw_12";
		/// <summary>
		/// For example, with _key "starter", setting toDraw_12 to "Shield" writes
		/// "starter_toDraw_12"; setting "Shield" a second time is skipped.
		/// </summary>
		public string toDraw_12
		{
			get { return _toDraw_12; }
			set 
			{
				if (_toDraw_12 != value)
				{
					_toDraw_12 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_12Key, _toDraw_12);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_13;
		private static string toDraw_13Key = "toDraw_13";
		public string toDraw_13
		{
			get { return _toDraw_13; }
			set 
			{
				// Because the check is case-sensitive, replacing "shield" with "Shield" causes a
				// write. Replacing "Shield" with an identical "Shield" does not.
				if (_toDraw_13 != value)
				{
					_toDraw_13 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_13Key, _toDraw_13);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_14;
		private static string toDraw_14Key = "toDraw_14";
		public string toDraw_14
		{
			get { return _toDraw_14; }
			set 
			{
				if (_toDraw_14 != value)
				{
					_toDraw_14 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_14Key, _toDraw_14);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_15;
		private static string toDraw_15Key = "toDraw_15";
		/// <summary>
		/// Before any load, the record key may still be empty, and then this setter writes
		/// "_toDraw_15". Running LoadFromDict or LoadFromSavedData first ties writes to the
		/// intended record.
		/// </summary>
		public string toDraw_15
		{
			get { return _toDraw_15; }
			set 
			{
				if (_toDraw_15 != value)
				{
					_toDraw_15 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_15Key, _toDraw_15);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_16;
		private static string toDraw_16Key = "toDraw_16";
		public string toDraw_16
		{
			get { return _toDraw_16; }
			set 
			{
				if (_toDraw_16 != value)
				{
					_toDraw_16 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_16Key, _toDraw_16);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_17;
		private static string toDraw_17Key = "toDraw_17";
		public string toDraw_17
		{
			get { return _toDraw_17; }
			set 
			{
				if (_toDraw_17 != value)
				{
					_toDraw_17 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_17Key, _toDraw_17);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_18;
		private static string toDraw_18Key = "toDraw_18";
		public string toDraw_18
		{
			get { return _toDraw_18; }
			set 
			{
				if (_toDraw_18 != value)
				{
					_toDraw_18 = value;
					// Setting a slot to null after it held text passes null to SetString. What
					// storage does with a null string is decided inside GDEDataManager, not here.
					GDEDataManager.SetString( _key + "_" + toDraw_18Key, _toDraw_18);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_19;
		private static string toDraw_19Key = "toDraw_19";
		public string toDraw_19
		{
			get { return _toDraw_19; }
			set 
			{
				if (_toDraw_19 != value)
				{
					_toDraw_19 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_19Key, _toDraw_19);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_20;
		private static string toDraw_20Key = "toDraw_20";
		/// <summary>
		/// On a fresh instance, a slot no source has filled returns null. A test against "" alone
		/// does not catch that case.
		/// </summary>
		public string toDraw_20
		{
			get { return _toDraw_20; }
			set 
			{
				if (_toDraw_20 != value)
				{
					_toDraw_20 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_20Key, _toDraw_20);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_21;
		private static string toDraw_21Key = "toDraw_21";
		public string toDraw_21
		{
			get { return _toDraw_21; }
			set 
			{
				if (_toDraw_21 != value)
				{
					_toDraw_21 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_21Key, _toDraw_21);
				}
			}
		}
		/// <summary>
		/// The serialized copy of _toDraw_22 and the saved-data copy are separate. The field holds
		/// what Unity restored until a load method replaces it with what GDEDataManager returns.
		/// </summary>
		[UnityEngine.SerializeField]
		private string _toDraw_22;
		private static string toDraw_22Key = "toDraw_22";
		public string toDraw_22
		{
			get { return _toDraw_22; }
			set 
			{
				if (_toDraw_22 != value)
				{
					_toDraw_22 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_22Key, _toDraw_22);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_23;
		private static string toDraw_23Key = "toDraw_23";
		public string toDraw_23
		{
			get { return _toDraw_23; }
			set 
			{
				if (_toDraw_23 != value)
				{
					_toDraw_23 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_23Key, _toDraw_23);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_24;
		private static string toDraw_24Key = "toDraw_24";
		/// <summary>
		/// Reads are cheap field accesses, so code that reads toDraw_24 repeatedly does no storage
		/// work. It also sees no storage change made since the last load.
		/// </summary>
		public string toDraw_24
		{
			get { return _toDraw_24; }
			set 
			{
				if (_toDraw_24 != value)
				{
					_toDraw_24 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_24Key, _toDraw_24);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_25;
		private static string toDraw_25Key = "toDraw_25";
		public string toDraw_25
		{
			get { return _toDraw_25; }
			set 
			{
				// Repeated assignments of an unchanged value cost only this string comparison. No
				// saved key is built and no write happens.
				if (_toDraw_25 != value)
				{
					_toDraw_25 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_25Key, _toDraw_25);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_26;
		private static string toDraw_26Key = "toDraw_26";
		public string toDraw_26
		{
			get { return _toDraw_26; }
			set 
			{
				if (_toDraw_26 != value)
				{
					_toDraw_26 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_26Key, _toDraw_26);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_27;
		private static string toDraw_27Key = "toDraw_27";
		public string toDraw_27
		{
			get { return _toDraw_27; }
			set 
			{
				if (_toDraw_27 != value)
				{
					_toDraw_27 = value;
					// Each changed write builds its saved key with two concatenations, for example
					// "chestA" + "_" + "toDraw_27". Unchanged writes build nothing.
					GDEDataManager.SetString( _key + "_" + toDraw_27Key, _toDraw_27);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_28;
		private static string toDraw_28Key = "toDraw_28";
		public string toDraw_28
		{
			get { return _toDraw_28; }
			set 
			{
				if (_toDraw_28 != value)
				{
					_toDraw_28 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_28Key, _toDraw_28);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_29;
		private static string toDraw_29Key = "toDraw_29";
		public string toDraw_29
		{
			get { return _toDraw_29; }
			set 
			{
				if (_toDraw_29 != value)
				{
					_toDraw_29 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_29Key, _toDraw_29);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_30;
		private static string toDraw_30Key = "toDraw_30";
		/// <summary>
		/// Assigning through this property is the only way for outside code to change slot 30 that
		/// also updates saved data. The backing field is private.
		/// </summary>
		public string toDraw_30
		{
			get { return _toDraw_30; }
			set 
			{
				if (_toDraw_30 != value)
				{
					_toDraw_30 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_30Key, _toDraw_30);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_31;
		private static string toDraw_31Key = "toDraw_31";
		public string toDraw_31
		{
			get { return _toDraw_31; }
			set 
			{
				if (_toDraw_31 != value)
				{
					_toDraw_31 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_31Key, _toDraw_31);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_32;
		private static string toDraw_32Key = "toDraw_32";
		/// <summary>
		/// Slot 32 follows the same rule as every other slot: after LoadFromDict with _key
		/// "group7", its value comes from the dictionary entry "toDraw_32", then from whatever
		/// GetString returns for "group7_toDraw_32".
		/// </summary>
		public string toDraw_32
		{
			get { return _toDraw_32; }
			set 
			{
				if (_toDraw_32 != value)
				{
					_toDraw_32 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_32Key, _toDraw_32);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_33;
		private static string toDraw_33Key = "toDraw_33";
		public string toDraw_33
		{
			get { return _toDraw_33; }
			set 
			{
				if (_toDraw_33 != value)
				{
					_toDraw_33 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_33Key, _toDraw_33);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_34;
		/// <summary>
		/// The key text matches the property name exactly. LoadFromDict reads the dictionary entry
		/// "toDraw_34", not "_toDraw_34" or any prefixed form.
		/// </summary>
		private static string toDraw_34Key = "toDraw_34";
		public string toDraw_34
		{
			get { return _toDraw_34; }
			set 
			{
				if (_toDraw_34 != value)
				{
					_toDraw_34 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_34Key, _toDraw_34);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_35;
		private static string toDraw_35Key = "toDraw_35";
		public string toDraw_35
		{
			get { return _toDraw_35; }
			set 
			{
				if (_toDraw_35 != value)
				{
					_toDraw_35 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_35Key, _toDraw_35);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_36;
		private static string toDraw_36Key = "toDraw_36";
		/// <summary>
		/// Setting the same slot on two instances that share one _key writes to the same saved key,
		/// "&lt;_key&gt;_toDraw_36". The later write is the one left in storage, while each
		/// instance keeps its own cached copy.
		/// </summary>
		public string toDraw_36
		{
			get { return _toDraw_36; }
			set 
			{
				if (_toDraw_36 != value)
				{
					_toDraw_36 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_36Key, _toDraw_36);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_37;
		private static string toDraw_37Key = "toDraw_37";
		public string toDraw_37
		{
			get { return _toDraw_37; }
			set 
			{
				if (_toDraw_37 != value)
				{
					_toDraw_37 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_37Key, _toDraw_37);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_38;
		private static string toDraw_38Key = "toDraw_38";
		public string toDraw_38
		{
			get { return _toDraw_38; }
			set 
			{
				// A change from null to null or from "Axe" to "Axe" fails this test, so the
				// composite key is never built for those assignments.
				if (_toDraw_38 != value)
				{
					_toDraw_38 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_38Key, _toDraw_38);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_39;
		private static string toDraw_39Key = "toDraw_39";
		public string toDraw_39
		{
			get { return _toDraw_39; }
			set 
			{
				if (_toDraw_39 != value)
				{
					_toDraw_39 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_39Key, _toDraw_39);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_40;
		private static string toDraw_40Key = "toDraw_40";
		/// <summary>
		/// Slots carry no count or end marker. Code that treats toDraw_40 as filled has to decide
		/// for itself whether null and "" mean empty.
		/// </summary>
		public string toDraw_40
		{
			get { return _toDraw_40; }
			set 
			{
				if (_toDraw_40 != value)
				{
					_toDraw_40 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_40Key, _toDraw_40);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_41;
		private static string toDraw_41Key = "toDraw_41";
		public string toDraw_41
		{
			get { return _toDraw_41; }
			set 
			{
				if (_toDraw_41 != value)
				{
					_toDraw_41 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_41Key, _toDraw_41);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_42;
		private static string toDraw_42Key = "toDraw_42";
		public string toDraw_42
		{
			get { return _toDraw_42; }
			set 
			{
				if (_toDraw_42 != value)
				{
					_toDraw_42 = value;
					// With _key "chestB", a changed value is written to "chestB_toDraw_42".
					// Reset_toDraw_42 later asks for the default of the same field by passing
					// "chestB" and "toDraw_42" separately.
					GDEDataManager.SetString( _key + "_" + toDraw_42Key, _toDraw_42);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_43;
		private static string toDraw_43Key = "toDraw_43";
		public string toDraw_43
		{
			get { return _toDraw_43; }
			set 
			{
				if (_toDraw_43 != value)
				{
					_toDraw_43 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_43Key, _toDraw_43);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_44;
		private static string toDraw_44Key = "toDraw_44";
		public string toDraw_44
		{
			get { return _toDraw_44; }
			set 
			{
				if (_toDraw_44 != value)
				{
					_toDraw_44 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_44Key, _toDraw_44);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_45;
		private static string toDraw_45Key = "toDraw_45";
		/// <summary>
		/// The getter never triggers loading. On an instance created with the string constructor
		/// but never loaded, toDraw_45 returns null even if saved data exists for that key.
		/// </summary>
		public string toDraw_45
		{
			get { return _toDraw_45; }
			set 
			{
				if (_toDraw_45 != value)
				{
					_toDraw_45 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_45Key, _toDraw_45);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_46;
		private static string toDraw_46Key = "toDraw_46";
		public string toDraw_46
		{
			get { return _toDraw_46; }
			set 
			{
				if (_toDraw_46 != value)
				{
					_toDraw_46 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_46Key, _toDraw_46);
				}
			}
		}
		/// <summary>
		/// Like every backing field here, _toDraw_47 is private and serialized. Outside code
		/// reaches it only through toDraw_47, which keeps the cache and saved data in step on each
		/// change.
		/// </summary>
		[UnityEngine.SerializeField]
		private string _toDraw_47;
		private static string toDraw_47Key = "toDraw_47";
		public string toDraw_47
		{
			get { return _toDraw_47; }
			set 
			{
				if (_toDraw_47 != value)
				{
					_toDraw_47 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_47Key, _toDraw_47);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_48;
		private static string toDraw_48Key = "toDraw_48";
		public string toDraw_48
		{
			get { return _toDraw_48; }
			set 
			{
				if (_toDraw_48 != value)
				{
					_toDraw_48 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_48Key, _toDraw_48);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_49;
		private static string toDraw_49Key = "toDraw_49";
		public string toDraw_49
		{
			get { return _toDraw_49; }
			set 
			{
				if (_toDraw_49 != value)
				{
					_toDraw_49 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_49Key, _toDraw_49);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_50;
		private static string toDraw_50Key = "toDraw_50";
		/// <summary>
		/// Slot 50 sits in the middle of the range. Its dictionary read, saved-data read, reset
		/// method and ResetAll entry all use toDraw_50Key, so those four paths cannot disagree
		/// about the field name.
		/// </summary>
		public string toDraw_50
		{
			get { return _toDraw_50; }
			set 
			{
				if (_toDraw_50 != value)
				{
					_toDraw_50 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_50Key, _toDraw_50);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_51;
		private static string toDraw_51Key = "toDraw_51";
		public string toDraw_51
		{
			get { return _toDraw_51; }
			set 
			{
				if (_toDraw_51 != value)
				{
					_toDraw_51 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_51Key, _toDraw_51);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_52;
		private static string toDraw_52Key = "toDraw_52";
		public string toDraw_52
		{
			get { return _toDraw_52; }
			set 
			{
				// Only the value is compared, not _key. If _key changed through a new load while
				// the cached value stayed equal, assigning that value writes nothing under the new
				// key.
				if (_toDraw_52 != value)
				{
					_toDraw_52 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_52Key, _toDraw_52);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_53;
		private static string toDraw_53Key = "toDraw_53";
		public string toDraw_53
		{
			get { return _toDraw_53; }
			set 
			{
				if (_toDraw_53 != value)
				{
					_toDraw_53 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_53Key, _toDraw_53);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_54;
		private static string toDraw_54Key = "toDraw_54";
		public string toDraw_54
		{
			get { return _toDraw_54; }
			set 
			{
				if (_toDraw_54 != value)
				{
					_toDraw_54 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_54Key, _toDraw_54);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_55;
		private static string toDraw_55Key = "toDraw_55";
		/// <summary>
		/// For example, with _key "starter", toDraw_55 = "Bolt" on a slot holding "Bolt" does
		/// nothing; toDraw_55 = "Bolt2" writes "starter_toDraw_55".
		/// </summary>
		public string toDraw_55
		{
			get { return _toDraw_55; }
			set 
			{
				if (_toDraw_55 != value)
				{
					_toDraw_55 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_55Key, _toDraw_55);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_56;
		private static string toDraw_56Key = "toDraw_56";
		public string toDraw_56
		{
			get { return _toDraw_56; }
			set 
			{
				if (_toDraw_56 != value)
				{
					_toDraw_56 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_56Key, _toDraw_56);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_57;
		private static string toDraw_57Key = "toDraw_57";
		public string toDraw_57
		{
			get { return _toDraw_57; }
			set 
			{
				if (_toDraw_57 != value)
				{
					_toDraw_57 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_57Key, _toDraw_57);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_58;
		private static string toDraw_58Key = "toDraw_58";
		public string toDraw_58
		{
			get { return _toDraw_58; }
			set 
			{
				if (_toDraw_58 != value)
				{
					// Assignment happens inside the change check, so the field and saved data move
					// together only when the value actually differs.
					_toDraw_58 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_58Key, _toDraw_58);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_59;
		private static string toDraw_59Key = "toDraw_59";
		public string toDraw_59
		{
			get { return _toDraw_59; }
			set 
			{
				if (_toDraw_59 != value)
				{
					_toDraw_59 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_59Key, _toDraw_59);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_60;
		private static string toDraw_60Key = "toDraw_60";
		/// <summary>
		/// There is no bulk setter. Filling slots 1 to 60 from code means 60 property assignments,
		/// each doing its own comparison and, when changed, its own SetString call.
		/// </summary>
		public string toDraw_60
		{
			get { return _toDraw_60; }
			set 
			{
				if (_toDraw_60 != value)
				{
					_toDraw_60 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_60Key, _toDraw_60);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_61;
		private static string toDraw_61Key = "toDraw_61";
		public string toDraw_61
		{
			get { return _toDraw_61; }
			set 
			{
				if (_toDraw_61 != value)
				{
					_toDraw_61 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_61Key, _toDraw_61);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_62;
		private static string toDraw_62Key = "toDraw_62";
		public string toDraw_62
		{
			get { return _toDraw_62; }
			set 
			{
				if (_toDraw_62 != value)
				{
					_toDraw_62 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_62Key, _toDraw_62);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_63;
		/// <summary>
		/// Being static, the key text is set once for the type, and every instance reads the same
		/// "toDraw_63" when building dictionary, saved or reset keys.
		/// </summary>
		private static string toDraw_63Key = "toDraw_63";
		public string toDraw_63
		{
			get { return _toDraw_63; }
			set 
			{
				if (_toDraw_63 != value)
				{
					_toDraw_63 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_63Key, _toDraw_63);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_64;
		private static string toDraw_64Key = "toDraw_64";
		public string toDraw_64
		{
			get { return _toDraw_64; }
			set 
			{
				if (_toDraw_64 != value)
				{
					_toDraw_64 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_64Key, _toDraw_64);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_65;
		private static string toDraw_65Key = "toDraw_65";
		/// <summary>
		/// Saved key for this slot under record "chestA": "chestA_toDraw_65". LoadFromSavedData
		/// reads the same composite key back.
		/// </summary>
		public string toDraw_65
		{
			get { return _toDraw_65; }
			set 
			{
				if (_toDraw_65 != value)
				{
					_toDraw_65 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_65Key, _toDraw_65);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_66;
		private static string toDraw_66Key = "toDraw_66";
		public string toDraw_66
		{
			get { return _toDraw_66; }
			set 
			{
				if (_toDraw_66 != value)
				{
					_toDraw_66 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_66Key, _toDraw_66);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_67;
		private static string toDraw_67Key = "toDraw_67";
		public string toDraw_67
		{
			get { return _toDraw_67; }
			set 
			{
				if (_toDraw_67 != value)
				{
					_toDraw_67 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_67Key, _toDraw_67);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_68;
		private static string toDraw_68Key = "toDraw_68";
		public string toDraw_68
		{
			get { return _toDraw_68; }
			set 
			{
				// The comparison uses string equality, not reference identity. A value rebuilt
				// from parts, such as "Ice" + "Bolt" compared with "IceBolt", is seen as
				// unchanged.
				if (_toDraw_68 != value)
				{
					_toDraw_68 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_68Key, _toDraw_68);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_69;
		private static string toDraw_69Key = "toDraw_69";
		public string toDraw_69
		{
			get { return _toDraw_69; }
			set 
			{
				if (_toDraw_69 != value)
				{
					_toDraw_69 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_69Key, _toDraw_69);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_70;
		private static string toDraw_70Key = "toDraw_70";
		/// <summary>
		/// Like every slot, toDraw_70 can hold text of any length. Nothing here caps it or trims
		/// it.
		/// </summary>
		public string toDraw_70
		{
			get { return _toDraw_70; }
			set 
			{
				if (_toDraw_70 != value)
				{
					_toDraw_70 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_70Key, _toDraw_70);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_71;
		private static string toDraw_71Key = "toDraw_71";
		public string toDraw_71
		{
			get { return _toDraw_71; }
			set 
			{
				if (_toDraw_71 != value)
				{
					_toDraw_71 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_71Key, _toDraw_71);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_72;
		private static string toDraw_72Key = "toDraw_72";
		public string toDraw_72
		{
			get { return _toDraw_72; }
			set 
			{
				if (_toDraw_72 != value)
				{
					_toDraw_72 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_72Key, _toDraw_72);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_73;
		private static string toDraw_73Key = "toDraw_73";
		public string toDraw_73
		{
			get { return _toDraw_73; }
			set 
			{
				if (_toDraw_73 != value)
				{
					_toDraw_73 = value;
					// The write goes through GDEDataManager.SetString with the full composite key.
					// Any later LoadFromSavedData for the same _key reads that value back through
					// GetString.
					GDEDataManager.SetString( _key + "_" + toDraw_73Key, _toDraw_73);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_74;
		private static string toDraw_74Key = "toDraw_74";
		public string toDraw_74
		{
			get { return _toDraw_74; }
			set 
			{
				if (_toDraw_74 != value)
				{
					_toDraw_74 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_74Key, _toDraw_74);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_75;
		private static string toDraw_75Key = "toDraw_75";
		/// <summary>
		/// Reading toDraw_75 inside a loop over records returns each instance's own cache. Two
		/// records never share a slot value unless both were loaded or set to the same text.
		/// </summary>
		public string toDraw_75
		{
			get { return _toDraw_75; }
			set 
			{
				if (_toDraw_75 != value)
				{
					_toDraw_75 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_75Key, _toDraw_75);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_76;
		private static string toDraw_76Key = "toDraw_76";
		public string toDraw_76
		{
			get { return _toDraw_76; }
			set 
			{
				if (_toDraw_76 != value)
				{
					_toDraw_76 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_76Key, _toDraw_76);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_77;
		private static string toDraw_77Key = "toDraw_77";
		public string toDraw_77
		{
			get { return _toDraw_77; }
			set 
			{
				if (_toDraw_77 != value)
				{
					_toDraw_77 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_77Key, _toDraw_77);
				}
			}
		}
		/// <summary>
		/// SerializeField keeps _toDraw_78 in Unity's serialized data even though it is private. A
		/// value restored that way is what LoadFromSavedData passes as its second argument if it
		/// runs without LoadFromDict first.
		/// </summary>
		[UnityEngine.SerializeField]
		private string _toDraw_78;
		private static string toDraw_78Key = "toDraw_78";
		public string toDraw_78
		{
			get { return _toDraw_78; }
			set 
			{
				if (_toDraw_78 != value)
				{
					_toDraw_78 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_78Key, _toDraw_78);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_79;
		private static string toDraw_79Key = "toDraw_79";
		public string toDraw_79
		{
			get { return _toDraw_79; }
			set 
			{
				if (_toDraw_79 != value)
				{
					_toDraw_79 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_79Key, _toDraw_79);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_80;
		private static string toDraw_80Key = "toDraw_80";
		/// <summary>
		/// For example, record "group7", slot 80 set to "Ward": saved key "group7_toDraw_80".
		/// Reset_toDraw_80 on the same record passes "group7" and "toDraw_80".
		/// </summary>
		public string toDraw_80
		{
			get { return _toDraw_80; }
			set 
			{
				if (_toDraw_80 != value)
				{
					_toDraw_80 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_80Key, _toDraw_80);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_81;
		private static string toDraw_81Key = "toDraw_81";
		public string toDraw_81
		{
			get { return _toDraw_81; }
			set 
			{
				if (_toDraw_81 != value)
				{
					_toDraw_81 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_81Key, _toDraw_81);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_82;
		private static string toDraw_82Key = "toDraw_82";
		public string toDraw_82
		{
			get { return _toDraw_82; }
			set 
			{
				if (_toDraw_82 != value)
				{
					_toDraw_82 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_82Key, _toDraw_82);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_83;
		private static string toDraw_83Key = "toDraw_83";
		public string toDraw_83
		{
			get { return _toDraw_83; }
			set 
			{
				// Setting a slot to the text it was loaded with is filtered here, so re-applying
				// loaded data through the properties causes no writes.
				if (_toDraw_83 != value)
				{
					_toDraw_83 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_83Key, _toDraw_83);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_84;
		private static string toDraw_84Key = "toDraw_84";
		public string toDraw_84
		{
			get { return _toDraw_84; }
			set 
			{
				if (_toDraw_84 != value)
				{
					_toDraw_84 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_84Key, _toDraw_84);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_85;
		private static string toDraw_85Key = "toDraw_85";
		/// <summary>
		/// Slot 85 has the same precondition as the others: _key must already name the record, or
		/// the setter writes under a key that starts with just the underscore.
		/// </summary>
		public string toDraw_85
		{
			get { return _toDraw_85; }
			set 
			{
				if (_toDraw_85 != value)
				{
					_toDraw_85 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_85Key, _toDraw_85);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_86;
		private static string toDraw_86Key = "toDraw_86";
		public string toDraw_86
		{
			get { return _toDraw_86; }
			set 
			{
				if (_toDraw_86 != value)
				{
					_toDraw_86 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_86Key, _toDraw_86);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_87;
		private static string toDraw_87Key = "toDraw_87";
		public string toDraw_87
		{
			get { return _toDraw_87; }
			set 
			{
				if (_toDraw_87 != value)
				{
					_toDraw_87 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_87Key, _toDraw_87);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_88;
		private static string toDraw_88Key = "toDraw_88";
		public string toDraw_88
		{
			get { return _toDraw_88; }
			set 
			{
				if (_toDraw_88 != value)
				{
					// The cache is updated before SetString. An exception from SetString leaves
					// _toDraw_88 holding the new value while saved data may still hold the old
					// one.
					_toDraw_88 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_88Key, _toDraw_88);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_89;
		private static string toDraw_89Key = "toDraw_89";
		public string toDraw_89
		{
			get { return _toDraw_89; }
			set 
			{
				if (_toDraw_89 != value)
				{
					_toDraw_89 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_89Key, _toDraw_89);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_90;
		private static string toDraw_90Key = "toDraw_90";
		/// <summary>
		/// The getter has no side effects, so reading toDraw_90 any number of times changes neither
		/// the cache nor saved data.
		/// </summary>
		public string toDraw_90
		{
			get { return _toDraw_90; }
			set 
			{
				if (_toDraw_90 != value)
				{
					_toDraw_90 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_90Key, _toDraw_90);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_91;
		private static string toDraw_91Key = "toDraw_91";
		public string toDraw_91
		{
			get { return _toDraw_91; }
			set 
			{
				if (_toDraw_91 != value)
				{
					_toDraw_91 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_91Key, _toDraw_91);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_92;
		private static string toDraw_92Key = "toDraw_92";
		public string toDraw_92
		{
			get { return _toDraw_92; }
			set 
			{
				if (_toDraw_92 != value)
				{
					_toDraw_92 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_92Key, _toDraw_92);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_93;
		/// <summary>
		/// Changing this literal would make existing saved entries under "&lt;_key&gt;_toDraw_93"
		/// unreachable from this slot. Loads would then look under the new name instead.
		/// </summary>
		private static string toDraw_93Key = "toDraw_93";
		public string toDraw_93
		{
			get { return _toDraw_93; }
			set 
			{
				if (_toDraw_93 != value)
				{
					_toDraw_93 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_93Key, _toDraw_93);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_94;
		private static string toDraw_94Key = "toDraw_94";
		public string toDraw_94
		{
			get { return _toDraw_94; }
			set 
			{
				if (_toDraw_94 != value)
				{
					_toDraw_94 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_94Key, _toDraw_94);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_95;
		private static string toDraw_95Key = "toDraw_95";
		/// <summary>
		/// Example with _key "chestA": toDraw_95 goes from null to "Gem", one write to
		/// "chestA_toDraw_95"; from "Gem" back to null, a second write.
		/// </summary>
		public string toDraw_95
		{
			get { return _toDraw_95; }
			set 
			{
				if (_toDraw_95 != value)
				{
					_toDraw_95 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_95Key, _toDraw_95);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_96;
		private static string toDraw_96Key = "toDraw_96";
		public string toDraw_96
		{
			get { return _toDraw_96; }
			set 
			{
				if (_toDraw_96 != value)
				{
					_toDraw_96 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_96Key, _toDraw_96);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_97;
		private static string toDraw_97Key = "toDraw_97";
		public string toDraw_97
		{
			get { return _toDraw_97; }
			set 
			{
				if (_toDraw_97 != value)
				{
					_toDraw_97 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_97Key, _toDraw_97);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_98;
		private static string toDraw_98Key = "toDraw_98";
		public string toDraw_98
		{
			get { return _toDraw_98; }
			set 
			{
				// The same filter covers every slot: only a real difference in characters, or a
				// null/non-null difference, reaches the write below.
				if (_toDraw_98 != value)
				{
					_toDraw_98 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_98Key, _toDraw_98);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_99;
		private static string toDraw_99Key = "toDraw_99";
		public string toDraw_99
		{
			get { return _toDraw_99; }
			set 
			{
				if (_toDraw_99 != value)
				{
					_toDraw_99 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_99Key, _toDraw_99);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_100;
		private static string toDraw_100Key = "toDraw_100";
		/// <summary>
		/// Three-digit numbering starts here. "toDraw_100" is its own literal, and exact-key
		/// lookups keep it apart from "toDraw_10" and "toDraw_1".
		/// </summary>
		public string toDraw_100
		{
			get { return _toDraw_100; }
			set 
			{
				if (_toDraw_100 != value)
				{
					_toDraw_100 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_100Key, _toDraw_100);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_101;
		private static string toDraw_101Key = "toDraw_101";
		/// <summary>
		/// Slot 101 under record "chestA" is saved at "chestA_toDraw_101". The dictionary entry
		/// LoadFromDict reads for it is simply "toDraw_101".
		/// </summary>
		public string toDraw_101
		{
			get { return _toDraw_101; }
			set 
			{
				if (_toDraw_101 != value)
				{
					_toDraw_101 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_101Key, _toDraw_101);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_102;
		private static string toDraw_102Key = "toDraw_102";
		public string toDraw_102
		{
			get { return _toDraw_102; }
			set 
			{
				if (_toDraw_102 != value)
				{
					_toDraw_102 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_102Key, _toDraw_102);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_103;
		private static string toDraw_103Key = "toDraw_103";
		public string toDraw_103
		{
			get { return _toDraw_103; }
			set 
			{
				if (_toDraw_103 != value)
				{
					_toDraw_103 = value;
					// This one write is the only saved-data effect of assigning toDraw_103. Other
					// slots and the flag are not touched.
					GDEDataManager.SetString( _key + "_" + toDraw_103Key, _toDraw_103);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_104;
		private static string toDraw_104Key = "toDraw_104";
		public string toDraw_104
		{
			get { return _toDraw_104; }
			set 
			{
				if (_toDraw_104 != value)
				{
					_toDraw_104 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_104Key, _toDraw_104);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_105;
		private static string toDraw_105Key = "toDraw_105";
		/// <summary>
		/// Assigning through toDraw_105 during a load would cause writes, which is why the load
		/// methods assign _toDraw_105 directly instead.
		/// </summary>
		public string toDraw_105
		{
			get { return _toDraw_105; }
			set 
			{
				if (_toDraw_105 != value)
				{
					_toDraw_105 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_105Key, _toDraw_105);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_106;
		private static string toDraw_106Key = "toDraw_106";
		public string toDraw_106
		{
			get { return _toDraw_106; }
			set 
			{
				if (_toDraw_106 != value)
				{
					_toDraw_106 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_106Key, _toDraw_106);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_107;
		private static string toDraw_107Key = "toDraw_107";
		public string toDraw_107
		{
			get { return _toDraw_107; }
			set 
			{
				if (_toDraw_107 != value)
				{
					_toDraw_107 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_107Key, _toDraw_107);
				}
			}
		}
		/// <summary>
		/// Backing field for slot 108. Like all the others, it begins as null, which the change
		/// check treats as different from any text, including "".
		/// </summary>
		[UnityEngine.SerializeField]
		private string _toDraw_108;
		private static string toDraw_108Key = "toDraw_108";
		public string toDraw_108
		{
			get { return _toDraw_108; }
			set 
			{
				if (_toDraw_108 != value)
				{
					_toDraw_108 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_108Key, _toDraw_108);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_109;
		private static string toDraw_109Key = "toDraw_109";
		public string toDraw_109
		{
			get { return _toDraw_109; }
			set 
			{
				if (_toDraw_109 != value)
				{
					_toDraw_109 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_109Key, _toDraw_109);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_110;
		private static string toDraw_110Key = "toDraw_110";
		/// <summary>
		/// Slot 110 keeps the same layout as slot 1: serialized field, static key text, and
		/// change-checked property. Adding a slot beyond 135 needs all of those plus a line in each
		/// load method, a Reset method and a ResetAll entry.
		/// </summary>
		public string toDraw_110
		{
			get { return _toDraw_110; }
			set 
			{
				if (_toDraw_110 != value)
				{
					_toDraw_110 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_110Key, _toDraw_110);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_111;
		private static string toDraw_111Key = "toDraw_111";
		public string toDraw_111
		{
			get { return _toDraw_111; }
			set 
			{
				if (_toDraw_111 != value)
				{
					_toDraw_111 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_111Key, _toDraw_111);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_112;
		private static string toDraw_112Key = "toDraw_112";
		public string toDraw_112
		{
			get { return _toDraw_112; }
			set 
			{
				if (_toDraw_112 != value)
				{
					_toDraw_112 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_112Key, _toDraw_112);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_113;
		private static string toDraw_113Key = "toDraw_113";
		public string toDraw_113
		{
			get { return _toDraw_113; }
			set 
			{
				// Whitespace counts as content, so "Card" and "Card " differ and the change is
				// written.
				if (_toDraw_113 != value)
				{
					_toDraw_113 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_113Key, _toDraw_113);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_114;
		private static string toDraw_114Key = "toDraw_114";
		public string toDraw_114
		{
			get { return _toDraw_114; }
			set 
			{
				if (_toDraw_114 != value)
				{
					_toDraw_114 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_114Key, _toDraw_114);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_115;
		private static string toDraw_115Key = "toDraw_115";
		/// <summary>
		/// Reading toDraw_115 right after ResetAll returns whatever LoadFromDict and
		/// LoadFromSavedData produced for it, because ResetAll reloads every field.
		/// </summary>
		public string toDraw_115
		{
			get { return _toDraw_115; }
			set 
			{
				if (_toDraw_115 != value)
				{
					_toDraw_115 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_115Key, _toDraw_115);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_116;
		private static string toDraw_116Key = "toDraw_116";
		public string toDraw_116
		{
			get { return _toDraw_116; }
			set 
			{
				if (_toDraw_116 != value)
				{
					_toDraw_116 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_116Key, _toDraw_116);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_117;
		private static string toDraw_117Key = "toDraw_117";
		public string toDraw_117
		{
			get { return _toDraw_117; }
			set 
			{
				if (_toDraw_117 != value)
				{
					_toDraw_117 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_117Key, _toDraw_117);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_118;
		private static string toDraw_118Key = "toDraw_118";
		public string toDraw_118
		{
			get { return _toDraw_118; }
			set 
			{
				if (_toDraw_118 != value)
				{
					// The new value is held in the cache first. Code that reads the slot from
					// SetString's side effects, if any, already sees the updated field.
					_toDraw_118 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_118Key, _toDraw_118);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_119;
		private static string toDraw_119Key = "toDraw_119";
		public string toDraw_119
		{
			get { return _toDraw_119; }
			set 
			{
				if (_toDraw_119 != value)
				{
					_toDraw_119 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_119Key, _toDraw_119);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_120;
		private static string toDraw_120Key = "toDraw_120";
		/// <summary>
		/// For example, records "chestA" and "chestB" each with toDraw_120 = "Coin" cause two
		/// writes, to "chestA_toDraw_120" and "chestB_toDraw_120".
		/// </summary>
		public string toDraw_120
		{
			get { return _toDraw_120; }
			set 
			{
				if (_toDraw_120 != value)
				{
					_toDraw_120 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_120Key, _toDraw_120);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_121;
		private static string toDraw_121Key = "toDraw_121";
		public string toDraw_121
		{
			get { return _toDraw_121; }
			set 
			{
				if (_toDraw_121 != value)
				{
					_toDraw_121 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_121Key, _toDraw_121);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_122;
		private static string toDraw_122Key = "toDraw_122";
		public string toDraw_122
		{
			get { return _toDraw_122; }
			set 
			{
				if (_toDraw_122 != value)
				{
					_toDraw_122 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_122Key, _toDraw_122);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_123;
		/// <summary>
		/// Shared by LoadFromDict, LoadFromSavedData, Reset_toDraw_123 and ResetAll. Every path
		/// that touches slot 123 names it through this one static text.
		/// </summary>
		private static string toDraw_123Key = "toDraw_123";
		public string toDraw_123
		{
			get { return _toDraw_123; }
			set 
			{
				if (_toDraw_123 != value)
				{
					_toDraw_123 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_123Key, _toDraw_123);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_124;
		private static string toDraw_124Key = "toDraw_124";
		public string toDraw_124
		{
			get { return _toDraw_124; }
			set 
			{
				if (_toDraw_124 != value)
				{
					_toDraw_124 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_124Key, _toDraw_124);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_125;
		private static string toDraw_125Key = "toDraw_125";
		/// <summary>
		/// Slot 125 takes part in the same load order as every field. The dictionary value comes
		/// first, then GetString's result for "&lt;_key&gt;_toDraw_125" replaces it.
		/// </summary>
		public string toDraw_125
		{
			get { return _toDraw_125; }
			set 
			{
				if (_toDraw_125 != value)
				{
					_toDraw_125 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_125Key, _toDraw_125);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_126;
		private static string toDraw_126Key = "toDraw_126";
		public string toDraw_126
		{
			get { return _toDraw_126; }
			set 
			{
				if (_toDraw_126 != value)
				{
					_toDraw_126 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_126Key, _toDraw_126);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_127;
		private static string toDraw_127Key = "toDraw_127";
		public string toDraw_127
		{
			get { return _toDraw_127; }
			set 
			{
				if (_toDraw_127 != value)
				{
					_toDraw_127 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_127Key, _toDraw_127);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_128;
		private static string toDraw_128Key = "toDraw_128";
		public string toDraw_128
		{
			get { return _toDraw_128; }
			set 
			{
				// A slot reset through Reset_toDraw_128 gets its cache refreshed directly.
				// Assigning that refreshed value again is filtered here and writes nothing.
				if (_toDraw_128 != value)
				{
					_toDraw_128 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_128Key, _toDraw_128);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_129;
		private static string toDraw_129Key = "toDraw_129";
		public string toDraw_129
		{
			get { return _toDraw_129; }
			set 
			{
				if (_toDraw_129 != value)
				{
					_toDraw_129 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_129Key, _toDraw_129);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_130;
		private static string toDraw_130Key = "toDraw_130";
		/// <summary>
		/// Slot 130 behaves like slot 1 in every respect; only its key text "toDraw_130" differs.
		/// </summary>
		public string toDraw_130
		{
			get { return _toDraw_130; }
			set 
			{
				if (_toDraw_130 != value)
				{
					_toDraw_130 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_130Key, _toDraw_130);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_131;
		private static string toDraw_131Key = "toDraw_131";
		public string toDraw_131
		{
			get { return _toDraw_131; }
			set 
			{
				if (_toDraw_131 != value)
				{
					_toDraw_131 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_131Key, _toDraw_131);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_132;
		private static string toDraw_132Key = "toDraw_132";
		public string toDraw_132
		{
			get { return _toDraw_132; }
			set 
			{
				if (_toDraw_132 != value)
				{
					_toDraw_132 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_132Key, _toDraw_132);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_133;
		private static string toDraw_133Key = "toDraw_133";
		public string toDraw_133
		{
			get { return _toDraw_133; }
			set 
			{
				if (_toDraw_133 != value)
				{
					_toDraw_133 = value;
					// With _key "starter", a change to slot 133 lands at "starter_toDraw_133".
					GDEDataManager.SetString( _key + "_" + toDraw_133Key, _toDraw_133);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_134;
		private static string toDraw_134Key = "toDraw_134";
		public string toDraw_134
		{
			get { return _toDraw_134; }
			set 
			{
				if (_toDraw_134 != value)
				{
					_toDraw_134 = value;
					GDEDataManager.SetString( _key + "_" + toDraw_134Key, _toDraw_134);
				}
			}
		}
		[UnityEngine.SerializeField]
		private string _toDraw_135;
		private static string toDraw_135Key = "toDraw_135";
		/// <summary>
		/// Last numbered slot. No toDraw_136 exists, so code indexing past 135 has no property to
		/// reach.
		/// </summary>
		public string toDraw_135
		{
			get { return _toDraw_135; }
			set 
			{
				if (_toDraw_135 != value)
				{
					_toDraw_135 = value;
					// The final write of the slot range. With _key "chestA", it targets
					// "chestA_toDraw_135", the highest slot key this class ever builds.
					GDEDataManager.SetString( _key + "_" + toDraw_135Key, _toDraw_135);
				}
			}
		}
		
		/// <summary>
		/// Fills every field from the dictionary, then from saved data. Each TryGetBool or
		/// TryGetString call passes the field as an out argument, and C# requires the callee to
		/// assign it. A field whose entry is absent from dict is therefore still overwritten with
		/// whatever the method assigns in that case, rather than keeping its earlier value.
		/// </summary>
		public override void LoadFromDict(string dataKey, Dictionary<string, object> dict )
		{
			// Set before anything else, so LoadFromSavedData and any later setter or reset use
			// dataKey. With dataKey "chestA", slot 1's saved key becomes "chestA_toDraw_1".
			_key = dataKey;
			// A null dictionary means the dictionary step is skipped and no field is assigned from
			// it.
			if( dict == null ) 
			{
				// Falls back to saved data alone. The second arguments GetBool and GetString
				// receive are the fields as they stood before this call, for example false and
				// nulls on a new instance.
				LoadFromSavedData( dataKey );
				// Returning here keeps the extension-method reads below from running against the
				// null dictionary.
				return;
			}
			// forceJustGiveCards
			dict.TryGetBool(forceJustGiveCardsKey, out _forceJustGiveCards );
			// name
			dict.TryGetString(nameKey, out _name );
			// toDraw_1
			dict.TryGetString(toDraw_1Key, out _toDraw_1 );
			// toDraw_2
			dict.TryGetString(toDraw_2Key, out _toDraw_2 );
			// toDraw_3
			dict.TryGetString(toDraw_3Key, out _toDraw_3 );
			// toDraw_4
			dict.TryGetString(toDraw_4Key, out _toDraw_4 );
			// toDraw_5
			dict.TryGetString(toDraw_5Key, out _toDraw_5 );
			// toDraw_6
			dict.TryGetString(toDraw_6Key, out _toDraw_6 );
			// toDraw_7
			dict.TryGetString(toDraw_7Key, out _toDraw_7 );
			// toDraw_8
			dict.TryGetString(toDraw_8Key, out _toDraw_8 );
			// toDraw_9
			dict.TryGetString(toDraw_9Key, out _toDraw_9 );
			// toDraw_10
			dict.TryGetString(toDraw_10Key, out _toDraw_10 );
			// toDraw_11
			dict.TryGetString(toDraw_11Key, out _toDraw_11 );
			// toDraw_12
			dict.TryGetString(toDraw_12Key, out _toDraw_12 );
			// toDraw_13
			dict.TryGetString(toDraw_13Key, out _toDraw_13 );
			// toDraw_14
			dict.TryGetString(toDraw_14Key, out _toDraw_14 );
			// toDraw_15
			dict.TryGetString(toDraw_15Key, out _toDraw_15 );
			// toDraw_16
			dict.TryGetString(toDraw_16Key, out _toDraw_16 );
			// toDraw_17
			dict.TryGetString(toDraw_17Key, out _toDraw_17 );
			// toDraw_18
			dict.TryGetString(toDraw_18Key, out _toDraw_18 );
			// toDraw_19
			dict.TryGetString(toDraw_19Key, out _toDraw_19 );
			// toDraw_20
			dict.TryGetString(toDraw_20Key, out _toDraw_20 );
			// toDraw_21
			dict.TryGetString(toDraw_21Key, out _toDraw_21 );
			// toDraw_22
			dict.TryGetString(toDraw_22Key, out _toDraw_22 );
			// toDraw_23
			dict.TryGetString(toDraw_23Key, out _toDraw_23 );
			// toDraw_24
			dict.TryGetString(toDraw_24Key, out _toDraw_24 );
			// toDraw_25
			dict.TryGetString(toDraw_25Key, out _toDraw_25 );
			// toDraw_26
			dict.TryGetString(toDraw_26Key, out _toDraw_26 );
			// toDraw_27
			dict.TryGetString(toDraw_27Key, out _toDraw_27 );
			// toDraw_28
			dict.TryGetString(toDraw_28Key, out _toDraw_28 );
			// toDraw_29
			dict.TryGetString(toDraw_29Key, out _toDraw_29 );
			// toDraw_30
			dict.TryGetString(toDraw_30Key, out _toDraw_30 );
			// toDraw_31
			dict.TryGetString(toDraw_31Key, out _toDraw_31 );
			// toDraw_32
			dict.TryGetString(toDraw_32Key, out _toDraw_32 );
			// toDraw_33
			dict.TryGetString(toDraw_33Key, out _toDraw_33 );
			// toDraw_34
			dict.TryGetString(toDraw_34Key, out _toDraw_34 );
			// toDraw_35
			dict.TryGetString(toDraw_35Key, out _toDraw_35 );
			// toDraw_36
			dict.TryGetString(toDraw_36Key, out _toDraw_36 );
			// toDraw_37
			dict.TryGetString(toDraw_37Key, out _toDraw_37 );
			// toDraw_38
			dict.TryGetString(toDraw_38Key, out _toDraw_38 );
			// toDraw_39
			dict.TryGetString(toDraw_39Key, out _toDraw_39 );
			// toDraw_40
			dict.TryGetString(toDraw_40Key, out _toDraw_40 );
			// toDraw_41
			dict.TryGetString(toDraw_41Key, out _toDraw_41 );
			// toDraw_42
			dict.TryGetString(toDraw_42Key, out _toDraw_42 );
			// toDraw_43
			dict.TryGetString(toDraw_43Key, out _toDraw_43 );
			// toDraw_44
			dict.TryGetString(toDraw_44Key, out _toDraw_44 );
			// toDraw_45
			dict.TryGetString(toDraw_45Key, out _toDraw_45 );
			// toDraw_46
			dict.TryGetString(toDraw_46Key, out _toDraw_46 );
			// toDraw_47
			dict.TryGetString(toDraw_47Key, out _toDraw_47 );
			// toDraw_48
			dict.TryGetString(toDraw_48Key, out _toDraw_48 );
			// toDraw_49
			dict.TryGetString(toDraw_49Key, out _toDraw_49 );
			// toDraw_50
			dict.TryGetString(toDraw_50Key, out _toDraw_50 );
			// toDraw_51
			dict.TryGetString(toDraw_51Key, out _toDraw_51 );
			// toDraw_52
			dict.TryGetString(toDraw_52Key, out _toDraw_52 );
			// toDraw_53
			dict.TryGetString(toDraw_53Key, out _toDraw_53 );
			// toDraw_54
			dict.TryGetString(toDraw_54Key, out _toDraw_54 );
			// toDraw_55
			dict.TryGetString(toDraw_55Key, out _toDraw_55 );
			// toDraw_56
			dict.TryGetString(toDraw_56Key, out _toDraw_56 );
			// toDraw_57
			dict.TryGetString(toDraw_57Key, out _toDraw_57 );
			// toDraw_58
			dict.TryGetString(toDraw_58Key, out _toDraw_58 );
			// toDraw_59
			dict.TryGetString(toDraw_59Key, out _toDraw_59 );
			// toDraw_60
			dict.TryGetString(toDraw_60Key, out _toDraw_60 );
			// toDraw_61
			dict.TryGetString(toDraw_61Key, out _toDraw_61 );
			// toDraw_62
			dict.TryGetString(toDraw_62Key, out _toDraw_62 );
			// toDraw_63
			dict.TryGetString(toDraw_63Key, out _toDraw_63 );
			// toDraw_64
			dict.TryGetString(toDraw_64Key, out _toDraw_64 );
			// toDraw_65
			dict.TryGetString(toDraw_65Key, out _toDraw_65 );
			// toDraw_66
			dict.TryGetString(toDraw_66Key, out _toDraw_66 );
			// toDraw_67
			dict.TryGetString(toDraw_67Key, out _toDraw_67 );
			// toDraw_68
			dict.TryGetString(toDraw_68Key, out _toDraw_68 );
			// toDraw_69
			dict.TryGetString(toDraw_69Key, out _toDraw_69 );
			// toDraw_70
			dict.TryGetString(toDraw_70Key, out _toDraw_70 );
			// toDraw_71
			dict.TryGetString(toDraw_71Key, out _toDraw_71 );
			// toDraw_72
			dict.TryGetString(toDraw_72Key, out _toDraw_72 );
			// toDraw_73
			dict.TryGetString(toDraw_73Key, out _toDraw_73 );
			// toDraw_74
			dict.TryGetString(toDraw_74Key, out _toDraw_74 );
			// toDraw_75
			dict.TryGetString(toDraw_75Key, out _toDraw_75 );
			// toDraw_76
			dict.TryGetString(toDraw_76Key, out _toDraw_76 );
			// toDraw_77
			dict.TryGetString(toDraw_77Key, out _toDraw_77 );
			// toDraw_78
			dict.TryGetString(toDraw_78Key, out _toDraw_78 );
			// toDraw_79
			dict.TryGetString(toDraw_79Key, out _toDraw_79 );
			// toDraw_80
			dict.TryGetString(toDraw_80Key, out _toDraw_80 );
			// toDraw_81
			dict.TryGetString(toDraw_81Key, out _toDraw_81 );
			// toDraw_82
			dict.TryGetString(toDraw_82Key, out _toDraw_82 );
			// toDraw_83
			dict.TryGetString(toDraw_83Key, out _toDraw_83 );
			// toDraw_84
			dict.TryGetString(toDraw_84Key, out _toDraw_84 );
			// toDraw_85
			dict.TryGetString(toDraw_85Key, out _toDraw_85 );
			// toDraw_86
			dict.TryGetString(toDraw_86Key, out _toDraw_86 );
			// toDraw_87
			dict.TryGetString(toDraw_87Key, out _toDraw_87 );
			// toDraw_88
			dict.TryGetString(toDraw_88Key, out _toDraw_88 );
			// toDraw_89
			dict.TryGetString(toDraw_89Key, out _toDraw_89 );
			// toDraw_90
			dict.TryGetString(toDraw_90Key, out _toDraw_90 );
			// toDraw_91
			dict.TryGetString(toDraw_91Key, out _toDraw_91 );
			// toDraw_92
			dict.TryGetString(toDraw_92Key, out _toDraw_92 );
			// toDraw_93
			dict.TryGetString(toDraw_93Key, out _toDraw_93 );
			// toDraw_94
			dict.TryGetString(toDraw_94Key, out _toDraw_94 );
			// toDraw_95
			dict.TryGetString(toDraw_95Key, out _toDraw_95 );
			// toDraw_96
			dict.TryGetString(toDraw_96Key, out _toDraw_96 );
			// toDraw_97
			dict.TryGetString(toDraw_97Key, out _toDraw_97 );
			// toDraw_98
			dict.TryGetString(toDraw_98Key, out _toDraw_98 );
			// toDraw_99
			dict.TryGetString(toDraw_99Key, out _toDraw_99 );
			// toDraw_100
			dict.TryGetString(toDraw_100Key, out _toDraw_100 );
			// toDraw_101
			dict.TryGetString(toDraw_101Key, out _toDraw_101 );
			// toDraw_102
			dict.TryGetString(toDraw_102Key, out _toDraw_102 );
			// toDraw_103
			dict.TryGetString(toDraw_103Key, out _toDraw_103 );
			// toDraw_104
			dict.TryGetString(toDraw_104Key, out _toDraw_104 );
			// toDraw_105
			dict.TryGetString(toDraw_105Key, out _toDraw_105 );
			// toDraw_106
			dict.TryGetString(toDraw_106Key, out _toDraw_106 );
			// toDraw_107
			dict.TryGetString(toDraw_107Key, out _toDraw_107 );
			// toDraw_108
			dict.TryGetString(toDraw_108Key, out _toDraw_108 );
			// toDraw_109
			dict.TryGetString(toDraw_109Key, out _toDraw_109 );
			// toDraw_110
			dict.TryGetString(toDraw_110Key, out _toDraw_110 );
			// toDraw_111
			dict.TryGetString(toDraw_111Key, out _toDraw_111 );
			// toDraw_112
			dict.TryGetString(toDraw_112Key, out _toDraw_112 );
			// toDraw_113
			dict.TryGetString(toDraw_113Key, out _toDraw_113 );
			// toDraw_114
			dict.TryGetString(toDraw_114Key, out _toDraw_114 );
			// toDraw_115
			dict.TryGetString(toDraw_115Key, out _toDraw_115 );
			// toDraw_116
			dict.TryGetString(toDraw_116Key, out _toDraw_116 );
			// toDraw_117
			dict.TryGetString(toDraw_117Key, out _toDraw_117 );
			// toDraw_118
			dict.TryGetString(toDraw_118Key, out _toDraw_118 );
			// toDraw_119
			dict.TryGetString(toDraw_119Key, out _toDraw_119 );
			// toDraw_120
			dict.TryGetString(toDraw_120Key, out _toDraw_120 );
			// toDraw_121
			dict.TryGetString(toDraw_121Key, out _toDraw_121 );
			// toDraw_122
			dict.TryGetString(toDraw_122Key, out _toDraw_122 );
			// toDraw_123
			dict.TryGetString(toDraw_123Key, out _toDraw_123 );
			// toDraw_124
			dict.TryGetString(toDraw_124Key, out _toDraw_124 );
			// toDraw_125
			dict.TryGetString(toDraw_125Key, out _toDraw_125 );
			// toDraw_126
			dict.TryGetString(toDraw_126Key, out _toDraw_126 );
			// toDraw_127
			dict.TryGetString(toDraw_127Key, out _toDraw_127 );
			// toDraw_128
			dict.TryGetString(toDraw_128Key, out _toDraw_128 );
			// toDraw_129
			dict.TryGetString(toDraw_129Key, out _toDraw_129 );
			// toDraw_130
			dict.TryGetString(toDraw_130Key, out _toDraw_130 );
			// toDraw_131
			dict.TryGetString(toDraw_131Key, out _toDraw_131 );
			// toDraw_132
			dict.TryGetString(toDraw_132Key, out _toDraw_132 );
			// toDraw_133
			dict.TryGetString(toDraw_133Key, out _toDraw_133 );
			// toDraw_134
			dict.TryGetString(toDraw_134Key, out _toDraw_134 );
			// toDraw_135
			dict.TryGetString(toDraw_135Key, out _toDraw_135 );
			
			// Runs after all dictionary reads, so saved data is read last. Each GetBool or
			// GetString call receives the dictionary value as its second argument, and its result
			// replaces the field, so saved values can take over dictionary ones.
			LoadFromSavedData( dataKey );
		}
		
		/// <summary>
		/// Re-reads all 137 fields, each from the key "&lt;dataKey&gt;_&lt;field name&gt;". It
		/// passes the field's current value as the second argument and stores what GDEDataManager
		/// returns. Because values are assigned straight to the fields, no setter runs and no
		/// SetString call happens.
		/// </summary>
		public override void LoadFromSavedData(string dataKey)
		{
			// Set again because this method is also called directly, without LoadFromDict having
			// bound the key first.
			_key = dataKey;
			// forceJustGiveCards
			_forceJustGiveCards = GDEDataManager.GetBool( _key + "_" + forceJustGiveCardsKey, _forceJustGiveCards);
			// name
			_name = GDEDataManager.GetString( _key + "_" + nameKey, _name);
			// toDraw_1
			_toDraw_1 = GDEDataManager.GetString( _key + "_" + toDraw_1Key, _toDraw_1);
			// toDraw_2
			_toDraw_2 = GDEDataManager.GetString( _key + "_" + toDraw_2Key, _toDraw_2);
			// toDraw_3
			_toDraw_3 = GDEDataManager.GetString( _key + "_" + toDraw_3Key, _toDraw_3);
			// toDraw_4
			_toDraw_4 = GDEDataManager.GetString( _key + "_" + toDraw_4Key, _toDraw_4);
			// toDraw_5
			_toDraw_5 = GDEDataManager.GetString( _key + "_" + toDraw_5Key, _toDraw_5);
			// toDraw_6
			_toDraw_6 = GDEDataManager.GetString( _key + "_" + toDraw_6Key, _toDraw_6);
			// toDraw_7
			_toDraw_7 = GDEDataManager.GetString( _key + "_" + toDraw_7Key, _toDraw_7);
			// toDraw_8
			_toDraw_8 = GDEDataManager.GetString( _key + "_" + toDraw_8Key, _toDraw_8);
			// toDraw_9
			_toDraw_9 = GDEDataManager.GetString( _key + "_" + toDraw_9Key, _toDraw_9);
			// toDraw_10
			_toDraw_10 = GDEDataManager.GetString( _key + "_" + toDraw_10Key, _toDraw_10);
			// toDraw_11
			_toDraw_11 = GDEDataManager.GetString( _key + "_" + toDraw_11Key, _toDraw_11);
			// toDraw_12
			_toDraw_12 = GDEDataManager.GetString( _key + "_" + toDraw_12Key, _toDraw_12);
			// toDraw_13
			_toDraw_13 = GDEDataManager.GetString( _key + "_" + toDraw_13Key, _toDraw_13);
			// toDraw_14
			_toDraw_14 = GDEDataManager.GetString( _key + "_" + toDraw_14Key, _toDraw_14);
			// toDraw_15
			_toDraw_15 = GDEDataManager.GetString( _key + "_" + toDraw_15Key, _toDraw_15);
			// toDraw_16
			_toDraw_16 = GDEDataManager.GetString( _key + "_" + toDraw_16Key, _toDraw_16);
			// toDraw_17
			_toDraw_17 = GDEDataManager.GetString( _key + "_" + toDraw_17Key, _toDraw_17);
			// toDraw_18
			_toDraw_18 = GDEDataManager.GetString( _key + "_" + toDraw_18Key, _toDraw_18);
			// toDraw_19
			_toDraw_19 = GDEDataManager.GetString( _key + "_" + toDraw_19Key, _toDraw_19);
			// toDraw_20
			_toDraw_20 = GDEDataManager.GetString( _key + "_" + toDraw_20Key, _toDraw_20);
			// toDraw_21
			_toDraw_21 = GDEDataManager.GetString( _key + "_" + toDraw_21Key, _toDraw_21);
			// toDraw_22
			_toDraw_22 = GDEDataManager.GetString( _key + "_" + toDraw_22Key, _toDraw_22);
			// toDraw_23
			_toDraw_23 = GDEDataManager.GetString( _key + "_" + toDraw_23Key, _toDraw_23);
			// toDraw_24
			_toDraw_24 = GDEDataManager.GetString( _key + "_" + toDraw_24Key, _toDraw_24);
			// toDraw_25
			_toDraw_25 = GDEDataManager.GetString( _key + "_" + toDraw_25Key, _toDraw_25);
			// toDraw_26
			_toDraw_26 = GDEDataManager.GetString( _key + "_" + toDraw_26Key, _toDraw_26);
			// toDraw_27
			_toDraw_27 = GDEDataManager.GetString( _key + "_" + toDraw_27Key, _toDraw_27);
			// toDraw_28
			_toDraw_28 = GDEDataManager.GetString( _key + "_" + toDraw_28Key, _toDraw_28);
			// toDraw_29
			_toDraw_29 = GDEDataManager.GetString( _key + "_" + toDraw_29Key, _toDraw_29);
			// toDraw_30
			_toDraw_30 = GDEDataManager.GetString( _key + "_" + toDraw_30Key, _toDraw_30);
			// toDraw_31
			_toDraw_31 = GDEDataManager.GetString( _key + "_" + toDraw_31Key, _toDraw_31);
			// toDraw_32
			_toDraw_32 = GDEDataManager.GetString( _key + "_" + toDraw_32Key, _toDraw_32);
			// toDraw_33
			_toDraw_33 = GDEDataManager.GetString( _key + "_" + toDraw_33Key, _toDraw_33);
			// toDraw_34
			_toDraw_34 = GDEDataManager.GetString( _key + "_" + toDraw_34Key, _toDraw_34);
			// toDraw_35
			_toDraw_35 = GDEDataManager.GetString( _key + "_" + toDraw_35Key, _toDraw_35);
			// toDraw_36
			_toDraw_36 = GDEDataManager.GetString( _key + "_" + toDraw_36Key, _toDraw_36);
			// toDraw_37
			_toDraw_37 = GDEDataManager.GetString( _key + "_" + toDraw_37Key, _toDraw_37);
			// toDraw_38
			_toDraw_38 = GDEDataManager.GetString( _key + "_" + toDraw_38Key, _toDraw_38);
			// toDraw_39
			_toDraw_39 = GDEDataManager.GetString( _key + "_" + toDraw_39Key, _toDraw_39);
			// toDraw_40
			_toDraw_40 = GDEDataManager.GetString( _key + "_" + toDraw_40Key, _toDraw_40);
			// toDraw_41
			_toDraw_41 = GDEDataManager.GetString( _key + "_" + toDraw_41Key, _toDraw_41);
			// toDraw_42
			_toDraw_42 = GDEDataManager.GetString( _key + "_" + toDraw_42Key, _toDraw_42);
			// toDraw_43
			_toDraw_43 = GDEDataManager.GetString( _key + "_" + toDraw_43Key, _toDraw_43);
			// toDraw_44
			_toDraw_44 = GDEDataManager.GetString( _key + "_" + toDraw_44Key, _toDraw_44);
			// toDraw_45
			_toDraw_45 = GDEDataManager.GetString( _key + "_" + toDraw_45Key, _toDraw_45);
			// toDraw_46
			_toDraw_46 = GDEDataManager.GetString( _key + "_" + toDraw_46Key, _toDraw_46);
			// toDraw_47
			_toDraw_47 = GDEDataManager.GetString( _key + "_" + toDraw_47Key, _toDraw_47);
			// toDraw_48
			_toDraw_48 = GDEDataManager.GetString( _key + "_" + toDraw_48Key, _toDraw_48);
			// toDraw_49
			_toDraw_49 = GDEDataManager.GetString( _key + "_" + toDraw_49Key, _toDraw_49);
			// toDraw_50
			_toDraw_50 = GDEDataManager.GetString( _key + "_" + toDraw_50Key, _toDraw_50);
			// toDraw_51
			_toDraw_51 = GDEDataManager.GetString( _key + "_" + toDraw_51Key, _toDraw_51);
			// toDraw_52
			_toDraw_52 = GDEDataManager.GetString( _key + "_" + toDraw_52Key, _toDraw_52);
			// toDraw_53
			_toDraw_53 = GDEDataManager.GetString( _key + "_" + toDraw_53Key, _toDraw_53);
			// toDraw_54
			_toDraw_54 = GDEDataManager.GetString( _key + "_" + toDraw_54Key, _toDraw_54);
			// toDraw_55
			_toDraw_55 = GDEDataManager.GetString( _key + "_" + toDraw_55Key, _toDraw_55);
			// toDraw_56
			_toDraw_56 = GDEDataManager.GetString( _key + "_" + toDraw_56Key, _toDraw_56);
			// toDraw_57
			_toDraw_57 = GDEDataManager.GetString( _key + "_" + toDraw_57Key, _toDraw_57);
			// toDraw_58
			_toDraw_58 = GDEDataManager.GetString( _key + "_" + toDraw_58Key, _toDraw_58);
			// toDraw_59
			_toDraw_59 = GDEDataManager.GetString( _key + "_" + toDraw_59Key, _toDraw_59);
			// toDraw_60
			_toDraw_60 = GDEDataManager.GetString( _key + "_" + toDraw_60Key, _toDraw_60);
			// toDraw_61
			_toDraw_61 = GDEDataManager.GetString( _key + "_" + toDraw_61Key, _toDraw_61);
			// toDraw_62
			_toDraw_62 = GDEDataManager.GetString( _key + "_" + toDraw_62Key, _toDraw_62);
			// toDraw_63
			_toDraw_63 = GDEDataManager.GetString( _key + "_" + toDraw_63Key, _toDraw_63);
			// toDraw_64
			_toDraw_64 = GDEDataManager.GetString( _key + "_" + toDraw_64Key, _toDraw_64);
			// toDraw_65
			_toDraw_65 = GDEDataManager.GetString( _key + "_" + toDraw_65Key, _toDraw_65);
			// toDraw_66
			_toDraw_66 = GDEDataManager.GetString( _key + "_" + toDraw_66Key, _toDraw_66);
			// toDraw_67
			_toDraw_67 = GDEDataManager.GetString( _key + "_" + toDraw_67Key, _toDraw_67);
			// toDraw_68
			_toDraw_68 = GDEDataManager.GetString( _key + "_" + toDraw_68Key, _toDraw_68);
			// toDraw_69
			_toDraw_69 = GDEDataManager.GetString( _key + "_" + toDraw_69Key, _toDraw_69);
			// toDraw_70
			_toDraw_70 = GDEDataManager.GetString( _key + "_" + toDraw_70Key, _toDraw_70);
			// toDraw_71
			_toDraw_71 = GDEDataManager.GetString( _key + "_" + toDraw_71Key, _toDraw_71);
			// toDraw_72
			_toDraw_72 = GDEDataManager.GetString( _key + "_" + toDraw_72Key, _toDraw_72);
			// toDraw_73
			_toDraw_73 = GDEDataManager.GetString( _key + "_" + toDraw_73Key, _toDraw_73);
			// toDraw_74
			_toDraw_74 = GDEDataManager.GetString( _key + "_" + toDraw_74Key, _toDraw_74);
			// toDraw_75
			_toDraw_75 = GDEDataManager.GetString( _key + "_" + toDraw_75Key, _toDraw_75);
			// toDraw_76
			_toDraw_76 = GDEDataManager.GetString( _key + "_" + toDraw_76Key, _toDraw_76);
			// toDraw_77
			_toDraw_77 = GDEDataManager.GetString( _key + "_" + toDraw_77Key, _toDraw_77);
			// toDraw_78
			_toDraw_78 = GDEDataManager.GetString( _key + "_" + toDraw_78Key, _toDraw_78);
			// toDraw_79
			_toDraw_79 = GDEDataManager.GetString( _key + "_" + toDraw_79Key, _toDraw_79);
			// toDraw_80
			_toDraw_80 = GDEDataManager.GetString( _key + "_" + toDraw_80Key, _toDraw_80);
			// toDraw_81
			_toDraw_81 = GDEDataManager.GetString( _key + "_" + toDraw_81Key, _toDraw_81);
			// toDraw_82
			_toDraw_82 = GDEDataManager.GetString( _key + "_" + toDraw_82Key, _toDraw_82);
			// toDraw_83
			_toDraw_83 = GDEDataManager.GetString( _key + "_" + toDraw_83Key, _toDraw_83);
			// toDraw_84
			_toDraw_84 = GDEDataManager.GetString( _key + "_" + toDraw_84Key, _toDraw_84);
			// toDraw_85
			_toDraw_85 = GDEDataManager.GetString( _key + "_" + toDraw_85Key, _toDraw_85);
			// toDraw_86
			_toDraw_86 = GDEDataManager.GetString( _key + "_" + toDraw_86Key, _toDraw_86);
			// toDraw_87
			_toDraw_87 = GDEDataManager.GetString( _key + "_" + toDraw_87Key, _toDraw_87);
			// toDraw_88
			_toDraw_88 = GDEDataManager.GetString( _key + "_" + toDraw_88Key, _toDraw_88);
			// toDraw_89
			_toDraw_89 = GDEDataManager.GetString( _key + "_" + toDraw_89Key, _toDraw_89);
			// toDraw_90
			_toDraw_90 = GDEDataManager.GetString( _key + "_" + toDraw_90Key, _toDraw_90);
			// toDraw_91
			_toDraw_91 = GDEDataManager.GetString( _key + "_" + toDraw_91Key, _toDraw_91);
			// toDraw_92
			_toDraw_92 = GDEDataManager.GetString( _key + "_" + toDraw_92Key, _toDraw_92);
			// toDraw_93
			_toDraw_93 = GDEDataManager.GetString( _key + "_" + toDraw_93Key, _toDraw_93);
			// toDraw_94
			_toDraw_94 = GDEDataManager.GetString( _key + "_" + toDraw_94Key, _toDraw_94);
			// toDraw_95
			_toDraw_95 = GDEDataManager.GetString( _key + "_" + toDraw_95Key, _toDraw_95);
			// toDraw_96
			_toDraw_96 = GDEDataManager.GetString( _key + "_" + toDraw_96Key, _toDraw_96);
			// toDraw_97
			_toDraw_97 = GDEDataManager.GetString( _key + "_" + toDraw_97Key, _toDraw_97);
			// toDraw_98
			_toDraw_98 = GDEDataManager.GetString( _key + "_" + toDraw_98Key, _toDraw_98);
			// toDraw_99
			_toDraw_99 = GDEDataManager.GetString( _key + "_" + toDraw_99Key, _toDraw_99);
			// toDraw_100
			_toDraw_100 = GDEDataManager.GetString( _key + "_" + toDraw_100Key, _toDraw_100);
			// toDraw_101
			_toDraw_101 = GDEDataManager.GetString( _key + "_" + toDraw_101Key, _toDraw_101);
			// toDraw_102
			_toDraw_102 = GDEDataManager.GetString( _key + "_" + toDraw_102Key, _toDraw_102);
			// toDraw_103
			_toDraw_103 = GDEDataManager.GetString( _key + "_" + toDraw_103Key, _toDraw_103);
			// toDraw_104
			_toDraw_104 = GDEDataManager.GetString( _key + "_" + toDraw_104Key, _toDraw_104);
			// toDraw_105
			_toDraw_105 = GDEDataManager.GetString( _key + "_" + toDraw_105Key, _toDraw_105);
			// toDraw_106
			_toDraw_106 = GDEDataManager.GetString( _key + "_" + toDraw_106Key, _toDraw_106);
			// toDraw_107
			_toDraw_107 = GDEDataManager.GetString( _key + "_" + toDraw_107Key, _toDraw_107);
			// toDraw_108
			_toDraw_108 = GDEDataManager.GetString( _key + "_" + toDraw_108Key, _toDraw_108);
			// toDraw_109
			_toDraw_109 = GDEDataManager.GetString( _key + "_" + toDraw_109Key, _toDraw_109);
			// toDraw_110
			_toDraw_110 = GDEDataManager.GetString( _key + "_" + toDraw_110Key, _toDraw_110);
			// toDraw_111
			_toDraw_111 = GDEDataManager.GetString( _key + "_" + toDraw_111Key, _toDraw_111);
			// toDraw_112
			_toDraw_112 = GDEDataManager.GetString( _key + "_" + toDraw_112Key, _toDraw_112);
			// toDraw_113
			_toDraw_113 = GDEDataManager.GetString( _key + "_" + toDraw_113Key, _toDraw_113);
			// toDraw_114
			_toDraw_114 = GDEDataManager.GetString( _key + "_" + toDraw_114Key, _toDraw_114);
			// toDraw_115
			_toDraw_115 = GDEDataManager.GetString( _key + "_" + toDraw_115Key, _toDraw_115);
			// toDraw_116
			_toDraw_116 = GDEDataManager.GetString( _key + "_" + toDraw_116Key, _toDraw_116);
			// toDraw_117
			_toDraw_117 = GDEDataManager.GetString( _key + "_" + toDraw_117Key, _toDraw_117);
			// toDraw_118
			_toDraw_118 = GDEDataManager.GetString( _key + "_" + toDraw_118Key, _toDraw_118);
			// toDraw_119
			_toDraw_119 = GDEDataManager.GetString( _key + "_" + toDraw_119Key, _toDraw_119);
			// toDraw_120
			_toDraw_120 = GDEDataManager.GetString( _key + "_" + toDraw_120Key, _toDraw_120);
			// toDraw_121
			_toDraw_121 = GDEDataManager.GetString( _key + "_" + toDraw_121Key, _toDraw_121);
			// toDraw_122
			_toDraw_122 = GDEDataManager.GetString( _key + "_" + toDraw_122Key, _toDraw_122);
			// toDraw_123
			_toDraw_123 = GDEDataManager.GetString( _key + "_" + toDraw_123Key, _toDraw_123);
			// toDraw_124
			_toDraw_124 = GDEDataManager.GetString( _key + "_" + toDraw_124Key, _toDraw_124);
			// toDraw_125
			_toDraw_125 = GDEDataManager.GetString( _key + "_" + toDraw_125Key, _toDraw_125);
			// toDraw_126
			_toDraw_126 = GDEDataManager.GetString( _key + "_" + toDraw_126Key, _toDraw_126);
			// toDraw_127
			_toDraw_127 = GDEDataManager.GetString( _key + "_" + toDraw_127Key, _toDraw_127);
			// toDraw_128
			_toDraw_128 = GDEDataManager.GetString( _key + "_" + toDraw_128Key, _toDraw_128);
			// toDraw_129
			_toDraw_129 = GDEDataManager.GetString( _key + "_" + toDraw_129Key, _toDraw_129);
			// toDraw_130
			_toDraw_130 = GDEDataManager.GetString( _key + "_" + toDraw_130Key, _toDraw_130);
			// toDraw_131
			_toDraw_131 = GDEDataManager.GetString( _key + "_" + toDraw_131Key, _toDraw_131);
			// toDraw_132
			_toDraw_132 = GDEDataManager.GetString( _key + "_" + toDraw_132Key, _toDraw_132);
			// toDraw_133
			_toDraw_133 = GDEDataManager.GetString( _key + "_" + toDraw_133Key, _toDraw_133);
			// toDraw_134
			_toDraw_134 = GDEDataManager.GetString( _key + "_" + toDraw_134Key, _toDraw_134);
			// toDraw_135
			_toDraw_135 = GDEDataManager.GetString( _key + "_" + toDraw_135Key, _toDraw_135);
		}
		/// <summary>
		/// Restores the flag's stored default for this record, then refreshes _forceJustGiveCards
		/// from the dictionary that GDEDataManager.Get returns. The setter is bypassed, so no
		/// SetString write follows.
		/// </summary>
		public void Reset_forceJustGiveCards()
		{
			// Takes the record key and the field name as two arguments, unlike the setter, which
			// joins them into one saved key.
			GDEDataManager.ResetToDefault( _key, forceJustGiveCardsKey );
			// Declared without a value because Get assigns it through its out parameter.
			Dictionary<string, object> dict;
			// Fetching after ResetToDefault means the read below reflects the record as it is
			// after the reset, not before. Swapping these two steps would read the old state.
			GDEDataManager.Get(_key, out dict);
			// If Get supplies a null dictionary, the call still reaches TryGetBool, since an
			// extension method accepts a null receiver. Through the out argument,
			// _forceJustGiveCards takes whatever TryGetBool assigns, even when the entry is
			// absent.
			dict.TryGetBool(forceJustGiveCardsKey, out _forceJustGiveCards );
		}
		/// <summary>
		/// Follows the same four steps as Reset_forceJustGiveCards, but reads a string into _name;
		/// every other field keeps its cached value.
		/// </summary>
		public void Reset_name()
		{
			GDEDataManager.ResetToDefault( _key, nameKey );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			// Reads the string form. The read method has to match the field type, and the Reset
			// methods for the flag use TryGetBool.
			dict.TryGetString(nameKey, out _name );
		}
		/// <summary>
		/// Unlike ResetAll, which reloads saved data afterward, this reads only the dictionary.
		/// _toDraw_1 ends with the dictionary value even if saved data still holds something else
		/// for "&lt;_key&gt;_toDraw_1".
		/// </summary>
		public void Reset_toDraw_1()
		{
			// With _key "chestA", this asks for the default of "toDraw_1" within record "chestA".
			// The record key scopes the call, not the field name alone.
			GDEDataManager.ResetToDefault( _key, toDraw_1Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			// The cache is updated by direct assignment, so a following toDraw_1 assignment of the
			// same text is filtered by the setter's check.
			dict.TryGetString(toDraw_1Key, out _toDraw_1 );
		}
		/// <summary>
		/// Resets slot 2 only. Slot 1 and slot 3 keep their cached values and their stored entries.
		/// </summary>
		public void Reset_toDraw_2()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_2Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_2Key, out _toDraw_2 );
		}
		/// <summary>
		/// Fetches the whole record dictionary to read one entry. Resetting many slots one by one
		/// repeats that Get each time, while ResetAll fetches once.
		/// </summary>
		public void Reset_toDraw_3()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_3Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_3Key, out _toDraw_3 );
		}
		public void Reset_toDraw_4()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_4Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_4Key, out _toDraw_4 );
		}
		/// <summary>
		/// Needs _key to be set already. On a record built with the parameterless constructor and
		/// never loaded, the calls run with the empty key.
		/// </summary>
		public void Reset_toDraw_5()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_5Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_5Key, out _toDraw_5 );
		}
		public void Reset_toDraw_6()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_6Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_6Key, out _toDraw_6 );
		}
		public void Reset_toDraw_7()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_7Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_7Key, out _toDraw_7 );
		}
		/// <summary>
		/// The field name passed to ResetToDefault and the entry read afterward both come from
		/// toDraw_8Key, so they cannot name different fields.
		/// </summary>
		public void Reset_toDraw_8()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_8Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_8Key, out _toDraw_8 );
		}
		public void Reset_toDraw_9()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_9Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_9Key, out _toDraw_9 );
		}
		/// <summary>
		/// If ResetToDefault throws, the method stops before Get. _toDraw_10 then keeps its old
		/// cached value.
		/// </summary>
		public void Reset_toDraw_10()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_10Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_10Key, out _toDraw_10 );
		}
		public void Reset_toDraw_11()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_11Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_11Key, out _toDraw_11 );
		}
		public void Reset_toDraw_12()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_12Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_12Key, out _toDraw_12 );
		}
		/// <summary>
		/// The dictionary is a local fetched fresh on each call and not kept. The next reset
		/// fetches it again.
		/// </summary>
		public void Reset_toDraw_13()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_13Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_13Key, out _toDraw_13 );
		}
		public void Reset_toDraw_14()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_14Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_14Key, out _toDraw_14 );
		}
		public void Reset_toDraw_15()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_15Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_15Key, out _toDraw_15 );
		}
		/// <summary>
		/// For example, record "group7": this calls ResetToDefault("group7", "toDraw_16") and then
		/// reads the entry "toDraw_16" from the dictionary returned for "group7".
		/// </summary>
		public void Reset_toDraw_16()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_16Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_16Key, out _toDraw_16 );
		}
		public void Reset_toDraw_17()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_17Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_17Key, out _toDraw_17 );
		}
		public void Reset_toDraw_18()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_18Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_18Key, out _toDraw_18 );
		}
		public void Reset_toDraw_19()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_19Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_19Key, out _toDraw_19 );
		}
		/// <summary>
		/// Does not change _key. Calling it after a load keeps working on the record that load
		/// bound.
		/// </summary>
		public void Reset_toDraw_20()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_20Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_20Key, out _toDraw_20 );
		}
		public void Reset_toDraw_21()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_21Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_21Key, out _toDraw_21 );
		}
		public void Reset_toDraw_22()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_22Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_22Key, out _toDraw_22 );
		}
		public void Reset_toDraw_23()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_23Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_23Key, out _toDraw_23 );
		}
		public void Reset_toDraw_24()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_24Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_24Key, out _toDraw_24 );
		}
		/// <summary>
		/// After this runs, toDraw_25 returns the dictionary value, and the setter compares later
		/// assignments against that value.
		/// </summary>
		public void Reset_toDraw_25()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_25Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_25Key, out _toDraw_25 );
		}
		public void Reset_toDraw_26()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_26Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_26Key, out _toDraw_26 );
		}
		public void Reset_toDraw_27()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_27Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_27Key, out _toDraw_27 );
		}
		public void Reset_toDraw_28()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_28Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_28Key, out _toDraw_28 );
		}
		public void Reset_toDraw_29()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_29Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_29Key, out _toDraw_29 );
		}
		/// <summary>
		/// Slot 30's reset reads TryGetString's result even when the entry is absent, because the
		/// out argument is always assigned.
		/// </summary>
		public void Reset_toDraw_30()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_30Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_30Key, out _toDraw_30 );
		}
		public void Reset_toDraw_31()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_31Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_31Key, out _toDraw_31 );
		}
		public void Reset_toDraw_32()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_32Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_32Key, out _toDraw_32 );
		}
		public void Reset_toDraw_33()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_33Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_33Key, out _toDraw_33 );
		}
		public void Reset_toDraw_34()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_34Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_34Key, out _toDraw_34 );
		}
		/// <summary>
		/// This method does not call LoadFromSavedData, so a value for slot 35 still present in
		/// saved data is not read back here.
		/// </summary>
		public void Reset_toDraw_35()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_35Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_35Key, out _toDraw_35 );
		}
		public void Reset_toDraw_36()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_36Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_36Key, out _toDraw_36 );
		}
		public void Reset_toDraw_37()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_37Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_37Key, out _toDraw_37 );
		}
		public void Reset_toDraw_38()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_38Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_38Key, out _toDraw_38 );
		}
		public void Reset_toDraw_39()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_39Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_39Key, out _toDraw_39 );
		}
		/// <summary>
		/// Resetting slot 40 touches neither the flag nor name. Use ResetAll to restore every field
		/// in one call.
		/// </summary>
		public void Reset_toDraw_40()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_40Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_40Key, out _toDraw_40 );
		}
		public void Reset_toDraw_41()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_41Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_41Key, out _toDraw_41 );
		}
		public void Reset_toDraw_42()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_42Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_42Key, out _toDraw_42 );
		}
		public void Reset_toDraw_43()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_43Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_43Key, out _toDraw_43 );
		}
		public void Reset_toDraw_44()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_44Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_44Key, out _toDraw_44 );
		}
		/// <summary>
		/// Follows the pattern of every slot reset: ResetToDefault, Get, then TryGetString into the
		/// one backing field.
		/// </summary>
		public void Reset_toDraw_45()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_45Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_45Key, out _toDraw_45 );
		}
		public void Reset_toDraw_46()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_46Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_46Key, out _toDraw_46 );
		}
		public void Reset_toDraw_47()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_47Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_47Key, out _toDraw_47 );
		}
		public void Reset_toDraw_48()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_48Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_48Key, out _toDraw_48 );
		}
		public void Reset_toDraw_49()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_49Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_49Key, out _toDraw_49 );
		}
		/// <summary>
		/// For example, record "chestA": ResetToDefault("chestA", "toDraw_50") runs first, then the
		/// entry "toDraw_50" is read from the dictionary for "chestA".
		/// </summary>
		public void Reset_toDraw_50()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_50Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_50Key, out _toDraw_50 );
		}
		public void Reset_toDraw_51()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_51Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_51Key, out _toDraw_51 );
		}
		public void Reset_toDraw_52()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_52Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_52Key, out _toDraw_52 );
		}
		public void Reset_toDraw_53()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_53Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_53Key, out _toDraw_53 );
		}
		public void Reset_toDraw_54()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_54Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_54Key, out _toDraw_54 );
		}
		/// <summary>
		/// No SetString call happens here. The cached value changes without the setter's write
		/// path.
		/// </summary>
		public void Reset_toDraw_55()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_55Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_55Key, out _toDraw_55 );
		}
		public void Reset_toDraw_56()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_56Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_56Key, out _toDraw_56 );
		}
		public void Reset_toDraw_57()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_57Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_57Key, out _toDraw_57 );
		}
		public void Reset_toDraw_58()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_58Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_58Key, out _toDraw_58 );
		}
		public void Reset_toDraw_59()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_59Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_59Key, out _toDraw_59 );
		}
		/// <summary>
		/// Calling this twice in a row repeats the reset and the fetch; the second call produces
		/// the same field value if the dictionary has not changed between them.
		/// </summary>
		public void Reset_toDraw_60()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_60Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_60Key, out _toDraw_60 );
		}
		public void Reset_toDraw_61()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_61Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_61Key, out _toDraw_61 );
		}
		public void Reset_toDraw_62()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_62Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_62Key, out _toDraw_62 );
		}
		public void Reset_toDraw_63()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_63Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_63Key, out _toDraw_63 );
		}
		public void Reset_toDraw_64()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_64Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_64Key, out _toDraw_64 );
		}
		/// <summary>
		/// _key must still name the record this instance was loaded for, since every call here
		/// passes it unchanged.
		/// </summary>
		public void Reset_toDraw_65()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_65Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_65Key, out _toDraw_65 );
		}
		public void Reset_toDraw_66()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_66Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_66Key, out _toDraw_66 );
		}
		public void Reset_toDraw_67()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_67Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_67Key, out _toDraw_67 );
		}
		public void Reset_toDraw_68()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_68Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_68Key, out _toDraw_68 );
		}
		public void Reset_toDraw_69()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_69Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_69Key, out _toDraw_69 );
		}
		/// <summary>
		/// Only _toDraw_70 receives the read. The dictionary's other entries are ignored by this
		/// method.
		/// </summary>
		public void Reset_toDraw_70()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_70Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_70Key, out _toDraw_70 );
		}
		public void Reset_toDraw_71()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_71Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_71Key, out _toDraw_71 );
		}
		public void Reset_toDraw_72()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_72Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_72Key, out _toDraw_72 );
		}
		public void Reset_toDraw_73()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_73Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_73Key, out _toDraw_73 );
		}
		public void Reset_toDraw_74()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_74Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_74Key, out _toDraw_74 );
		}
		/// <summary>
		/// The order of ResetToDefault, then Get, then TryGetString matches every other reset
		/// method here.
		/// </summary>
		public void Reset_toDraw_75()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_75Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_75Key, out _toDraw_75 );
		}
		public void Reset_toDraw_76()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_76Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_76Key, out _toDraw_76 );
		}
		public void Reset_toDraw_77()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_77Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_77Key, out _toDraw_77 );
		}
		public void Reset_toDraw_78()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_78Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_78Key, out _toDraw_78 );
		}
		public void Reset_toDraw_79()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_79Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_79Key, out _toDraw_79 );
		}
		/// <summary>
		/// For example, with _key "starter": ResetToDefault("starter", "toDraw_80"), then the
		/// "toDraw_80" entry from Get("starter").
		/// </summary>
		public void Reset_toDraw_80()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_80Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_80Key, out _toDraw_80 );
		}
		public void Reset_toDraw_81()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_81Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_81Key, out _toDraw_81 );
		}
		public void Reset_toDraw_82()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_82Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_82Key, out _toDraw_82 );
		}
		public void Reset_toDraw_83()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_83Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_83Key, out _toDraw_83 );
		}
		public void Reset_toDraw_84()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_84Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_84Key, out _toDraw_84 );
		}
		/// <summary>
		/// Resets a single slot. Looping over slots this way means one Get per slot, unlike the
		/// single Get in ResetAll.
		/// </summary>
		public void Reset_toDraw_85()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_85Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_85Key, out _toDraw_85 );
		}
		public void Reset_toDraw_86()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_86Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_86Key, out _toDraw_86 );
		}
		public void Reset_toDraw_87()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_87Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_87Key, out _toDraw_87 );
		}
		public void Reset_toDraw_88()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_88Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_88Key, out _toDraw_88 );
		}
		public void Reset_toDraw_89()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_89Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_89Key, out _toDraw_89 );
		}
		/// <summary>
		/// A null dictionary from Get still reaches TryGetString as its receiver. What _toDraw_90
		/// becomes then depends on that method.
		/// </summary>
		public void Reset_toDraw_90()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_90Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_90Key, out _toDraw_90 );
		}
		public void Reset_toDraw_91()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_91Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_91Key, out _toDraw_91 );
		}
		public void Reset_toDraw_92()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_92Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_92Key, out _toDraw_92 );
		}
		public void Reset_toDraw_93()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_93Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_93Key, out _toDraw_93 );
		}
		public void Reset_toDraw_94()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_94Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_94Key, out _toDraw_94 );
		}
		/// <summary>
		/// Bypasses the setter, so slot 95's cached value and saved entry are not written through
		/// SetString here.
		/// </summary>
		public void Reset_toDraw_95()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_95Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_95Key, out _toDraw_95 );
		}
		public void Reset_toDraw_96()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_96Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_96Key, out _toDraw_96 );
		}
		public void Reset_toDraw_97()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_97Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_97Key, out _toDraw_97 );
		}
		public void Reset_toDraw_98()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_98Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_98Key, out _toDraw_98 );
		}
		public void Reset_toDraw_99()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_99Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_99Key, out _toDraw_99 );
		}
		/// <summary>
		/// First three-digit reset. Its field name "toDraw_100" stays exact, so it never touches
		/// slot 10.
		/// </summary>
		public void Reset_toDraw_100()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_100Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_100Key, out _toDraw_100 );
		}
		public void Reset_toDraw_101()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_101Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_101Key, out _toDraw_101 );
		}
		public void Reset_toDraw_102()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_102Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_102Key, out _toDraw_102 );
		}
		public void Reset_toDraw_103()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_103Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_103Key, out _toDraw_103 );
		}
		public void Reset_toDraw_104()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_104Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_104Key, out _toDraw_104 );
		}
		/// <summary>
		/// Same steps as every slot reset, aimed at toDraw_105Key.
		/// </summary>
		public void Reset_toDraw_105()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_105Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_105Key, out _toDraw_105 );
		}
		public void Reset_toDraw_106()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_106Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_106Key, out _toDraw_106 );
		}
		public void Reset_toDraw_107()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_107Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_107Key, out _toDraw_107 );
		}
		public void Reset_toDraw_108()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_108Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_108Key, out _toDraw_108 );
		}
		public void Reset_toDraw_109()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_109Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_109Key, out _toDraw_109 );
		}
		/// <summary>
		/// For example, record "chestB": ResetToDefault("chestB", "toDraw_110"), then the
		/// dictionary entry "toDraw_110" is read into _toDraw_110.
		/// </summary>
		public void Reset_toDraw_110()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_110Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_110Key, out _toDraw_110 );
		}
		public void Reset_toDraw_111()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_111Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_111Key, out _toDraw_111 );
		}
		public void Reset_toDraw_112()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_112Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_112Key, out _toDraw_112 );
		}
		public void Reset_toDraw_113()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_113Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_113Key, out _toDraw_113 );
		}
		public void Reset_toDraw_114()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_114Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_114Key, out _toDraw_114 );
		}
		/// <summary>
		/// The getter for slot 115 returns the refreshed value as soon as this method returns.
		/// </summary>
		public void Reset_toDraw_115()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_115Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_115Key, out _toDraw_115 );
		}
		public void Reset_toDraw_116()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_116Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_116Key, out _toDraw_116 );
		}
		public void Reset_toDraw_117()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_117Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_117Key, out _toDraw_117 );
		}
		public void Reset_toDraw_118()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_118Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_118Key, out _toDraw_118 );
		}
		public void Reset_toDraw_119()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_119Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_119Key, out _toDraw_119 );
		}
		/// <summary>
		/// After this, saved data for "&lt;_key&gt;_toDraw_120" is not consulted. Only ResetAll or
		/// a load method reads it back.
		/// </summary>
		public void Reset_toDraw_120()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_120Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_120Key, out _toDraw_120 );
		}
		public void Reset_toDraw_121()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_121Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_121Key, out _toDraw_121 );
		}
		public void Reset_toDraw_122()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_122Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_122Key, out _toDraw_122 );
		}
		public void Reset_toDraw_123()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_123Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_123Key, out _toDraw_123 );
		}
		public void Reset_toDraw_124()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_124Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_124Key, out _toDraw_124 );
		}
		/// <summary>
		/// The cache refresh uses the dictionary only; other slots are untouched.
		/// </summary>
		public void Reset_toDraw_125()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_125Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_125Key, out _toDraw_125 );
		}
		public void Reset_toDraw_126()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_126Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_126Key, out _toDraw_126 );
		}
		public void Reset_toDraw_127()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_127Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_127Key, out _toDraw_127 );
		}
		public void Reset_toDraw_128()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_128Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_128Key, out _toDraw_128 );
		}
		public void Reset_toDraw_129()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_129Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_129Key, out _toDraw_129 );
		}
		/// <summary>
		/// Needs a bound _key like every reset, and affects slot 130 alone.
		/// </summary>
		public void Reset_toDraw_130()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_130Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_130Key, out _toDraw_130 );
		}
		public void Reset_toDraw_131()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_131Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_131Key, out _toDraw_131 );
		}
		public void Reset_toDraw_132()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_132Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_132Key, out _toDraw_132 );
		}
		public void Reset_toDraw_133()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_133Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_133Key, out _toDraw_133 );
		}
		public void Reset_toDraw_134()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_134Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(toDraw_134Key, out _toDraw_134 );
		}
		/// <summary>
		/// Last slot reset. It follows the same four steps and reads into _toDraw_135.
		/// </summary>
		public void Reset_toDraw_135()
		{
			GDEDataManager.ResetToDefault( _key, toDraw_135Key );
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			// Fills _toDraw_135 from the dictionary through the out argument. This is the final
			// field assignment any single-slot reset makes.
			dict.TryGetString(toDraw_135Key, out _toDraw_135 );
		}
		
		/// <summary>
		/// Resets all 137 stored fields one call at a time, fetches the record dictionary once, and
		/// reloads every field through LoadFromDict. The fields end with dictionary values, then
		/// GetString or GetBool results from saved data.
		/// </summary>
		public void ResetAll()
		{
			// Resets name before the flag, the reverse of declaration order. Each call names a
			// single field.
			GDEDataManager.ResetToDefault( _key, nameKey );
			// The flag is reset as a bool field, but ResetToDefault takes the same two arguments
			// it takes for the strings.
			GDEDataManager.ResetToDefault( _key, forceJustGiveCardsKey );
			// Slots are reset in ascending order from 1 to 135. This list has to stay in step with
			// the declared slots, because a slot left out of it is never passed to ResetToDefault
			// by ResetAll.
			GDEDataManager.ResetToDefault( _key, toDraw_1Key );
			GDEDataManager.ResetToDefault( _key, toDraw_2Key );
			GDEDataManager.ResetToDefault( _key, toDraw_3Key );
			GDEDataManager.ResetToDefault( _key, toDraw_4Key );
			GDEDataManager.ResetToDefault( _key, toDraw_5Key );
			GDEDataManager.ResetToDefault( _key, toDraw_6Key );
			GDEDataManager.ResetToDefault( _key, toDraw_7Key );
			GDEDataManager.ResetToDefault( _key, toDraw_8Key );
			GDEDataManager.ResetToDefault( _key, toDraw_9Key );
			// Slot 10's reset uses the same key text the property and loads use, so all of them
			// refer to one field.
			GDEDataManager.ResetToDefault( _key, toDraw_10Key );
			GDEDataManager.ResetToDefault( _key, toDraw_11Key );
			GDEDataManager.ResetToDefault( _key, toDraw_12Key );
			GDEDataManager.ResetToDefault( _key, toDraw_13Key );
			GDEDataManager.ResetToDefault( _key, toDraw_14Key );
			GDEDataManager.ResetToDefault( _key, toDraw_15Key );
			GDEDataManager.ResetToDefault( _key, toDraw_16Key );
			GDEDataManager.ResetToDefault( _key, toDraw_17Key );
			GDEDataManager.ResetToDefault( _key, toDraw_18Key );
			GDEDataManager.ResetToDefault( _key, toDraw_19Key );
			GDEDataManager.ResetToDefault( _key, toDraw_20Key );
			GDEDataManager.ResetToDefault( _key, toDraw_21Key );
			GDEDataManager.ResetToDefault( _key, toDraw_22Key );
			GDEDataManager.ResetToDefault( _key, toDraw_23Key );
			GDEDataManager.ResetToDefault( _key, toDraw_24Key );
			GDEDataManager.ResetToDefault( _key, toDraw_25Key );
			GDEDataManager.ResetToDefault( _key, toDraw_26Key );
			GDEDataManager.ResetToDefault( _key, toDraw_27Key );
			GDEDataManager.ResetToDefault( _key, toDraw_28Key );
			GDEDataManager.ResetToDefault( _key, toDraw_29Key );
			GDEDataManager.ResetToDefault( _key, toDraw_30Key );
			GDEDataManager.ResetToDefault( _key, toDraw_31Key );
			GDEDataManager.ResetToDefault( _key, toDraw_32Key );
			GDEDataManager.ResetToDefault( _key, toDraw_33Key );
			GDEDataManager.ResetToDefault( _key, toDraw_34Key );
			GDEDataManager.ResetToDefault( _key, toDraw_35Key );
			GDEDataManager.ResetToDefault( _key, toDraw_36Key );
			GDEDataManager.ResetToDefault( _key, toDraw_37Key );
			GDEDataManager.ResetToDefault( _key, toDraw_38Key );
			GDEDataManager.ResetToDefault( _key, toDraw_39Key );
			GDEDataManager.ResetToDefault( _key, toDraw_40Key );
			GDEDataManager.ResetToDefault( _key, toDraw_41Key );
			GDEDataManager.ResetToDefault( _key, toDraw_42Key );
			GDEDataManager.ResetToDefault( _key, toDraw_43Key );
			GDEDataManager.ResetToDefault( _key, toDraw_44Key );
			GDEDataManager.ResetToDefault( _key, toDraw_45Key );
			GDEDataManager.ResetToDefault( _key, toDraw_46Key );
			GDEDataManager.ResetToDefault( _key, toDraw_47Key );
			GDEDataManager.ResetToDefault( _key, toDraw_48Key );
			GDEDataManager.ResetToDefault( _key, toDraw_49Key );
			// Slot 50 is reset in storage here, but its cache is refreshed only later, by the
			// LoadFromDict call at the end.
			GDEDataManager.ResetToDefault( _key, toDraw_50Key );
			GDEDataManager.ResetToDefault( _key, toDraw_51Key );
			GDEDataManager.ResetToDefault( _key, toDraw_52Key );
			GDEDataManager.ResetToDefault( _key, toDraw_53Key );
			GDEDataManager.ResetToDefault( _key, toDraw_54Key );
			GDEDataManager.ResetToDefault( _key, toDraw_55Key );
			GDEDataManager.ResetToDefault( _key, toDraw_56Key );
			GDEDataManager.ResetToDefault( _key, toDraw_57Key );
			GDEDataManager.ResetToDefault( _key, toDraw_58Key );
			GDEDataManager.ResetToDefault( _key, toDraw_59Key );
			GDEDataManager.ResetToDefault( _key, toDraw_60Key );
			GDEDataManager.ResetToDefault( _key, toDraw_61Key );
			GDEDataManager.ResetToDefault( _key, toDraw_62Key );
			GDEDataManager.ResetToDefault( _key, toDraw_63Key );
			GDEDataManager.ResetToDefault( _key, toDraw_64Key );
			GDEDataManager.ResetToDefault( _key, toDraw_65Key );
			GDEDataManager.ResetToDefault( _key, toDraw_66Key );
			GDEDataManager.ResetToDefault( _key, toDraw_67Key );
			GDEDataManager.ResetToDefault( _key, toDraw_68Key );
			GDEDataManager.ResetToDefault( _key, toDraw_69Key );
			GDEDataManager.ResetToDefault( _key, toDraw_70Key );
			GDEDataManager.ResetToDefault( _key, toDraw_71Key );
			GDEDataManager.ResetToDefault( _key, toDraw_72Key );
			GDEDataManager.ResetToDefault( _key, toDraw_73Key );
			GDEDataManager.ResetToDefault( _key, toDraw_74Key );
			GDEDataManager.ResetToDefault( _key, toDraw_75Key );
			GDEDataManager.ResetToDefault( _key, toDraw_76Key );
			GDEDataManager.ResetToDefault( _key, toDraw_77Key );
			GDEDataManager.ResetToDefault( _key, toDraw_78Key );
			GDEDataManager.ResetToDefault( _key, toDraw_79Key );
			GDEDataManager.ResetToDefault( _key, toDraw_80Key );
			GDEDataManager.ResetToDefault( _key, toDraw_81Key );
			GDEDataManager.ResetToDefault( _key, toDraw_82Key );
			GDEDataManager.ResetToDefault( _key, toDraw_83Key );
			GDEDataManager.ResetToDefault( _key, toDraw_84Key );
			GDEDataManager.ResetToDefault( _key, toDraw_85Key );
			GDEDataManager.ResetToDefault( _key, toDraw_86Key );
			GDEDataManager.ResetToDefault( _key, toDraw_87Key );
			GDEDataManager.ResetToDefault( _key, toDraw_88Key );
			GDEDataManager.ResetToDefault( _key, toDraw_89Key );
			GDEDataManager.ResetToDefault( _key, toDraw_90Key );
			GDEDataManager.ResetToDefault( _key, toDraw_91Key );
			GDEDataManager.ResetToDefault( _key, toDraw_92Key );
			GDEDataManager.ResetToDefault( _key, toDraw_93Key );
			GDEDataManager.ResetToDefault( _key, toDraw_94Key );
			GDEDataManager.ResetToDefault( _key, toDraw_95Key );
			GDEDataManager.ResetToDefault( _key, toDraw_96Key );
			GDEDataManager.ResetToDefault( _key, toDraw_97Key );
			GDEDataManager.ResetToDefault( _key, toDraw_98Key );
			GDEDataManager.ResetToDefault( _key, toDraw_99Key );
			// First three-digit slot in the list; exact key text keeps it apart from slot 10.
			GDEDataManager.ResetToDefault( _key, toDraw_100Key );
			GDEDataManager.ResetToDefault( _key, toDraw_101Key );
			GDEDataManager.ResetToDefault( _key, toDraw_102Key );
			GDEDataManager.ResetToDefault( _key, toDraw_103Key );
			GDEDataManager.ResetToDefault( _key, toDraw_104Key );
			GDEDataManager.ResetToDefault( _key, toDraw_105Key );
			GDEDataManager.ResetToDefault( _key, toDraw_106Key );
			GDEDataManager.ResetToDefault( _key, toDraw_107Key );
			GDEDataManager.ResetToDefault( _key, toDraw_108Key );
			GDEDataManager.ResetToDefault( _key, toDraw_109Key );
			GDEDataManager.ResetToDefault( _key, toDraw_110Key );
			GDEDataManager.ResetToDefault( _key, toDraw_111Key );
			GDEDataManager.ResetToDefault( _key, toDraw_112Key );
			GDEDataManager.ResetToDefault( _key, toDraw_113Key );
			GDEDataManager.ResetToDefault( _key, toDraw_114Key );
			GDEDataManager.ResetToDefault( _key, toDraw_115Key );
			GDEDataManager.ResetToDefault( _key, toDraw_116Key );
			GDEDataManager.ResetToDefault( _key, toDraw_117Key );
			GDEDataManager.ResetToDefault( _key, toDraw_118Key );
			GDEDataManager.ResetToDefault( _key, toDraw_119Key );
			GDEDataManager.ResetToDefault( _key, toDraw_120Key );
			GDEDataManager.ResetToDefault( _key, toDraw_121Key );
			GDEDataManager.ResetToDefault( _key, toDraw_122Key );
			GDEDataManager.ResetToDefault( _key, toDraw_123Key );
			GDEDataManager.ResetToDefault( _key, toDraw_124Key );
			GDEDataManager.ResetToDefault( _key, toDraw_125Key );
			GDEDataManager.ResetToDefault( _key, toDraw_126Key );
			GDEDataManager.ResetToDefault( _key, toDraw_127Key );
			GDEDataManager.ResetToDefault( _key, toDraw_128Key );
			GDEDataManager.ResetToDefault( _key, toDraw_129Key );
			GDEDataManager.ResetToDefault( _key, toDraw_130Key );
			GDEDataManager.ResetToDefault( _key, toDraw_131Key );
			GDEDataManager.ResetToDefault( _key, toDraw_132Key );
			GDEDataManager.ResetToDefault( _key, toDraw_133Key );
			GDEDataManager.ResetToDefault( _key, toDraw_134Key );
			// Last reset call. After it, every field's stored value has been passed to
			// ResetToDefault once.
			GDEDataManager.ResetToDefault( _key, toDraw_135Key );
			// Filled by Get only after every reset, so it reflects the record once all 137 fields
			// have been reset.
			Dictionary<string, object> dict;
			// Fetched once for the whole reload, unlike the single-field Reset methods, which each
			// fetch their own copy.
			GDEDataManager.Get(_key, out dict);
			// Passing _key back rebinds the same key. If dict comes back null, LoadFromDict skips
			// the dictionary reads and runs only LoadFromSavedData, so fields then rely on saved
			// data and their previous values.
			LoadFromDict( _key, dict );
		}
	}
}
