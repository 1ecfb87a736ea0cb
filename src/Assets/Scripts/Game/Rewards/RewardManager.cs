/*
 * Builds a table of potential rewards keyed by id from an index XML whose File entries name
 * further XML files, each holding Reward nodes. Awake publishes the instance and Init fills the
 * table. The getters return null for an empty, unknown or not-yet-loaded id. Award generates a
 * concrete reward, consumes it and saves the profile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class RewardManager : ManagerBase {
  private Dictionary<string, PotentialReward> m_rewards; 

  private const string PATH = "XML/Rewards/Rewards.xml";

  //
  // static
  //
  private static RewardManager m_instance;

  public static RewardManager instance {
    get {
      return m_instance;
    }
  }

  //
  // Methods
  //
  public RewardManager() : base() {
  }

  public void Awake() {
    m_instance = this;
  }

  public override void Init() {
    m_rewards = new Dictionary<string, PotentialReward>();
    XmlDocument doc;
    try {
      doc = XMLHelper.LoadResource(PATH);
    }
    catch(System.Exception ex) {
      Debug.LogWarningFormat("Failed to load reward index from '{0}' ({1})", PATH, ex.Message);
      // If the index cannot be loaded, the table stays empty and m_initialized is not set.
      return;
    }

    XmlNodeList fileNodes = doc.SelectNodes("Rewards/File");
    foreach(XmlNode fileNode in fileNodes) {
      string path = XMLHelper.GetAttributeString(fileNode, "path", string.Empty);
      XmlDocument subDoc;
      try {
        subDoc = XMLHelper.LoadResource(path);
      }
      catch(System.Exception ex) {
        Debug.LogWarningFormat("Failed to load rewards from '{0}' ({1})", path, ex.Message);
        // A sub-file that fails to load is skipped, so the remaining files still load.
        continue;
      }
      if(subDoc == null) {
        Debug.LogWarningFormat("Failed to load rewards from '{0}'", path);
        continue;
      }

      XmlNodeList rewardNodes = subDoc.SelectNodes("Rewards/Reward");
      foreach(XmlNode rewardNode in rewardNodes) {
        PotentialReward reward = new PotentialReward(rewardNode);
        // On a duplicate id the first reward loaded wins, and later ones are dropped without a
        // warning.
        if(m_rewards.ContainsKey(reward.id) == false) {
          m_rewards.Add(reward.id, reward);
        }
      }
    }

    m_initialized = true;
  }

  public PotentialReward GetPotentialReward(string id) {
    if(string.IsNullOrEmpty(id) == true || m_rewards == null || m_rewards.ContainsKey(id) == false) {
      return null;
    }
    return m_rewards[id];
  }

  public ConcreteReward GetConcreteReward(string id) {
    if(string.IsNullOrEmpty(id) == true || m_rewards == null || m_rewards.ContainsKey(id) == false || m_rewards[id] == null) {
      return null;
    }
    return m_rewards[id].Generate();
  }

  public ConcreteReward Award(string id) {
    ConcreteReward reward = GetConcreteReward(id);
    if(reward != null) {
      reward.Consume();
      // Runs only when a reward was produced; a null reward skips both consume and save.
      Profile.instance.Save();
    }
    return reward;
  }
}
