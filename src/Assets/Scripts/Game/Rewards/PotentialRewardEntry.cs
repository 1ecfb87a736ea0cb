/*
 * Holds one weighted option of a reward definition. Its Element children become template
 * RewardElements, and Generate returns copies of them with any wildcard ids filled in.
 */
using UnityEngine;
using System.Xml;

public class PotentialRewardEntry {
  public PotentialRewardEntry(XmlNode xml) {
    // An Entry without a weight attribute gets weight 1.
    weight = XMLHelper.GetAttributeFloat(xml, "weight", 1.0f);

    XmlNodeList elementNodes = xml.SelectNodes("Element");
    if(elementNodes != null && elementNodes.Count > 0) {
      elements = new RewardElement[elementNodes.Count];
      for(int i = 0; i < elementNodes.Count; i++) {
        elements[i] = new RewardElement(elementNodes[i]);
      }
    }
  }

  public float weight {
    get; private set;
  }

  public RewardElement[] elements {
    get; private set;
  }

  public ConcreteReward Generate() {
    if(elements == null || elements.Length <= 0) {
      return null;
    }

    // Each element is copied before its wildcard is resolved, so the template keeps the wildcard
    // and each roll can pick a new id.
    RewardElement[] concreteElements = new RewardElement[elements.Length];
    for(int i = 0; i < elements.Length; i++) {
      concreteElements[i] = new RewardElement(elements[i]);
      concreteElements[i].ResolveWildcards();
    }
    return new ConcreteReward(concreteElements);
  }
}
