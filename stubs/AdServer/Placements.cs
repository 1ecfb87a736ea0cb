// Stand-in for the Quarafen ad server: its own small table of placements and the ads each serves in turn.
// Placement ids are matched ignoring case, dashes and underscores ("HubInterstitial", "hub-interstitial").
using System.Collections.Generic;

namespace AdServer
{
	public class Ad
	{
		public string AdType;
		public string AdId;
		public string Title;
		public bool Vast;
		public bool Cta;
		public float Duration;

		public Ad(string adType, string adId, string title, bool vast, bool cta, float duration)
		{
			AdType = adType;
			AdId = adId;
			Title = title;
			Vast = vast;
			Cta = cta;
			Duration = duration;
		}
	}

	public class Placement
	{
		public string PlacementType;
		public Ad[] Ads;
		public int Next;

		public Placement(string placementType, params Ad[] ads)
		{
			PlacementType = placementType;
			Ads = ads;
		}

		public Ad TakeNext()
		{
			Ad ad = Ads[Next];
			Next = (Next + 1) % Ads.Length;
			return ad;
		}
	}

	public class PlacementTable
	{
		Dictionary<string, Placement> m_placements = new Dictionary<string, Placement>();

		public PlacementTable()
		{
			Placement hub = new Placement("interstitial",
				new Ad("video2d", "pet-treats-2d", "Learn More", false, true, 5),
				new Ad("video3d", "pet-park-360", "Learn More", false, true, 5),
				new Ad("video2d", "toy-shop-vast", "Visit the Toy Shop", true, true, 5));
			Add(hub, "hubinterstitial");
			Add(new Placement("interstitial", new Ad("video2d", "sample-video-2d", "Learn More", false, true, 5)), "sampleinterstitial");
			Add(Object3d(), "timemachine", "timemachinead");
			Add(Object3d(), "sampleobject3d");
		}

		static Placement Object3d()
		{
			return new Placement("object3d",
				new Ad("image3d", "gift-box", "Gift Box", false, false, 0),
				new Ad("image3d", "toy-crate", "Toy Crate", false, false, 0));
		}

		void Add(Placement placement, params string[] keys)
		{
			foreach (string key in keys)
			{
				m_placements[key] = placement;
			}
		}

		public static string Key(string placementId)
		{
			return placementId.ToLowerInvariant().Replace("-", "").Replace("_", "");
		}

		// The placement for that id, or null if this server does not know it.
		public Placement Find(string placementId)
		{
			Placement placement;
			if (string.IsNullOrEmpty(placementId) || !m_placements.TryGetValue(Key(placementId), out placement))
			{
				return null;
			}
			return placement;
		}

		// The title of a known VAST ad, or a plain one.
		public string TitleOf(string adId)
		{
			foreach (Placement placement in m_placements.Values)
			{
				foreach (Ad ad in placement.Ads)
				{
					if (ad.AdId == adId)
					{
						return ad.Title;
					}
				}
			}
			return "Learn More";
		}
	}
}
