/*
 * Drives Quarafen's ad flow end to end. AdRun starts an AdServer.Server on port 0 and a hub game
 * whose pet profile opens the interstitial-machine gate, then points the game at that server with
 * --ad-server. The game tests feed scripted look, wait, press and status commands through
 * GameRun.Play, then check the printed log, the status sections picked by HubProfiles.After, and
 * the events the server recorded. QuarafenRuleTests instead drive SDK classes inside the test
 * process, stepping Engine.Frame until a condition holds; they share process-wide statics and so
 * run in the "Game statics" collection. VastParseTests checks parsing alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Quarafen;
using Quarafen.Internal;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Quarafen's video ads in the hub, played against the ad server stand-in on a free port.
	public sealed class AdRun : System.IDisposable
	{
		/// <summary>
		/// The server is started before the game is built, so its BaseUrl can go into the game's
		/// arguments.
		/// </summary>
		public AdRun()
		{
			// Port 0 lets the system choose a free port, so runs don't collide over a fixed one.
			server = new AdServer.Server(0) { Log = null };
			server.Start();
			// Every test built on AdRun needs the interstitial machine, so its gate is opened in
			// the starting profile.
			game = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f, gates: "interstitial-machine"));
			game.arguments = "--ad-server " + server.BaseUrl;
		}

		public AdServer.Server server { get; private set; }
		public GameRun game { get; private set; }

		// Teleports to the interstitial machine, then presses its button once a video is ready.
		public static readonly string[] PLAY = { "look InterstitialTeleporter", "wait 1.5", "look", "wait 1", "status", "look InterstitialButton", "wait 1.5", "look" };

		public void Dispose()
		{
			server.Dispose();
			game.Dispose();
		}
	}

	public class InterstitialAdTests
	{
		[Fact]
		public void HubVideoAdPlaysThroughTheProxyAndBringsThePrizeMeasuredInOrder()
		{
			using (AdRun run = new AdRun())
			{
				// The opening eight-second wait comes before the PLAY steps; the machine is not
				// used before it.
				List<string> commands = new List<string> { "wait 8" };
				commands.AddRange(AdRun.PLAY);
				// PLAY already issues one status, so this final status is the second one and is
				// read with After(output, "status", 2).
				commands.AddRange(new[] { "wait 9", "status" });
				string output = run.game.Play(commands.ToArray());

				Assert.Contains("[Quarafen] Video load complete. File location: ", output);
				// The first status comes right after the teleport and before the button press, so
				// the video must already be validated and ready by then.
				Assert.Contains("ads: Validated, hub video ready", HubProfiles.After(output, "status"));
				// Because "." does not match a newline, "(.|\n)*" spans lines. The pattern fixes
				// this order: proxy room, player scene, downloaded file deleted, back to the
				// proxy, hub reloaded as interstitial, prize machine opening.
				Assert.Matches("Room 'InterstitialProxy' loaded(.|\n)*Loading scene 'QuarafenPlayer'(.|\n)*\\[Quarafen\\] Deleted file at location: (.|\n)*"
					+ "Loading scene 'InterstitialProxy'(.|\n)*Room 'Hub' loaded \\(interstitial\\)(.|\n)*PrizeMachine: animation Open", output);
				Assert.Contains("prize machine: READY, Prize (food item, cake)", HubProfiles.After(output, "status", 2));

				// Among /request events, only the request for the hub-interstitial placement is
				// kept; events on any other path all pass, so the first seven should be this ad's.
				List<AdServer.ServerEvent> events = run.server.Events.Where(e => e.Path != "/request" || e.Body.Contains("hub-interstitial")).ToList();
				string[] types = events.Select(e => JSONNode.Parse(e.Body)["eventType"].Value).ToArray();
				// Types and paths are checked as pairs: StartGaze goes to /analytics, while the
				// impression and the four quartiles all go to /impression.
				Assert.Equal(new[] { "Request", "Impression", "StartGaze", "DisplayFirstQuartile", "DisplaySecondQuartile", "DisplayThirdQuartile", "DisplayFourthQuartile" }, types.Take(7));
				Assert.Equal(new[] { "/request", "/impression", "/analytics", "/impression", "/impression", "/impression", "/impression" }, events.Take(7).Select(e => e.Path));
				// events[1] is the Impression event, which carries the placement, ad and request
				// ids.
				JSONNode impression = JSONNode.Parse(events[1].Body);
				Assert.Equal("hub-interstitial", impression["placementId"].Value);
				Assert.Equal("pet-treats-2d", impression["adId"].Value);
				Assert.Matches("^req-[0-9]+$", impression["requestId"].Value);
				// Directory.GetFiles throws if the Ads folder is missing, so the folder must
				// exist. None of its files may still mention the played ad.
				Assert.Empty(Directory.GetFiles(Path.Combine(run.game.folder, "profile", "Quarafen", "Ads")).Where(f => File.ReadAllText(f).Contains("pet-treats-2d")));
			}
		}

		[Fact]
		public void CallToActionDuringTheVideoIsReportedAndNotified()
		{
			using (AdRun run = new AdRun())
			{
				List<string> commands = new List<string> { "wait 8" };
				commands.AddRange(AdRun.PLAY);
				// One second into the video the gaze moves to CtaButton2d and press fires the call
				// to action; the last wait lets the run finish.
				commands.AddRange(new[] { "wait 1", "look CtaButton2d", "wait 0.2", "press", "wait 0.5", "look", "wait 8" });
				string output = run.game.Play(commands.ToArray());

				// After(output, "press") reads only the output after the first press line, so the
				// notification must come from that press.
				Assert.Contains("SendNotification", HubProfiles.After(output, "press"));
				Assert.Contains("Learn More", HubProfiles.After(output, "press"));
				// Single fails unless exactly one /cta event was recorded.
				AdServer.ServerEvent cta = run.server.Events.Single(e => e.Path == "/cta");
				Assert.Equal("CallToAction", JSONNode.Parse(cta.Body)["eventType"].Value);
			}
		}

		[Fact]
		public void The360AndVastAdsPlayNextAndTheVastPixelsReachTheServer()
		{
			using (AdRun run = new AdRun())
			{
				List<string> commands = new List<string> { "wait 8" };
				// Each round plays an ad, then returns through HubTeleporter so the next round can
				// use the machine again.
				for (int i = 0; i < 3; i++)
				{
					commands.AddRange(AdRun.PLAY);
					commands.AddRange(new[] { "wait 9", "look HubTeleporter", "wait 1.5", "look", "wait 1" });
				}
				string output = run.game.Play(commands.ToArray());

				Assert.Equal(3, Regex.Matches(output, "Room 'Hub' loaded \\(interstitial\\)").Count);
				// The quartile events are also posted to /impression, so only bodies with the
				// quoted "Impression" type count. This leaves one entry per ad, in play order.
				string[] impressions = run.server.Events.Where(e => e.Path == "/impression" && e.Body.Contains("\"Impression\"")).Select(e => JSONNode.Parse(e.Body)["adId"].Value).ToArray();
				Assert.Equal(new[] { "pet-treats-2d", "pet-park-360", "toy-shop-vast" }, impressions);
				// Split('?')[0] drops any query string, so only the pixel names and their order
				// are compared.
				string[] pixels = run.server.Events.Where(e => e.Path.StartsWith("/vast-pixel/")).Select(e => e.Path.Split('?')[0]).ToArray();
				Assert.Equal(new[] { "/vast-pixel/impression", "/vast-pixel/creativeview", "/vast-pixel/start", "/vast-pixel/firstquartile",
					"/vast-pixel/midpoint", "/vast-pixel/thirdquartile", "/vast-pixel/complete" }, pixels);
			}
		}

		[Fact]
		public void WithoutAnAdServerTheMachineStaysInactiveAndTheGamePlaysOn()
		{
			using (GameRun run = HubProfiles.Start(HubProfiles.Pet(0.9f, 0.5f, 0.9f, 0.9f, 0.5f, gates: "interstitial-machine")))
			{
				// The game is pointed at port 9 on the local machine, where the test expects no
				// server to answer.
				run.arguments = "--ad-server http://127.0.0.1:9";
				List<string> commands = new List<string> { "wait 8" };
				commands.AddRange(AdRun.PLAY);
				commands.AddRange(new[] { "wait 2", "status" });
				string output = run.Play(commands.ToArray());

				Assert.Contains("[Quarafen] Unable to validate with the Quarafen server", output);
				// The second status comes after the button press, as PLAY holds the first one.
				Assert.Contains("ads: FatalError", HubProfiles.After(output, "status", 2));
				// With validation failed, the proxy room is never entered.
				Assert.DoesNotContain("InterstitialProxy", output);
			}
		}
	}

	// The SDK's loads, answers and sends, run in this process against the ad server stand-in.
	[Collection("Game statics")]
	public class QuarafenRuleTests : System.IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own server and its own
		/// temporary folder.
		/// </summary>
		private readonly AdServer.Server m_server = new AdServer.Server(0) { Log = null };
		private readonly string m_folder = Path.Combine(Path.GetTempPath(), "quarafen-" + System.Guid.NewGuid().ToString("N"));

		public QuarafenRuleTests()
		{
			// persistentDataPath is set before FileManager.Initialize, so the SDK's files land in
			// this test's folder, which Dispose removes.
			m_server.Start();
			Engine.persistentDataPath = m_folder;
			FileManager.Initialize();
		}

		public void Dispose()
		{
			m_server.Dispose();
			if (Directory.Exists(m_folder))
			{
				Directory.Delete(m_folder, true);
			}
		}

		// Runs frames until the condition holds, for at most five seconds.
		private static void Until(System.Func<bool> done)
		{
			// Gives up after 500 rounds of a frame plus a 10 ms sleep, roughly five seconds,
			// without throwing; the assertions that follow report the failure.
			for (int i = 0; i < 500 && !done(); i++)
			{
				Engine.Frame();
				Thread.Sleep(10);
			}
		}

		[Fact]
		public void DashedKeysBecomeCamelCaseAndValuesKeepTheirCase()
		{
			// Only the keys change: "ad-id" becomes "adId", while values such as "Gift-Box" and
			// the URL keep their dashes and capitals.
			Assert.Equal("{\"adId\":\"Gift-Box\",\"resourceUrl\":\"http://a/Toys.mp4\"}",
				QuarafenUtils.ConvertDashToCamelCase("{\"ad-id\":\"Gift-Box\",\"resource-url\":\"http://a/Toys.mp4\"}"));
		}

		[Fact]
		public void AnEmptyOrFailedDownloadReportsOnlyItsErrorAndTheNextCompletesOnce()
		{
			BackgroundLoad loader = new BackgroundLoad();
			List<string> completed = new List<string>();
			int errors = 0;
			// The three addresses, in order: an empty body, a missing file, and a real video.
			foreach (string path in new[] { "/vast-pixel/empty", "/missing.mp4", "/assets/rule.mp4" })
			{
				// before counts the callbacks so far, so Until waits for exactly one more from
				// this load.
				int before = errors + completed.Count;
				loader.StartLoad(m_server.BaseUrl + path, location => { lock (completed) completed.Add(location); }, () => Interlocked.Increment(ref errors));
				Until(() => errors + completed.Count > before);
				// The extra pause leaves room for a second callback from the same load, which
				// would then show up in the final counts.
				Thread.Sleep(300);
			}

			// Expected outcome: two errors (empty and missing) and a single non-null completion
			// (the real video).
			Assert.Equal(2, errors);
			Assert.NotNull(Assert.Single(completed));
		}

		[Fact]
		public void AUnitWhoseVideoFailedDoesNotTakeTheNextVideo()
		{
			GameObject loads = new GameObject("VideoLoadManager", typeof(VideoLoadManager));
			// The failed unit must reach Error before the second unit starts loading, so the
			// second video cannot go to it.
			InterstitialAdUnit failed = Unit("/missing.mp4");
			Until(() => failed.currentState == AdUnit.AdUnitState.Error);
			InterstitialAdUnit next = Unit("/assets/rule-next.mp4");
			Until(() => next.currentState == AdUnit.AdUnitState.Ready);

			Assert.NotNull(next.fileLocation);
			Assert.Null(failed.fileLocation);
			Assert.Equal(AdUnit.AdUnitState.Error, failed.currentState);
			// The manager object is destroyed immediately so it does not stay behind for other
			// tests sharing the statics.
			UnityEngine.Object.DestroyImmediate(loads);
		}

		private InterstitialAdUnit Unit(string path)
		{
			// The unit is built without running any constructor. The placement id is then written
			// into AdUnit's private field by reflection, and LoadData starts loading from the
			// server address plus path.
			InterstitialAdUnit unit = (InterstitialAdUnit)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(InterstitialAdUnit));
			typeof(AdUnit).GetField("_placementId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(unit, "rule-video");
			unit.LoadData(new AdUnitInfo(PlacementType.Interstitial, "rule-video", "video2d", "rule", "r", m_server.BaseUrl + path, ""));
			return unit;
		}

		[Fact]
		public void AnEventWithNoAddressIsSkippedAndTheEventsAfterItAreSent()
		{
			GameObject remote = new GameObject("RemoteConnectionManager", typeof(RemoteConnectionManager));
			// The component's base URL is set to this test's server, so every event it sends is
			// recorded there.
			Engine.SetField(remote.GetComponent<RemoteConnectionManager>(), "m_baseUrl", m_server.BaseUrl);
			VastAdDataCollection vast = new VastAdDataCollection();
			// The VAST Error element is empty, so the error event built from it has no address to
			// send to.
			vast.Parse("<VAST><Ad><InLine><Error></Error></InLine></Ad></VAST>");
			RemoteConnectionManager.SubmitVastEvent(new VastErrorEvent(vast));
			RemoteConnectionManager.SubmitRemoteEvent(new RequestEvent("rule-placement"));
			// The skipped VAST event is submitted first, and waiting stops at the first recorded
			// event.
			Until(() => m_server.Events.Count > 0);

			// That first and only recorded event must be the request sent after the skipped one.
			Assert.Equal("/request", Assert.Single(m_server.Events).Path);
			UnityEngine.Object.DestroyImmediate(remote);
		}

		[Fact]
		public void APlayerDestroyedBeforeItsVideoStartsShutsDownQuietly()
		{
			GameObject screen = new GameObject("Screen", typeof(MeshRenderer));
			screen.AddComponent<MoviePlayerAndroid>().InitializeMovie(Path.Combine(m_folder, "video.mp4"), 5);
			StringWriter log = new StringWriter();
			TextWriter console = System.Console.Out;
			// Console output is captured while the screen is destroyed; finally restores the real
			// writer even if destruction throws.
			System.Console.SetOut(log);
			try
			{
				UnityEngine.Object.DestroyImmediate(screen);
			}
			finally
			{
				System.Console.SetOut(console);
			}

			Assert.Contains("Shutting down video", log.ToString());
			Assert.DoesNotContain("Exception", log.ToString());
		}
	}

	// A VAST document gives the video, the title, the click-through and each event's pixels.
	public class VastParseTests
	{
		[Fact]
		public void VastDocumentFillsEveryEventIncludingTheQuartilesNamedOtherwise()
		{
			VastAdDataCollection vast = new VastAdDataCollection();
			vast.Parse("<VAST><Ad><InLine><AdTitle> Toys </AdTitle><Impression>http://a/imp</Impression><Creatives><Creative><Linear><TrackingEvents>"
				+ "<Tracking event=\"midpoint\">http://a/mid</Tracking><Tracking event=\"complete\">http://a/end</Tracking></TrackingEvents>"
				+ "<VideoClicks><ClickThrough>http://a/go</ClickThrough><ClickTracking>http://a/click</ClickTracking></VideoClicks>"
				+ "<MediaFiles><MediaFile>http://a/v.mp4</MediaFile></MediaFiles></Linear></Creative></Creatives></InLine></Ad></VAST>");

			Assert.Equal("Toys", vast.inline.adTitle);
			Assert.Equal("http://a/go", vast.inline.clickThroughUri);
			Assert.Equal("http://a/v.mp4", vast.sourceUrl);
			Assert.Equal(new[] { "http://a/mid" }, vast.trackingUrlsByType[VastEventType.SecondQuartile]);
			Assert.Equal(new[] { "http://a/end" }, vast.trackingUrlsByType[VastEventType.FourthQuartile]);
			Assert.Equal(new[] { "http://a/click" }, vast.trackingUrlsByType[VastEventType.ClickTracking]);
			Assert.Empty(vast.trackingUrlsByType[VastEventType.Error]);
		}
	}
}
