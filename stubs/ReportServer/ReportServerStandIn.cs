// Stand-in for the bug reports server that ReportSender posts its report form to (api/issue/add on the reports
// host): in process, through the WWW stand-in (UnityEngine.StandIn.FormServers). It keeps each report it accepts, with
// its fields and files, in Reports and as a folder under UnityEngine.StandIn.DataFolder (ReportServer/<n>/: one file
// a part of the form), and answers as ReportSender reads it: {"result": true, "errors": ""}, or, for a report
// without a title, result false with the error.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ReportServer
{
	public static class ReportServerStandIn
	{
		public const string Url = "http://reports.example/api/issue/add";

		public const string NoTitle = "The report has no title";

		/// <summary>
		/// The reports accepted since the last Start: each as its form's parts by field name.
		/// </summary>
		public static readonly List<Dictionary<string, byte[]>> Reports = new List<Dictionary<string, byte[]>>();

		public static string ReportsFolder
		{
			get { return Path.Combine(StandIn.DataFolder, "ReportServer"); }
		}

		/// <summary>
		/// Serves the reports URL, with no report kept yet in this run.
		/// </summary>
		public static void Start()
		{
			Reports.Clear();
			StandIn.FormServers[Url] = Receive;
		}

		/// <summary>
		/// The text of a field of a report.
		/// </summary>
		public static string Field(Dictionary<string, byte[]> report, string name)
		{
			byte[] value;
			return report.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : null;
		}

		static string Receive(WWWForm form)
		{
			Dictionary<string, byte[]> report = new Dictionary<string, byte[]>();
			foreach (KeyValuePair<string, byte[]> part in form.Parts)
			{
				report[part.Key] = part.Value;
			}

			JObject answer = new JObject();
			if (string.IsNullOrEmpty(Field(report, "title")))
			{
				answer["result"] = false;
				answer["errors"] = NoTitle;
				return answer.ToString();
			}

			Reports.Add(report);
			string folder = Path.Combine(ReportsFolder, Directory.Exists(ReportsFolder) ? Directory.GetDirectories(ReportsFolder).Length.ToString() : "0");
			Directory.CreateDirectory(folder);
			foreach (KeyValuePair<string, byte[]> part in report)
			{
				File.WriteAllBytes(Path.Combine(folder, part.Key), part.Value);
			}
			answer["result"] = true;
			answer["errors"] = string.Empty;
			return answer.ToString();
		}
	}
}
