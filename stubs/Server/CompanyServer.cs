// Replacement of the company's server that the app talks to (Settings.Host): answers from data.json
// (drivers, the newest app version, countries with their questions) and keeps in memory what it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CompanyServer
{
	readonly HttpListener listener = new HttpListener();
	readonly JObject data;

	public int Version { get; set; }
	public List<JObject> Positions { get; } = new List<JObject>();
	public List<JObject> Statuses { get; } = new List<JObject>();
	/// <summary>Work and delegation events: "work end 3/7/20261213143000" and the like.</summary>
	public List<string> Events { get; } = new List<string>();
	public string Url { get; private set; }

	public CompanyServer(string dataFile)
	{
		data = JObject.Parse(File.ReadAllText(dataFile));
		Version = (int)data["version"];
	}

	public void Start(int port)
	{
		Url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(Listen);
	}

	public void Stop() => listener.Close();

	async Task Listen()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			var request = context.Request;
			string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
			string answer;
			int code = 200;
			lock (this)
				answer = Answer(request.HttpMethod, request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray(), body);
			if (answer == null)
			{
				code = 404;
				answer = "not found";
			}
			Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} {body} -> {code} {answer}");
			var bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = code;
			context.Response.ContentType = answer.StartsWith("{") || answer.StartsWith("[") ? "application/json" : "text/plain";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	string Answer(string method, string[] path, string body)
	{
		string route = method + " " + string.Join("/", path.Take(3));
		switch (route)
		{
			case "GET appver.htm":
				return Version.ToString();
			case "GET api/driver/login" when path.Length == 5:
				var driver = data["drivers"].FirstOrDefault(d => (string)d["usercode"] == path[3] && (string)d["nip"] == path[4]);
				return driver == null ? "null" : new JObject(((JObject)driver).Properties().Where(p => p.Name != "nip")).ToString(Formatting.None);
			case "GET api/country/getcountries":
				return data["countries"].ToString(Formatting.None);
			case "GET api/country/getcountry" when path.Length == 4:
				return data["countries"].FirstOrDefault(c => (string)c["countrymark"] == path[3])?.ToString(Formatting.None) ?? "null";
			case "POST api/lastlocation/addactuallocation":
				Positions.Add(JObject.Parse(body));
				return "OK";
			case "POST api/status/addstatuses":
				Statuses.AddRange(JArray.Parse(body).Cast<JObject>());
				return "OK";
			case "GET api/work/end" when path.Length == 6:
			case "GET api/delegation/start" when path.Length == 6:
			case "GET api/delegation/end" when path.Length == 6:
				Events.Add(path[1] + " " + path[2] + " " + string.Join("/", path.Skip(3)));
				return "OK";
		}
		return null;
	}
}
