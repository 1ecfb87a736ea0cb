/*
 * Reads a reward definition from XML, with one weighted option for each Entry child. Generate
 * picks one entry by weight and has that entry roll a ConcreteReward.
 */
using UnityEngine;
using System.Xml;

public class PotentialReward {
  public PotentialReward(XmlNode xml) {
    id = XMLHelper.GetAttributeString(xml, "id", string.Empty);

    XmlNodeList entryNodes = xml.SelectNodes("Entry");
    if(entryNodes != null && entryNodes.Count > 0) {
      entries = new PotentialRewardEntry[entryNodes.Count];
      for(int i = 0; i < entryNodes.Count; i++) {
        entries[i] = new PotentialRewardEntry(entryNodes[i]);
      }
    }
  }

  public string id {
    get; private set;
  }

  public PotentialRewardEntry[] entries {
    get; private set;
  }

  public ConcreteReward Generate() {
    // A definition with no Entry children leaves entries null, and Generate then returns no
    // reward.
    if(entries == null || entries.Length <= 0) {
      return null;
    }

    PotentialRewardEntry entry = Utils.GetRandomElementByWeight<PotentialRewardEntry>(entries, (x) => x.weight);
    return entry.Generate();
  }
}
