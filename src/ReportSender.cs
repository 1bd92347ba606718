/*
 * Uploads a bug report as a multipart form holding a device-info description, an optional JPG
 * screenshot, the log text and optional canvas points. SendReport creates a host GameObject whose
 * coroutine posts the form, reports the outcome through onSend and destroys the host.
 */
using ZenleRix;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class ReportSender : MonoBehaviour {

    private const int PROJECT_ANDROID_ID = 35;
    private const int PROJECT_IOS_ID = 36;

    /// <summary>
    /// Builds device, CPU, memory and graphics details that go in front of every report
    /// description.
    /// </summary>
    public string DefaultDescritpion {
        get {
            string str = "Manual ReportLog";
            str += "\n" + SystemInfo.deviceName + "\nModel: " + SystemInfo.deviceModel + " Cores: " + Environment.ProcessorCount + " Memory: " + SystemInfo.systemMemorySize + " MB";
            str += "\nGraphic: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize + "MB SM:" + SystemInfo.graphicsShaderLevel + " DPI:" + Screen.dpi;
            return str;
        }
    }

    /// <summary>
    /// Coroutines need a MonoBehaviour instance, so each call creates its own host object.
    /// </summary>
    public static void SendReport(string title, string description, string logFileText, Texture2D texture = null, string canvasLines = null, Action<bool, string> onSend = null) {
        GameObject go = new GameObject("Report sender");
        ReportSender reportSender = go.AddComponent<ReportSender>();

        reportSender.StartSendReport(title, description, logFileText, texture, canvasLines, onSend);
    }

    public void StartSendReport(string title, string description, string logFileText, Texture2D texture = null, string canvasLines = null, Action<bool, string> onSend = null) {
        StartCoroutine(Send(title, description, logFileText, texture, canvasLines, onSend));
    }

    IEnumerator Send(string title, string description, string logFileText, Texture2D texture, string canvasLines, Action<bool, string> onSend) {

        byte[] image_bytes = null;
        if (texture != null) {
            image_bytes = texture.EncodeToJPG();
        }

        UTF8Encoding encoding = new UTF8Encoding();
        // logFileText must not be null, because GetBytes throws on null.
        byte[] log_bytes = encoding.GetBytes(logFileText);

        Debug.Log("Send: " + title);

        var form = new WWWForm();

        form.AddField("uuid", "unity_editor");

        form.AddField("proj_id", PROJECT_ANDROID_ID);
        form.AddField("title", title);
        // The caller's description follows the device text directly, with no separator.
        form.AddField("description", DefaultDescritpion + description);
        if (canvasLines != null)
            form.AddField("points", canvasLines);

        // A failure reading the version only logs a warning, and the version field is left out.
        try {
            form.AddField("version", VersionManager.VersionInfo.PrintedVersion + " userId: ");
        } catch (Exception e) {
            Debug.LogWarning(e);
        }


        if (image_bytes != null)
            form.AddBinaryData("file_screen", image_bytes);
        form.AddBinaryData("file_log", log_bytes);

        String url = "http://reports.example/api/issue/add";

        WWW www = WWWProfiler.CreateWWW(url, form);
        // Suspends the coroutine until the request finishes.
        yield return www;
        bool success;
        
        // Success needs no error and a non-empty body; an empty body with no error falls to the
        // failure branch, passing that empty error.
        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text)) {
            Debug.Log("Bug sending result: " + www.text);

            var reply = JsonConvert.DeserializeObject<Hashtable>(www.text);
            if (reply != null) {
                // The reply must hold a boolean result, and errors is passed on as text. If the
                // reply parses to null, onSend is never called.
                success = (bool)reply["result"];
                if (onSend != null) {
                    onSend(success, Convert.ToString(reply["errors"]));
                }
            }
        }
        else {
            Debug.Log("Bug sending failed: " + www.error);
            if (onSend != null) {
                onSend(false, www.error);
            }
        }

        // Removes the host object once the request has finished, whatever the outcome.
        Destroy(gameObject);// On lateUpdae
    }
}
