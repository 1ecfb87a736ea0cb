// Stand-in for the Quarafen ad server: a small HTTP server on 127.0.0.1 speaking the game's protocol
// (notes/ads.md §4d). It answers validation and ad requests from its own table of placements, serves
// placeholder assets and VAST documents, and records and prints the events it receives, in arrival order.
// Requests are handled one at a time on one thread. Tests may run it in-process on a free port (port 0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace AdServer
{
	public class ServerEvent
	{
		public string Path { get; }
		public string Body { get; }

		public ServerEvent(string path, string body)
		{
			Path = path;
			Body = body;
		}
	}

	public class Server : IDisposable
	{
		public const int DefaultPort = 8642;

		static readonly string[] s_eventPaths = { "/request", "/impression", "/analytics", "/usage", "/cta" };
		static readonly JsonWriterOptions s_json = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly string[] s_vastEvents = { "creativeView", "start", "firstQuartile", "midpoint", "thirdQuartile", "complete" };

		int m_port;
		HttpListener m_listener;
		Thread m_thread;
		PlacementTable m_placements = new PlacementTable();
		List<ServerEvent> m_events = new List<ServerEvent>();
		int m_requestCount;

		// Where the one-line reports go; null for none.
		public TextWriter Log { get; set; } = Console.Out;

		public Server(int port)
		{
			m_port = port;
		}

		public int Port
		{
			get { return m_port; }
		}

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + m_port; }
		}

		// A copy of the record: every event POSTed and every VAST pixel fetched, in arrival order.
		public List<ServerEvent> Events
		{
			get
			{
				lock (m_events)
				{
					return new List<ServerEvent>(m_events);
				}
			}
		}

		public void Start()
		{
			bool pick = m_port == 0;
			for (int attempt = 0; ; attempt++)
			{
				if (pick)
				{
					m_port = FreePort();
				}
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add(BaseUrl + "/");
				try
				{
					listener.Start();
					m_listener = listener;
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (!pick || attempt >= 10)
					{
						throw;
					}
				}
			}
			m_thread = new Thread(Serve);
			m_thread.IsBackground = true;
			m_thread.Name = "AdServer";
			m_thread.Start();
		}

		public void Stop()
		{
			if (m_listener == null)
			{
				return;
			}
			HttpListener listener = m_listener;
			m_listener = null;
			listener.Close();
			m_thread.Join(2000);
		}

		public void Dispose()
		{
			Stop();
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			HttpListener listener = m_listener;
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				try
				{
					Handle(context.Request, context.Response);
				}
				catch (Exception e)
				{
					Print("AdServer: error " + e.Message);
					try
					{
						context.Response.Abort();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			if (request.HttpMethod == "POST" && Array.IndexOf(s_eventPaths, path) >= 0)
			{
				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				Record(path, body);
				Print("AdServer: POST " + path + " " + body);
				Send(response, 204, null, null);
			}
			else if (request.HttpMethod != "GET")
			{
				Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
			}
			else if (path == "/validate")
			{
				SendJson(response, w =>
				{
					w.WriteNumber("gaze-min-size", 40);
					w.WriteNumber("gaze-min-dot-product", 0.9);
				});
			}
			else if (path == "/ad")
			{
				ServeAd(request.QueryString["placementId"], response);
			}
			else if (path.StartsWith("/vast/") && path.EndsWith(".xml"))
			{
				string adId = path.Substring(6, path.Length - 10).ToLowerInvariant();
				Send(response, 200, "application/xml", Encoding.UTF8.GetBytes(Vast(adId)));
			}
			else if (path.StartsWith("/vast-pixel/"))
			{
				Record(request.RawUrl, "");
				Print("AdServer: pixel " + request.RawUrl);
				Send(response, 204, null, null);
			}
			else if (path.StartsWith("/assets/") && path.Length > 8)
			{
				Send(response, 200, "application/octet-stream", Placeholder(path.Substring(8)));
			}
			else if (path == "/events")
			{
				MemoryStream stream = new MemoryStream();
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, s_json))
				{
					w.WriteStartArray();
					foreach (ServerEvent e in Events)
					{
						w.WriteStartObject();
						w.WriteString("path", e.Path);
						w.WriteString("body", e.Body);
						w.WriteEndObject();
					}
					w.WriteEndArray();
				}
				Send(response, 200, "application/json", stream.ToArray());
			}
			else
			{
				Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
			}
		}

		void ServeAd(string placementId, HttpListenerResponse response)
		{
			Placement placement = m_placements.Find(placementId);
			if (placement == null)
			{
				Print("AdServer: no placement '" + placementId + "'");
				Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				return;
			}
			Ad ad = placement.TakeNext();
			m_requestCount++;
			string requestId = "req-" + m_requestCount;
			string resourceUrl;
			if (ad.Vast)
			{
				resourceUrl = BaseUrl + "/vast/" + ad.AdId + ".xml";
			}
			else
			{
				resourceUrl = BaseUrl + "/assets/" + ad.AdId + (ad.AdType == "image3d" ? ".bundle" : ".mp4");
			}
			Print("AdServer: ad " + ad.AdId + " (" + requestId + ") for " + placementId);
			SendJson(response, w =>
			{
				w.WriteString("placement-type", placement.PlacementType);
				w.WriteString("placement-id", placementId.ToLowerInvariant());
				w.WriteString("ad-type", ad.AdType);
				w.WriteString("ad-id", ad.AdId);
				w.WriteString("request-id", requestId);
				w.WriteString("resource-url", resourceUrl);
				w.WriteString("click-through-url", ad.Cta ? ClickThrough(ad.AdId) : "");
				w.WriteNumber("duration", ad.Duration);
				w.WriteBoolean("vast", ad.Vast);
			});
		}

		static string ClickThrough(string adId)
		{
			return "https://example.com/" + adId;
		}

		string Pixel(string vastEvent, string adId)
		{
			return BaseUrl + "/vast-pixel/" + vastEvent.ToLowerInvariant() + "?ad=" + Uri.EscapeDataString(adId);
		}

		string Vast(string adId)
		{
			StringBuilder x = new StringBuilder();
			x.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			x.Append("<VAST version=\"3.0\">\n <Ad id=\"").Append(Xml(adId)).Append("\">\n  <InLine>\n");
			x.Append("   <AdSystem>Quarafen</AdSystem>\n");
			x.Append("   <AdTitle>").Append(Xml(m_placements.TitleOf(adId))).Append("</AdTitle>\n");
			x.Append("   <Impression>").Append(Xml(Pixel("impression", adId))).Append("</Impression>\n");
			x.Append("   <Error>").Append(Xml(Pixel("error", adId))).Append("</Error>\n");
			x.Append("   <Creatives>\n    <Creative>\n     <Linear>\n      <Duration>00:00:05</Duration>\n");
			x.Append("      <TrackingEvents>\n");
			foreach (string e in s_vastEvents)
			{
				x.Append("       <Tracking event=\"").Append(e).Append("\">").Append(Xml(Pixel(e, adId))).Append("</Tracking>\n");
			}
			x.Append("      </TrackingEvents>\n      <VideoClicks>\n");
			x.Append("       <ClickThrough>").Append(Xml(ClickThrough(adId))).Append("</ClickThrough>\n");
			x.Append("       <ClickTracking>").Append(Xml(Pixel("click", adId))).Append("</ClickTracking>\n");
			x.Append("      </VideoClicks>\n      <MediaFiles>\n");
			x.Append("       <MediaFile delivery=\"progressive\" type=\"video/mp4\" width=\"1280\" height=\"720\">");
			x.Append(Xml(BaseUrl + "/assets/" + adId + ".mp4")).Append("</MediaFile>\n");
			x.Append("      </MediaFiles>\n     </Linear>\n    </Creative>\n   </Creatives>\n");
			x.Append("  </InLine>\n </Ad>\n</VAST>\n");
			return x.ToString();
		}

		static string Xml(string text)
		{
			return SecurityElement.Escape(text);
		}

		// A few hundred non-empty bytes standing in for a video or an asset bundle.
		static byte[] Placeholder(string name)
		{
			byte[] head = Encoding.ASCII.GetBytes("QUARAFEN-PLACEHOLDER " + name + "\n");
			byte[] bytes = new byte[Math.Max(512, head.Length)];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = i < head.Length ? head[i] : (byte)('a' + i % 26);
			}
			return bytes;
		}

		void Record(string path, string body)
		{
			lock (m_events)
			{
				m_events.Add(new ServerEvent(path, body));
			}
		}

		void Print(string line)
		{
			TextWriter log = Log;
			if (log != null)
			{
				lock (log)
				{
					log.WriteLine(line);
					log.Flush();
				}
			}
		}

		static void SendJson(HttpListenerResponse response, Action<Utf8JsonWriter> write)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, s_json))
			{
				w.WriteStartObject();
				write(w);
				w.WriteEndObject();
			}
			Send(response, 200, "application/json", stream.ToArray());
		}

		static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
		{
			response.StatusCode = status;
			if (contentType != null)
			{
				response.ContentType = contentType;
			}
			if (body != null)
			{
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}
			response.Close();
		}
	}
}
