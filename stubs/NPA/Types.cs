// Stand-in for the NPA (TOY) account SDK (namespace NPA): results, request tags, login types, the customer-support
// info and the listener interfaces that CyletixTOYManager and CustomerSupportManager implement.
using System.Collections.Generic;
using SimpleJSON;

namespace NPA
{
	public enum NPLoginType
	{
		NPLoginTypeGuest,
	}

	public enum NPRequestTypeTag
	{
		NPRequestTypeLogin,
		NPRequestTypeLoginWithGuest,
		NPRequestTypeLoginWithEmail,
		NPRequestTypeLoginWithFB,
		NPRequestTypeLoginWithGPlus,
		NPRequestTypeLoginWithTwitter,
		NPRequestTypeLoginWithNX,
		NPRequestTypeLoginWithGameCenter,
		NPRequestTypeEnterToy,
		NPRequestTypeGetUserInfo,
		NPRequestTypeGetTokenList,
		NPRequestTypePlateButtonClick,
		ConnectGamePlatform,
	}

	public class NPResult
	{
		public NPResult(NPRequestTypeTag requestTag, JSONNode resultJson)
		{
			this.requestTag = requestTag;
			this.resultJson = resultJson;
		}

		public NPRequestTypeTag requestTag;

		public JSONNode resultJson;
	}

	public class NPCloseResult
	{
		public NPCloseResult(JSONNode resultJson)
		{
			this.resultJson = resultJson;
		}

		public JSONNode resultJson;
	}

	/// <summary>Fields sent with a support ticket (by name), and the question fields the support panel asks for.</summary>
	public class NPCSInfo
	{
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public string[] questionInfos;

		public string this[string key]
		{
			get
			{
				string value;
				return fields.TryGetValue(key, out value) ? value : null;
			}
			set { fields[key] = value; }
		}
	}

	public interface INPListenerType
	{
	}

	public interface INPListener
	{
		void OnResult(NPResult npResult);
	}

	public interface INPOnCloseListener
	{
		void OnClose(NPCloseResult npResult);
	}

	public interface INPRecvNotificationListener
	{
		void OnRecvNotification(JSONNode recvNotification);
	}

	public interface INPEndingBannerListener
	{
		void OnEndingBannerClick(string landInfo);

		void OnEndingBannerFailed(NPResult npResult);

		void OnEndingBannerDismiss();

		void OnEndingBannerExit();
	}

	public interface INPBannerListener
	{
		void OnBannerClick(string landInfo);

		void OnBannerFailed(NPResult npResult);

		void OnBannerDismiss();
	}

	public interface INPPlateListener
	{
		void OnActionPerformedResult(NPResult npResult);
	}

	public interface INPGCMListener
	{
		void OnGCMResult(int errorCode);
	}

	public interface INPRuntimePermissionListener
	{
		void OnRequestPermissionsResult(int requestCode, string[] permissions, int[] grantResults);
	}
}
