/*
 * Loads pet skins, patterns and pattern colors from an XML resource and builds textured pet models
 * from them. PetVisualManager reads the XML once in Init into arrays and id lookups, one per
 * category. PetVisual asks it for the ids stored in the profile and draws random ones when an id
 * is unknown. It then instantiates the prefab for the evolution stage and applies the three
 * textures to every renderer's material. Init on the manager must have run before any
 * PetVisual.Init, because the lookups are read through the static instance.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public enum Side
{
	PLAYER,
	ENEMY
}

public class PetVisualManager : ManagerBase {

	/// <summary>
	/// Set by the first Awake only; a later instance leaves it unchanged.
	/// </summary>
	private static PetVisualManager m_instance = null;
	private const string XML_PATH = "XML/PetVisuals.xml";

	private PetSkinProperties[] m_skinProperties;
	private Dictionary<string, PetSkinProperties> m_skinPropertiesByID;

	private PetPatternProperties[] m_patternProperties;
	private Dictionary<string, PetPatternProperties> m_patternPropertiesByID;

	private PetPatternColorProperties[] m_patternColorProperties;
	private Dictionary<string, PetPatternColorProperties> m_patternColorPropertiesByID;

	public static PetVisualManager instance
	{
		get
		{
			return m_instance;
		}
	}

	public void Awake () 
	{
		if (m_instance == null)
		{
			m_instance = this;
		}
	}

	public override void Init () {
		XmlDocument doc;
		try
		{
			doc = XMLHelper.LoadResource(XML_PATH);
		}
		catch(Exception)
		{
			// If loading fails, m_initialized stays unset and every table stays null, so the Get
			// methods return null and the arrays are null.
			return;
		}

		m_skinPropertiesByID = new Dictionary<string, PetSkinProperties>();
		var skinProps = new List<PetSkinProperties>();

		foreach (XmlNode node in doc.SelectNodes("PetVisuals/Skins/Skin"))
		{
			var skinProp = new PetSkinProperties(node);
			
			// Duplicate ids keep the first entry; the array holds first occurrences in document
			// order. An entry with an empty id is stored but can never be fetched, because the
			// getters reject empty ids.
			if (!m_skinPropertiesByID.ContainsKey(skinProp.id))
			{
				m_skinPropertiesByID.Add(skinProp.id, skinProp);
				skinProps.Add(skinProp);
			}
		}
		m_skinProperties = skinProps.ToArray();

		m_patternPropertiesByID = new Dictionary<string, PetPatternProperties>();
		var patternProps = new List<PetPatternProperties>();

		foreach (XmlNode node in doc.SelectNodes("PetVisuals/Patterns/Pattern"))
		{
			var patternProp = new PetPatternProperties(node);

			if (!m_patternPropertiesByID.ContainsKey(patternProp.id))
			{
				m_patternPropertiesByID.Add(patternProp.id, patternProp);
				patternProps.Add(patternProp);
			}
		}
		m_patternProperties = patternProps.ToArray();
		
		m_patternColorPropertiesByID = new Dictionary<string, PetPatternColorProperties>();
		var patternColorProps = new List<PetPatternColorProperties>();
		
		foreach (XmlNode node in doc.SelectNodes("PetVisuals/PatternColors/PatternColor"))
		{
			var patternColorProp = new PetPatternColorProperties(node);
			
			if (!m_patternColorPropertiesByID.ContainsKey(patternColorProp.id))
			{
				m_patternColorPropertiesByID.Add(patternColorProp.id, patternColorProp);
				patternColorProps.Add(patternColorProp);
			}
		}
		m_patternColorProperties = patternColorProps.ToArray();

		m_initialized = true;
	}

	public PetSkinProperties[] skinProperties
	{
		get
		{
			return m_skinProperties;
		}
	}

	public PetPatternProperties[] patternProperties
	{
		get
		{
			return m_patternProperties;
		}
	}

	public PetPatternColorProperties[] patternColorProperties
	{
		get
		{
			return m_patternColorProperties;
		}
	}

	public PetSkinProperties GetSkinProperties(string id)
	{
		// Null, empty or unknown ids, and a manager whose tables were never built, all give null
		// rather than throwing; callers treat null as "pick again".
		if (string.IsNullOrEmpty(id) || m_skinPropertiesByID == null || !m_skinPropertiesByID.ContainsKey(id))
		{
			return null;
		}
		return m_skinPropertiesByID[id];
	}
	
	public PetPatternProperties GetPatternProperties(string id)
	{
		if (string.IsNullOrEmpty(id) || m_patternPropertiesByID == null || !m_patternPropertiesByID.ContainsKey(id))
		{
			return null;
		}
		return m_patternPropertiesByID[id];
	}
	
	public PetPatternColorProperties GetPatternColorProperties(string id)
	{
		if (string.IsNullOrEmpty(id) || m_patternColorPropertiesByID == null || !m_patternColorPropertiesByID.ContainsKey(id))
		{
			return null;
		}
		return m_patternColorPropertiesByID[id];
	}
}

public class PetSkinProperties
{
	public string id
	{
		get;
		private set;
	}

	public string[] textures
	{
		get;
		private set;
	}

	public PetSkinProperties(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		
		// One texture path per child node, indexed by evolution stage: child 0 is used for stage
		// 0, child 1 for stage 1, and so on. A child without a path gives an empty string.
		textures = new string[xml.ChildNodes.Count];
		for(int i = 0; i < xml.ChildNodes.Count; ++i)
		{
			textures[i] = XMLHelper.GetAttributeString(xml.ChildNodes[i], "path", string.Empty);
		}
	}
}

public class PetPatternProperties
{
	public string id
	{
		get;
		private set;
	}
	
	public string[] textures
	{
		get;
		private set;
	}

	public PetPatternProperties(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		
		textures = new string[xml.ChildNodes.Count];
		for(int i = 0; i < xml.ChildNodes.Count; ++i)
		{
			textures[i] = XMLHelper.GetAttributeString(xml.ChildNodes[i], "path", string.Empty);
		}
	}
}

public class PetPatternColorProperties
{
	public string id
	{
		get;
		private set;
	}
	
	public string texture
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Unlike skins and patterns, a pattern color is one texture shared by every evolution stage.
	/// </summary>
	public PetPatternColorProperties(XmlNode xml)
	{
		id = XMLHelper.GetAttributeString(xml, "id", string.Empty);
		texture = XMLHelper.GetAttributeString(xml, "path", string.Empty);
	}
}

public class PetVisual : MonoBehaviour {

	/// <summary>
	/// Indexed by the evolution level passed to Load and Init, so only 0, 1 and 2 are valid.
	/// </summary>
	private static readonly string[] PREFAB_PATHS = new string[] { 
		"Prefabs/Pets/PetVisualStage1",
		"Prefabs/Pets/PetVisualStage2",
		"Prefabs/Pets/PetVisualStage3"
	};

	/// <summary>
	/// Bone names on which the player pet's toy locator is parented, one per evolution stage, in
	/// the same order as PREFAB_PATHS.
	/// </summary>
	private static readonly string[] TOY_LOCATOR_NAMES = new string[] { 
		"tail2_Joint6",
		"T_joint_02",
		"tail2_Joint4"
	};
	
	private Side m_side;
	private Transform m_toyLocator;
	
	/// <summary>
	/// Player pets read their look from the profile's pet entry and get a toy locator; enemy pets
	/// read the battle entry and leave toyLocator null.
	/// </summary>
	public void Init (Side side, int evolutionLevel) 
	{
		m_side = side;

		if (m_side == Side.PLAYER)
		{
			InitializePlayerPet(evolutionLevel);
		}
		else
		{
			InitializeEnemyPet(evolutionLevel);
		}
	}

	public void Load(int evolution, PetSkinProperties skin, PetPatternProperties pattern, PetPatternColorProperties patternColor)
	{
		// The model is parented under this object and reset to identity, so it follows this
		// transform exactly. Example: evolution 1 loads "Prefabs/Pets/PetVisualStage2" and uses
		// skin.textures[1] and pattern.textures[1].
		GameObject go = (GameObject) GameObject.Instantiate(Resources.Load(PREFAB_PATHS[evolution]));
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		var renderers = go.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			var material = renderer.material;
			// Skin goes to the main texture, the pattern to the detail mask, and the pattern color
			// to the detail albedo, on every renderer of the model.
			material.SetTexture("_MainTex", Resources.Load(skin.textures[evolution]) as Texture);
			material.SetTexture("_DetailMask", Resources.Load(pattern.textures[evolution]) as Texture);
			material.SetTexture("_DetailAlbedoMap", Resources.Load(patternColor.texture) as Texture);
		}
	}

	public void Update () 
	{
	
	}

	public Transform toyLocator
	{
		get
		{
			return m_toyLocator;
		}
	}

	#region Private Methods 

	private void InitializePlayerPet(int evolutionLevel)
	{
		// The profile is saved at most once, even when all three entries needed replacing.
		bool saveProfile = false;

		PetSkinProperties skinProps = PetVisualManager.instance.GetSkinProperties(Profile.instance.pet.skin);
		if (skinProps == null)
		{
			// An unset or unknown skin id is replaced by a random known one and stored back in the
			// profile, so the same look is reused next time.
			Profile.instance.pet.skin = Utils.GetRandomElement<PetSkinProperties>(PetVisualManager.instance.skinProperties).id;
			skinProps = PetVisualManager.instance.GetSkinProperties(Profile.instance.pet.skin);
			saveProfile = true;
		}

		PetPatternProperties patternProps = PetVisualManager.instance.GetPatternProperties(Profile.instance.pet.pattern);
		if (patternProps == null)
		{
			Profile.instance.pet.pattern = Utils.GetRandomElement<PetPatternProperties>(PetVisualManager.instance.patternProperties).id;
			patternProps = PetVisualManager.instance.GetPatternProperties(Profile.instance.pet.pattern);
			saveProfile = true;
		}
	
		PetPatternColorProperties patternColorProps = PetVisualManager.instance.GetPatternColorProperties(Profile.instance.pet.patternColor);
		if (patternColorProps == null)
		{
			Profile.instance.pet.patternColor = Utils.GetRandomElement<PetPatternColorProperties>(PetVisualManager.instance.patternColorProperties).id;
			patternColorProps = PetVisualManager.instance.GetPatternColorProperties(Profile.instance.pet.patternColor);
			saveProfile = true;
		}

		if (saveProfile)
		{
			Profile.instance.Save();
		}

		Load(evolutionLevel, skinProps, patternProps, patternColorProps);
		
		// The locator sits on the stage's bone with a fixed rotation of (0, 90, 90). It is looked
		// up under this transform, so it must come after Load has attached the model.
		GameObject toyLocatorGo = new GameObject("ToyLocator");
		m_toyLocator = toyLocatorGo.transform;
		
		var bone = Utils.FindTransform(transform, TOY_LOCATOR_NAMES[evolutionLevel]);
		m_toyLocator.parent = bone;
		m_toyLocator.transform.localPosition = Vector3.zero;
		m_toyLocator.transform.localRotation = Quaternion.Euler(0, 90, 90);
		m_toyLocator.transform.localScale = Vector3.one;
	}
	
	private void InitializeEnemyPet(int evolutionLevel)
	{
		bool saveProfile = false;

		var skinProps = PetVisualManager.instance.GetSkinProperties(Profile.instance.battle.enemySkin);
		if (skinProps == null)
		{
			// The enemy skin and pattern are redrawn until they differ from the player's, so the
			// two pets do not share them; the pattern color has no such rule.
			do
			{
				Profile.instance.battle.enemySkin = Utils.GetRandomElement<PetSkinProperties>(PetVisualManager.instance.skinProperties).id;
			}
			while(Profile.instance.battle.enemySkin == Profile.instance.pet.skin);
			skinProps = PetVisualManager.instance.GetSkinProperties(Profile.instance.battle.enemySkin);
			saveProfile = true;
		}

		var patternProps = PetVisualManager.instance.GetPatternProperties(Profile.instance.battle.enemyPattern);
		if (patternProps == null)
		{
			do
			{
				Profile.instance.battle.enemyPattern = Utils.GetRandomElement<PetPatternProperties>(PetVisualManager.instance.patternProperties).id;
			}
			while(Profile.instance.battle.enemyPattern == Profile.instance.pet.pattern);
			patternProps = PetVisualManager.instance.GetPatternProperties(Profile.instance.battle.enemyPattern);
			saveProfile = true;
		}
		
		var patternColorProps = PetVisualManager.instance.GetPatternColorProperties(Profile.instance.battle.enemyPatternColor);
		if (patternColorProps == null)
		{
			// A new enemy choice is made only when the stored battle id does not resolve; a valid
			// stored id is kept as it is.
			Profile.instance.battle.enemyPatternColor = Utils.GetRandomElement<PetPatternColorProperties>(PetVisualManager.instance.patternColorProperties).id;
			patternColorProps = PetVisualManager.instance.GetPatternColorProperties(Profile.instance.battle.enemyPatternColor);
			saveProfile = true;
		}

		if (saveProfile)
		{
			Profile.instance.Save();
		}

		Load(evolutionLevel, skinProps, patternProps, patternColorProps);
	}

	#endregion 
}
