/*
 * Describes one reward item by type, id and count, and can be built from XML, from values in code
 * or as a copy of another element. ResolveWildcards replaces an empty or "*" id with a random item
 * of that type. Consume checks the id with that type's manager and adds the item to the player's
 * profile. Only food items pass count to the profile; toys, decorations and attachments use count
 * just to check that it is above zero.
 */
using UnityEngine;
using System.Xml;

public class RewardElement {
  public enum Type {
    FOOD_ITEM,
    TOY,
    DECORATION,
    ATTACHMENT
  }

  public RewardElement(RewardElement.Type _type, string _id, int _count = 1) {
    type  = _type;
    id    = _id;
    count = _count;
  }

  public RewardElement(RewardElement other) {
    type  = other.type;
    id    = other.id;
    count = other.count;
  }

  public RewardElement(XmlNode xml) {
    // A missing or unknown type string becomes FOOD_ITEM through ParseType.
    type  = ParseType(XMLHelper.GetAttributeString(xml, "type", string.Empty));
    id    = XMLHelper.GetAttributeString(xml, "id", string.Empty);
    // A missing count defaults to 0, and Consume then refuses to grant the element.
    count = XMLHelper.GetAttributeInt(xml, "count", 0);
  }

  public RewardElement.Type type {
    get; private set;
  }

  public string id {
    get; private set;
  }

  public int count {
    get; private set;
  }

  public bool Consume() {
    // A count of zero or less grants nothing and returns false.
    if(count <= 0) {
      return false;
    }

    switch(type) {
      case RewardElement.Type.FOOD_ITEM: {
        // An id that the manager has no properties for returns false and leaves the profile
        // unchanged.
        if(FoodItemManager.instance.GetProperties(id) != null) {
          Profile.instance.foodItems.Add(id, count);
          return true;
        }
        return false;
      }

      case RewardElement.Type.TOY: {
        if(ToyManager.instance.GetProperties(id) != null) {
          // ProfileToys.Add ignores a toy the player already owns, yet this case still returns
          // true.
          Profile.instance.toys.Add(id, ProfileToys.Status.NEW, Vector3.zero, Quaternion.identity);
          return true;
        }
        return false;
      }

      case RewardElement.Type.DECORATION: {
        if(DecorationManager.instance.GetProperties(id) != null) {
          Profile.instance.decorations.Add(id);
          return true;
        }
        return false;
      }

      case RewardElement.Type.ATTACHMENT: {
        if(AttachmentManager.instance.GetProperties(id) != null) {
          Profile.instance.attachments.Add(id);
          return true;
        }
        return false;
      }
    }

    return false;
  }

  public void ResolveWildcards() {
    // Only an empty id or "*" counts as a wildcard; any other id is kept as it is.
    if(string.IsNullOrEmpty(id) == false && id != "*") {
      return;
    }

    switch(type) {
      case RewardElement.Type.FOOD_ITEM: {
        // Since the default food is always rewarded, we do not allow it to be randomized
        do {
          id = Utils.GetRandomElement<FoodItemProperties>(FoodItemManager.instance.foodItems).id;
        } while(id == FoodItemManager.instance.defaultFoodItem.id);
        break;
      }

      case RewardElement.Type.TOY: {
        // If the player has at least one of each toy, then there is no dupicate-avoidance to consider
        if(Profile.instance.toys.toys.Count >= ToyManager.instance.properties.Length) {
          id = Utils.GetRandomElement<ToyProperties>(ToyManager.instance.properties).id;
        }
        // Ignore any toys the player already has
        else {
          // For example, with 5 toy definitions and 3 toys owned, the loop keeps drawing until it
          // picks one of the 2 toys the player does not own.
          do {
            id = Utils.GetRandomElement<ToyProperties>(ToyManager.instance.properties).id;
          } while(Profile.instance.toys.GetEntry(id) != null);
        }        
        break;
      }

      case RewardElement.Type.DECORATION: {
        id = Utils.GetRandomElement<DecorationProperties>(DecorationManager.instance.decorations).id;
        break;
      }

      case RewardElement.Type.ATTACHMENT: {
        id = Utils.GetRandomElement<AttachmentProperties>(AttachmentManager.instance.attachments).id;
        break;
      }
    }
  }

  public override string ToString() {
    return string.Format("[{0}] {1} x {2}", type, count, id);
  }

  /// <summary>
  /// The name is compared after Utils.NormalizedString. An empty or unknown name falls back to
  /// FOOD_ITEM.
  /// </summary>
  public static RewardElement.Type ParseType(string s) {
    if(string.IsNullOrEmpty(s) == true) {
      return RewardElement.Type.FOOD_ITEM;
    }

    switch(Utils.NormalizedString(s)) {
      case "food":
      case "fooditem":      return RewardElement.Type.FOOD_ITEM;
      case "toy":           return RewardElement.Type.TOY;
      case "decoration":    
      case "hubdecoration": return RewardElement.Type.DECORATION;
      case "attachment":    
      case "petattachment": return RewardElement.Type.ATTACHMENT;
    }
    return RewardElement.Type.FOOD_ITEM;
  }
}
