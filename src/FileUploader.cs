/*
 * Uploads replay files to a server as a form post signed with a SHA-1 hash. UploadFile dispatches
 * by category, and only Replay starts a coroutine. The others log an error and call neither
 * callback. The hash is built from a fixed key, a timestamp string, the file name and the byte
 * length, and is sent as lowercase hex without dashes.
 */
using System;
using System.Collections;
using System.Text;
using Core.Enums;
using ZenleRix;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Class to handle file upload to our stats server
/// </summary>
public class FileUploader : PersistentSingleton<FileUploader>
{
	#region Methods

	public void UploadFile(byte[] fileBytes, string fileName, WWWFileCategory fileCategory, Action onSuccess = null, Action<string> onFail = null)
	{
		switch (fileCategory)
		{
			case WWWFileCategory.Replay:
				StartCoroutine(UploadReplayCoroutine(fileBytes, fileName, onSuccess, onFail));
				break;

			default:
				Debug.LogError("[FileUploader] Unsupported file category: " + fileCategory);
				break;
		}
	}
	
	/// <summary>
	/// Encodes a string content to get the required safety hash for upload.
	/// </summary>
	/// <returns>The content hash.</returns>
	/// <param name="fileContent">File content.</param>
	public static string CreateFileHash(string timestamp, string fileName, string fileContent)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(fileContent);
		int fileSize = bytes.Length;

		// Only the encoded byte count of the content enters the hash, so two contents of the same
		// ASCII length give the same hash.
		string content = secretKey + timestamp + fileName + fileSize;
		SHA1 sha1 = SHA1.Create();

		byte[] sha1Bytes = sha1.ComputeHash(Encoding.ASCII.GetBytes(content));
		return BitConverter.ToString(sha1Bytes).Replace("-", string.Empty).ToLowerInvariant();
	}

	public static string CreateFileHash(string timestamp, string fileName, byte[] fileBytes)
	{
		int fileSize = fileBytes.Length;

		string content = secretKey + timestamp + fileName + fileSize;
		SHA1 sha1 = SHA1.Create();

		byte[] sha1Bytes = sha1.ComputeHash(Encoding.ASCII.GetBytes(content));
		return BitConverter.ToString(sha1Bytes).Replace("-", string.Empty).ToLowerInvariant();
	}


	private static string CreateFileHash(string timestamp, string fileName, int fileSize)
	{

		string content = secretKey + timestamp + fileName + fileSize;
		SHA1 sha1 = SHA1.Create();

		byte[] sha1Bytes = sha1.ComputeHash(Encoding.ASCII.GetBytes(content));
		return BitConverter.ToString(sha1Bytes).Replace("-", string.Empty).ToLowerInvariant();
	}

	private IEnumerator UploadReplayCoroutine(byte[] fileBytes, string fileName, Action onSuccess = null, Action<string> onFail = null)
	{
		// The timestamp is the elapsed time since 1970 as a TimeSpan string, and the same string
		// is both hashed and sent.
		string timestamp = (DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).ToString();
		string hash = CreateFileHash(timestamp, fileName, fileBytes);

		WWWForm form = new WWWForm();
		form.AddField("timestamp", timestamp);
		form.AddField("hash", hash);
		// The server receives timestamp, hash and userId as fields, and the replay as binary data
		// under the given file name.
		form.AddField("userId", User.LocalUser.UserId);
        form.AddBinaryData("replay", fileBytes, fileName);

		string url = URLMappings.UploadReplayScriptURL;
		WWW www = WWWProfiler.CreateWWW(url, form);
		yield return www;

		// Success is judged only by an empty transport error; onFail receives that error text.
		if (string.IsNullOrEmpty(www.error))
		{
			Debug.Log("Successfully uploaded: " + fileName);
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else
		{
			Debug.LogError("Unable to upload because of: " + www.error);
			if (onFail != null)
			{
				onFail(www.error);
			}
		}
	}

	#endregion

	#region Private Fields

	// Don't share this (should be sent from the backend, too)
	private const string secretKey = "YOUR_UPLOAD_SECRET_KEY";

	#endregion
}
