/*
 * Reads a VAST XML document into an ad title, a click-through URI, a media source URL and a list
 * of tracking URLs for each VastEventType. The constructor gives every type an empty list, so
 * Parse and Add can index any type directly. Each URL's surrounding whitespace is trimmed.
 */
using System.Collections.Generic;
using System.Xml;

namespace Quarafen.Internal {
	// What a VAST document says of its ad: the video, the title, the click-through and the tracking
	// URLs of each event (every event present, most with none).
	public class VastAdDataCollection {
		public class VastInline {
			public string adTitle;
			public string clickThroughUri;
		}

		public string sourceUrl;
		public VastInline inline = new VastInline();
		public Dictionary<VastEventType, List<string>> trackingUrlsByType = new Dictionary<VastEventType, List<string>>();

		public VastAdDataCollection() {
			// Every enum value gets a list, so types with no URLs in the XML still return an empty
			// list.
			foreach(VastEventType type in System.Enum.GetValues(typeof(VastEventType))) {
				trackingUrlsByType[type] = new List<string>();
			}
		}

		/// <summary>
		/// LoadXml throws on malformed XML. The lists are not cleared, so parsing a second document
		/// appends its URLs to the first one's.
		/// </summary>
		public void Parse(string xml) {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);

			// Each "//" query matches anywhere in the document and takes only the first match. A
			// missing element gives null.
			inline.adTitle = Text(doc.SelectSingleNode("//InLine/AdTitle"));
			inline.clickThroughUri = Text(doc.SelectSingleNode("//ClickThrough"));
			sourceUrl = Text(doc.SelectSingleNode("//MediaFile"));

			Add(doc, "//Impression", VastEventType.Impression);
			Add(doc, "//Error", VastEventType.Error);
			Add(doc, "//ClickTracking", VastEventType.ClickTracking);
			foreach(XmlNode node in doc.SelectNodes("//Tracking")) {
				string url = Text(node);
				// Tracking elements with no event attribute, or with an event not listed below,
				// are skipped.
				switch(node.Attributes["event"] != null ? node.Attributes["event"].Value : string.Empty) {
				case "creativeView": trackingUrlsByType[VastEventType.CreativeView].Add(url); break;
				case "start": trackingUrlsByType[VastEventType.Start].Add(url); break;
				case "firstQuartile": trackingUrlsByType[VastEventType.FirstQuartile].Add(url); break;
				// A midpoint URL also serves as the second quartile. For example, event="midpoint"
				// around " u " puts "u" into both the Midpoint and SecondQuartile lists.
				case "midpoint":
					trackingUrlsByType[VastEventType.Midpoint].Add(url);
					trackingUrlsByType[VastEventType.SecondQuartile].Add(url);
					break;
				case "thirdQuartile": trackingUrlsByType[VastEventType.ThirdQuartile].Add(url); break;
				// Likewise, completion also counts as the fourth quartile.
				case "complete":
					trackingUrlsByType[VastEventType.Complete].Add(url);
					trackingUrlsByType[VastEventType.FourthQuartile].Add(url);
					break;
				}
			}
		}

		private void Add(XmlDocument doc, string path, VastEventType type) {
			foreach(XmlNode node in doc.SelectNodes(path)) {
				trackingUrlsByType[type].Add(Text(node));
			}
		}

		private static string Text(XmlNode node) {
			return node != null ? node.InnerText.Trim() : null;
		}
	}
}
