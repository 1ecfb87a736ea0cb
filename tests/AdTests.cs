using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Quarafen;
using Quarafen.Internal;
using SimpleJSON;
using Xunit;

namespace Tests
{
	// Quarafen's video ads in the hub, played against the ad server stand-in on a free port.
	public sealed class AdRun : System.IDisposable
	{
		public AdRun()
		{
			server = new AdServer.Server(0) { Log = null };
			server.Start();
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
				List<string> commands = new List<string> { "wait 8" };
				commands.AddRange(AdRun.PLAY);
				commands.AddRange(new[] { "wait 9", "status" });
				string output = run.game.Play(commands.ToArray());

				Assert.Contains("[Quarafen] Video load complete. File location: ", output);
				Assert.Contains("ads: Validated, hub video ready", HubProfiles.After(output, "status"));
				Assert.Matches("Room 'InterstitialProxy' loaded(.|\n)*Loading scene 'QuarafenPlayer'(.|\n)*\\[Quarafen\\] Deleted file at location: (.|\n)*"
					+ "Loading scene 'InterstitialProxy'(.|\n)*Room 'Hub' loaded \\(interstitial\\)(.|\n)*PrizeMachine: animation Open", output);
				Assert.Contains("prize machine: READY, Prize (food item, cake)", HubProfiles.After(output, "status", 2));

				List<AdServer.ServerEvent> events = run.server.Events.Where(e => e.Path != "/request" || e.Body.Contains("hub-interstitial")).ToList();
				string[] types = events.Select(e => JSONNode.Parse(e.Body)["eventType"].Value).ToArray();
				Assert.Equal(new[] { "Request", "Impression", "StartGaze", "DisplayFirstQuartile", "DisplaySecondQuartile", "DisplayThirdQuartile", "DisplayFourthQuartile" }, types.Take(7));
				Assert.Equal(new[] { "/request", "/impression", "/analytics", "/impression", "/impression", "/impression", "/impression" }, events.Take(7).Select(e => e.Path));
				JSONNode impression = JSONNode.Parse(events[1].Body);
				Assert.Equal("hub-interstitial", impression["placementId"].Value);
				Assert.Equal("pet-treats-2d", impression["adId"].Value);
				Assert.Matches("^req-[0-9]+$", impression["requestId"].Value);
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
				commands.AddRange(new[] { "wait 1", "look CtaButton2d", "wait 0.2", "press", "wait 0.5", "look", "wait 8" });
				string output = run.game.Play(commands.ToArray());

				Assert.Contains("SendNotification", HubProfiles.After(output, "press"));
				Assert.Contains("Learn More", HubProfiles.After(output, "press"));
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
				for (int i = 0; i < 3; i++)
				{
					commands.AddRange(AdRun.PLAY);
					commands.AddRange(new[] { "wait 9", "look HubTeleporter", "wait 1.5", "look", "wait 1" });
				}
				string output = run.game.Play(commands.ToArray());

				Assert.Equal(3, Regex.Matches(output, "Room 'Hub' loaded \\(interstitial\\)").Count);
				string[] impressions = run.server.Events.Where(e => e.Path == "/impression" && e.Body.Contains("\"Impression\"")).Select(e => JSONNode.Parse(e.Body)["adId"].Value).ToArray();
				Assert.Equal(new[] { "pet-treats-2d", "pet-park-360", "toy-shop-vast" }, impressions);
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
				run.arguments = "--ad-server http://127.0.0.1:9";
				List<string> commands = new List<string> { "wait 8" };
				commands.AddRange(AdRun.PLAY);
				commands.AddRange(new[] { "wait 2", "status" });
				string output = run.Play(commands.ToArray());

				Assert.Contains("[Quarafen] Unable to validate with the Quarafen server", output);
				Assert.Contains("ads: FatalError", HubProfiles.After(output, "status", 2));
				Assert.DoesNotContain("InterstitialProxy", output);
			}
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
