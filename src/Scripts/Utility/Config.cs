/// <summary>
/// Config.cs
/// 通用配置类，支持各种基础类型的值、数组、列表及字典，使用XML文件来保存，配置文件中的type类型不区分大小写
/// 
/// 配置文件格式如：
/// 
/// <?xml version="1.0" encoding="utf-8"?>
/// 
/// <Config>
///		<Entry name="OptimizeLevel" type="int" value="1"/>
///		<Entry name="EffectsLoadDelayTime" type="float" value="2.0"/>
///		<Entry name="EnableFlammableAnimation" type="bool" value="true"/>
///		<Entry name="ScreenOffset" type="vector2" value="0.1,-0.1"/>
///		<Entry name="MsgColor" type="color" value="56,56,0,255"/>
///		<Array name="Points" type="vector3">
///			<Item value="-3.17,4.5,0.0"/>
///			<Item value="2.82,4.5,0.0"/>
///			<Item value="-3.17,-4.5,0.0"/>
///			<Item value="2.82,-4.5,0.0"/>
///		</Array>
///		<List name="AutoShowPanels" type="string">
///			<Item value="PropertyPanel"/>
///			<Item value="CommandPanel"/>
///		</List>
///		<Dict name="PanelPrefabs" type="string">
///			<Item key="PropertyPanel" value="Prefabs/Panels/PropertyPanel"/>
///			<Item key="CommandPanel" value="Prefabs/Panels/CommandPanel"/>
///		</Dict>
///	</Config>
/// </summary>

using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// 配置类
/// </summary>
public sealed class Config
{
	//存放实例的静态变量
	private static Config m_instance = new Config();

	//存放简单类型的值
	private Dictionary<Type, Dictionary<string, object>> m_typedValues;

	//存放数组
	private Dictionary<Type, Dictionary<string, object>> m_typedArrays;

	//存放列表
	private Dictionary<Type, Dictionary<string, object>> m_typedLists;

	//存放字典
	private Dictionary<Type, Dictionary<string, object>> m_typedDictionaries;

	//默认的配置文件路径
	private const string DEFAULT_PATH = "XML/Config.xml";

	/// <summary>
	/// 实例属性
	/// </summary>
	public static Config instance
	{
		// The single instance is built by the static field initializer, so every read of this
		// property returns the same object whose stores `Load` refills.
		get
		{
			return m_instance;
		}
	}
	//私有的配置构造函数
	private Config()
	{
		// The stores must exist before any getter runs, because the getters index these
		// dictionaries without a null check.
		Reset();
	}

	/// <summary>
	/// 重设配置数据
	/// </summary>
	public void Reset()
	{
		// Each of the four stores maps one of the seven supported element types to a
		// name-to-object table, with full section-prefixed names as keys. A type missing from this
		// map makes the matching getter return its default, so supporting a new type means adding
		// it here and in every parse switch below. Reset swaps in fresh tables, and arrays, lists
		// and dictionaries that callers already hold are simply no longer reachable from here.
		m_typedValues = new Dictionary<Type, Dictionary<string, object>>
		{
			{ typeof(int), new Dictionary<string, object>() },
			{ typeof(string), new Dictionary<string, object>() },
			{ typeof(float), new Dictionary<string, object>() },
			{ typeof(bool), new Dictionary<string, object>() },
			{ typeof(Vector2), new Dictionary<string, object>() },
			{ typeof(Vector3), new Dictionary<string, object>() },
			{ typeof(Color), new Dictionary<string, object>() },
		};

		m_typedArrays = new Dictionary<Type, Dictionary<string, object>>
		{
			{ typeof(int), new Dictionary<string, object>() },
			{ typeof(string), new Dictionary<string, object>() },
			{ typeof(float), new Dictionary<string, object>() },
			{ typeof(bool), new Dictionary<string, object>() },
			{ typeof(Vector2), new Dictionary<string, object>() },
			{ typeof(Vector3), new Dictionary<string, object>() },
			{ typeof(Color), new Dictionary<string, object>() },
		};

		m_typedLists = new Dictionary<Type, Dictionary<string, object>>
		{
			{ typeof(int), new Dictionary<string, object>() },
			{ typeof(string), new Dictionary<string, object>() },
			{ typeof(float), new Dictionary<string, object>() },
			{ typeof(bool), new Dictionary<string, object>() },
			{ typeof(Vector2), new Dictionary<string, object>() },
			{ typeof(Vector3), new Dictionary<string, object>() },
			{ typeof(Color), new Dictionary<string, object>() },
		};

		m_typedDictionaries = new Dictionary<Type, Dictionary<string, object>>
		{
			{ typeof(int), new Dictionary<string, object>() },
			{ typeof(string), new Dictionary<string, object>() },
			{ typeof(float), new Dictionary<string, object>() },
			{ typeof(bool), new Dictionary<string, object>() },
			{ typeof(Vector2), new Dictionary<string, object>() },
			{ typeof(Vector3), new Dictionary<string, object>() },
			{ typeof(Color), new Dictionary<string, object>() },
		};
	}

	/// <summary>
	/// 获取指定Key的简单变量值
	/// </summary>
	/// <param name="key">要查找的键</param>
	/// <param name="defaultValue">查找失败则返回该默认值</param>
	/// <returns>指定键的数值</returns>
	public T GetValue<T>(string key, T defaultValue = default(T))
	{
		// A type outside the seven registered ones, for example `GetValue<double>`, always returns
		// `defaultValue`, even if the file held a matching double entry.
		if (!this.m_typedValues.ContainsKey(typeof(T)))
			return defaultValue;
		// Entries inside sections must be looked up by their dotted full name, for example
		// "Video.Quality". The cast is an unbox, and it matches because the parser stored each
		// value under exactly `typeof(T)`.
		if (this.m_typedValues[typeof(T)].ContainsKey(key))
			return (T)this.m_typedValues[typeof(T)][key];
		return defaultValue;
	}

	/// <summary>
	/// 获取指定Key的数组
	/// </summary>
	/// <param name="key">要查找的键</param>
	/// <returns>指定键的数组</returns>
	public T[] GetArray<T>(string key)
	{
		// The stored array object itself is returned, so a caller that writes into it changes what
		// later callers of `GetArray` see.
		if (!this.m_typedArrays.ContainsKey(typeof(T)))
			return null;
		if (this.m_typedArrays[typeof(T)].ContainsKey(key))
			return (T[])this.m_typedArrays[typeof(T)][key];
		return null;
	}

	/// <summary>
	/// 获取指定Key的列表
	/// </summary>
	/// <param name="key">要查找的键</param>
	/// <returns>指定键的列表</returns>
	public List<T> GetList<T>(string key)
	{
		// As with arrays, the live `List<T>` is handed out, so adding or removing items alters the
		// configuration for everyone until the next `Reset`.
		if (!this.m_typedLists.ContainsKey(typeof(T)))
			return null;
		if (this.m_typedLists[typeof(T)].ContainsKey(key))
			return (List<T>)this.m_typedLists[typeof(T)][key];
		return null;
	}

	/// <summary>
	/// 获取指定Key的字典表
	/// </summary>
	/// <param name="key">要查找的键</param>
	/// <returns>指定键的字典表</returns>
	public Dictionary<string, T> GetDictionary<T>(string key)
	{
		// Dictionaries are keyed by the item "key" attributes, and the returned instance is the
		// one kept in the store.
		if (!this.m_typedDictionaries.ContainsKey(typeof(T)))
			return null;
		if (this.m_typedDictionaries[typeof(T)].ContainsKey(key))
			return (Dictionary<string, T>)this.m_typedDictionaries[typeof(T)][key];
		return null;
	}

	/// <summary>
	/// 从指定的配置文件路径中加载配置
	/// </summary>
	/// <param name="path">要加载的配置文件路径</param>
	/// <returns>加载成功或失败</returns>
	public bool Load(string path = DEFAULT_PATH)
	{
		//加载前先重设所有配置项目
		Reset();
		
		//加载指定的配置文件并解析
		XmlDocument xmlDoc;
		// Because `Reset` already ran, any failure path below leaves the configuration empty
		// rather than keeping the previous contents.
		try
		{
			// A loader exception is turned into a false result instead of propagating to the
			// caller.
			xmlDoc = XMLHelper.LoadResource(path);
		}
		catch (Exception)
		{
			return false;
		}
		if (xmlDoc == null)
			return false;
		// True here only means a Config root was found, because individual bad entries are dropped
		// without affecting the result.
		return ParseConfig(xmlDoc);
	}

	/// <summary>
	/// 解析配置文件，文本内容在text中
	/// </summary>
	/// <param name="text">传入的配置文本</param>
	/// <returns>解析成功或失败</returns>
	private bool ParseConfig(string text)
	{
		// Null or empty text is rejected before an `XmlDocument` is created.
		if (string.IsNullOrEmpty(text))
			return false;

        //创建XML文档并从字符串中加载内容
        XmlDocument xmlDoc = new XmlDocument();
        try
        {
            // Ignoring comments matters for the item parsers, which read `Attributes["value"]` on
            // every child node, and a comment child has no attributes, so it would make the whole
            // array, list or dictionary fail.
            xmlDoc.Load(XmlReader.Create(new System.IO.StringReader(text), new XmlReaderSettings { IgnoreComments = true }));
        }
        catch (Exception)
        {
            return false;
        }
        
		// Both input paths meet in the document overload, so the root and section rules are
		// shared.
		return ParseConfig(xmlDoc);
	}

    /// <summary>
    /// 解析.xml文件
    /// </summary>
    /// <param name="doc">.xml的文档内容</param>
    /// <returns>解析成功或失败</returns>
    private bool ParseConfig(XmlDocument doc)
    {
        if (doc == null)
            return false;

        // The path is relative to the document, so it matches only a root element named Config,
        // and any other root name makes loading fail.
        XmlNode configNode = doc.SelectSingleNode("Config");
        if (configNode == null)
            return false;
        // An empty prefix means top-level names are stored without any dot prefix.
        ParseSection(configNode, string.Empty);
        return true;
    }

	/// <summary>
	/// 解析指定的配置分段，prefix: 多级分段时的当前段路径及修饰前缀，如顶级分段为空
	/// </summary>
	/// <param name="sectionNode">要解析的配置分段节点</param>
    /// <param name="prefix">变量名前缀</param>
    private void ParseSection(XmlNode sectionNode, string prefix)
	{
        // The four cases give the full prefix for this section's items. Prefix "" with name
        // "Video" gives "Video.", prefix "Video." with name "Quality" gives "Video.Quality.", an
        // unnamed nested section keeps its parent prefix, and an unnamed top section gives "".
        string key = string.Empty;
        string sectionName = XMLHelper.GetAttributeString(sectionNode, "name", string.Empty);
		if (!string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(sectionName))
			key = string.Format("{0}{1}.", prefix, sectionName);
		else if (string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(sectionName))
			key = string.Format("{0}.", sectionName);
		else if (!string.IsNullOrEmpty(prefix) && string.IsNullOrEmpty(sectionName))
			key = string.Format("{0}", prefix);

        // `SelectNodes` with a bare name returns only direct children, so entries of nested
        // sections are handled by the recursive call at the end.
        foreach (XmlNode entryNode in sectionNode.SelectNodes("Entry"))
        {
            // An entry lacking any of the three attributes is skipped without an error.
            if (entryNode.Attributes["type"] == null)
                continue;
            if (entryNode.Attributes["name"] == null)
                continue;
            if (entryNode.Attributes["value"] == null)
                continue;

            if (string.IsNullOrEmpty(entryNode.Attributes["type"].Value))
                continue;
            if (string.IsNullOrEmpty(entryNode.Attributes["name"].Value))
                continue;
            // An empty value is accepted only for string entries, so a string can be configured as
            // "" while other types with an empty value are skipped.
            if (string.IsNullOrEmpty(entryNode.Attributes["value"].Value) && Utils.NormalizedString(entryNode.Attributes["type"].Value) != "string")
                continue;

            // Any exception from parsing or from `Add` is swallowed for this one entry. A second
            // entry with the same full name and type therefore throws on `Add` and is dropped, and
            // the first one wins.
            try
            {
                // A type name matching none of the cases falls through the switch and the entry is
                // silently ignored.
                switch (Utils.NormalizedString(entryNode.Attributes["type"].Value))
                {
                    case "int":
                        // The invariant culture keeps number parsing independent of the device
                        // locale, so "2.0" is read the same everywhere.
                        m_typedValues[typeof(int)].Add(key + entryNode.Attributes["name"].Value, int.Parse(entryNode.Attributes["value"].Value, CultureInfo.InvariantCulture));
                        break;

                    case "string":
                        m_typedValues[typeof(string)].Add(key + entryNode.Attributes["name"].Value, entryNode.Attributes["value"].Value);
                        break;

                    case "float":
                        m_typedValues[typeof(float)].Add(key + entryNode.Attributes["name"].Value, float.Parse(entryNode.Attributes["value"].Value, CultureInfo.InvariantCulture));
                        break;

                    case "bool":
                        // `bool.Parse` accepts only "true" or "false", ignoring case and
                        // surrounding whitespace, and anything else such as "1" throws and the
                        // entry is dropped.
                        m_typedValues[typeof(bool)].Add(key + entryNode.Attributes["name"].Value, bool.Parse(entryNode.Attributes["value"].Value));
                        break;

                    case "vector2":
                        // A wrong component count does not throw but stores a zero vector, as
                        // `ParseVector2` shows.
                        m_typedValues[typeof(Vector2)].Add(key + entryNode.Attributes["name"].Value, ParseVector2(entryNode.Attributes["value"].Value));
                        break;

                    case "vector3":
                        m_typedValues[typeof(Vector3)].Add(key + entryNode.Attributes["name"].Value, ParseVector3(entryNode.Attributes["value"].Value));
                        break;

                    case "color":
                        m_typedValues[typeof(Color)].Add(key + entryNode.Attributes["name"].Value, ParseColor(entryNode.Attributes["value"].Value));
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        // Arrays need no value attribute, because their items come from child nodes, and a failure
        // on any single item drops the whole array.
        foreach (XmlNode listNode in sectionNode.SelectNodes("Array"))
        {
			if(listNode.Attributes["type"] == null)
				continue;
			if(listNode.Attributes["name"] == null)
				continue;
			if(string.IsNullOrEmpty(listNode.Attributes["type"].Value))
				continue;
			if(string.IsNullOrEmpty(listNode.Attributes["name"].Value))
				continue;

            try
            {
                switch (Utils.NormalizedString(listNode.Attributes["type"].Value))
                {
                    case "int":
                        // `ParseArray` returns a typed array such as `int[]` boxed as object,
                        // which is what `GetArray` later casts back to `T[]`.
                        m_typedArrays[typeof(int)].Add(key + listNode.Attributes["name"].Value, ParseArray<int>(listNode));
                        break;

                    case "string":
                        m_typedArrays[typeof(string)].Add(key + listNode.Attributes["name"].Value, ParseArray<string>(listNode));
                        break;

                    case "float":
                        m_typedArrays[typeof(float)].Add(key + listNode.Attributes["name"].Value, ParseArray<float>(listNode));
                        break;

                    case "bool":
                        m_typedArrays[typeof(bool)].Add(key + listNode.Attributes["name"].Value, ParseArray<bool>(listNode));
                        break;

                    case "vector2":
                        m_typedArrays[typeof(Vector2)].Add(key + listNode.Attributes["name"].Value, ParseArray<Vector2>(listNode));
                        break;

                    case "vector3":
                        m_typedArrays[typeof(Vector3)].Add(key + listNode.Attributes["name"].Value, ParseArray<Vector3>(listNode));
                        break;

                    case "color":
                        m_typedArrays[typeof(Color)].Add(key + listNode.Attributes["name"].Value, ParseArray<Color>(listNode));
                        break;
                }
            }
            catch(Exception)
            {

            }
        }

		// Lists follow the same skip and drop rules as arrays, but they are stored as `List<T>`.
		foreach (XmlNode listNode in sectionNode.SelectNodes("List"))
		{
			if(listNode.Attributes["type"] == null)
				continue;
			if(listNode.Attributes["name"] == null)
				continue;
			if(string.IsNullOrEmpty(listNode.Attributes["type"].Value))
				continue;
			if(string.IsNullOrEmpty(listNode.Attributes["name"].Value))
				continue;

			try
			{
                switch (Utils.NormalizedString(listNode.Attributes["type"].Value))
                {
                    case "int":
                        m_typedLists[typeof(int)].Add(key + listNode.Attributes["name"].Value, ParseList<int>(listNode));
                        break;

                    case "string":
                        m_typedLists[typeof(string)].Add(key + listNode.Attributes["name"].Value, ParseList<string>(listNode));
                        break;

                    case "float":
                        m_typedLists[typeof(float)].Add(key + listNode.Attributes["name"].Value, ParseList<float>(listNode));
                        break;

                    case "bool":
                        m_typedLists[typeof(bool)].Add(key + listNode.Attributes["name"].Value, ParseList<bool>(listNode));
                        break;

                    case "vector2":
                        m_typedLists[typeof(Vector2)].Add(key + listNode.Attributes["name"].Value, ParseList<Vector2>(listNode));
                        break;

                    case "vector3":
                        m_typedLists[typeof(Vector3)].Add(key + listNode.Attributes["name"].Value, ParseList<Vector3>(listNode));
                        break;

                    case "color":
                        m_typedLists[typeof(Color)].Add(key + listNode.Attributes["name"].Value, ParseList<Color>(listNode));
                        break;
                }
			}
			catch(Exception)
			{
				
			}
		}

		// For dictionaries, a missing key attribute or a repeated item key throws inside
		// `ParseDictionary`, and the whole dictionary is lost.
		foreach (XmlNode dictNode in sectionNode.SelectNodes("Dict"))
		{
			if(dictNode.Attributes["type"] == null)
				continue;
			if(dictNode.Attributes["name"] == null)
				continue;
			if(string.IsNullOrEmpty(dictNode.Attributes["type"].Value))
				continue;
			if(string.IsNullOrEmpty(dictNode.Attributes["name"].Value))
				continue;
			
			try
			{
                switch (Utils.NormalizedString(dictNode.Attributes["type"].Value))
                {
                    case "int":
                        m_typedDictionaries[typeof(int)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<int>(dictNode));
                        break;

                    case "string":
                        m_typedDictionaries[typeof(string)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<string>(dictNode));
                        break;

                    case "float":
                        m_typedDictionaries[typeof(float)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<float>(dictNode));
                        break;

                    case "bool":
                        m_typedDictionaries[typeof(bool)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<bool>(dictNode));
                        break;

                    case "vector2":
                        m_typedDictionaries[typeof(Vector2)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<Vector2>(dictNode));
                        break;

                    case "vector3":
                        m_typedDictionaries[typeof(Vector3)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<Vector3>(dictNode));
                        break;

                    case "color":
                        m_typedDictionaries[typeof(Color)].Add(key + dictNode.Attributes["name"].Value, ParseDictionary<Color>(dictNode));
                        break;
                }
			}
			catch(Exception)
			{
				
			}
		}

        // Subsections are parsed after this section's own items and receive the full prefix, so
        // names nest to any depth, for example "A.B.Name".
        foreach (XmlNode subSectionNode in sectionNode.SelectNodes("Section"))
            ParseSection(subSectionNode, key);
    }

	private object ParseArray<T>(XmlNode listNode)
	{
		// The array length is the child count, so every child must be an element with a value
		// attribute, whatever its tag name. An empty Array element yields a zero-length array, not
		// null.
		if (listNode == null || listNode.ChildNodes == null)
			return null;

		// The type is dispatched at run time because the generic parameter alone cannot select the
		// parse routine, and the calls in `ParseSection` only pass the seven supported types.
		if (typeof(T) == typeof(int))
		{
			int[] list = new int[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = int.Parse(listNode.ChildNodes[i].Attributes["value"].Value, CultureInfo.InvariantCulture);
			return list;
		}
		else if (typeof(T) == typeof(string))
		{
			string[] list = new string[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = listNode.ChildNodes[i].Attributes["value"].Value;
			return list;
		}
		else if (typeof(T) == typeof(float))
		{
			float[] list = new float[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = float.Parse(listNode.ChildNodes[i].Attributes["value"].Value, CultureInfo.InvariantCulture);
			return list;
		}
		else if (typeof(T) == typeof(bool))
		{
			bool[] list = new bool[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = bool.Parse(listNode.ChildNodes[i].Attributes["value"].Value);
			return list;
		}
		else if (typeof(T) == typeof(Vector2))
		{
			Vector2[] list = new Vector2[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = ParseVector2(listNode.ChildNodes[i].Attributes["value"].Value);
			return list;
		}
		else if (typeof(T) == typeof(Vector3))
		{
			Vector3[] list = new Vector3[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = ParseVector3(listNode.ChildNodes[i].Attributes["value"].Value);
			return list;
		}
		else if (typeof(T) == typeof(Color))
		{
			Color[] list = new Color[listNode.ChildNodes.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = ParseColor(listNode.ChildNodes[i].Attributes["value"].Value);
			return list;
		}
		else
			return null;
	}

	/// <summary>
	/// Unlike `ParseArray`, there is no `ChildNodes` null check, and each child is still expected
	/// to be an element carrying a value attribute.
	/// </summary>
	private object ParseList<T>(XmlNode listNode)
	{
		if (listNode == null)
			return null;

		if (typeof(T) == typeof(int))
		{
			List<int> list = new List<int>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(int.Parse(itemNode.Attributes["value"].Value, CultureInfo.InvariantCulture));
			return list;
		}
		else if (typeof(T) == typeof(string))
		{
			List<string> list = new List<string>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(itemNode.Attributes["value"].Value);
			return list;
		}
		else if (typeof(T) == typeof(float))
		{
			List<float> list = new List<float>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(float.Parse(itemNode.Attributes["value"].Value, CultureInfo.InvariantCulture));
			return list;
		}
		else if (typeof(T) == typeof(bool))
		{
			List<bool> list = new List<bool>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(bool.Parse(itemNode.Attributes["value"].Value));
			return list;
		}
		else if (typeof(T) == typeof(Vector2))
		{
			List<Vector2> list = new List<Vector2>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(ParseVector2(itemNode.Attributes["value"].Value));
			return list;
		}
		else if (typeof(T) == typeof(Vector3))
		{
			List<Vector3> list = new List<Vector3>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(ParseVector3(itemNode.Attributes["value"].Value));
			return list;
		}
		else if (typeof(T) == typeof(Color))
		{
			List<Color> list = new List<Color>();
			foreach (XmlNode itemNode in listNode.ChildNodes)
				list.Add(ParseColor(itemNode.Attributes["value"].Value));
			return list;
		}
		else
			return null;
	}

	/// <summary>
	/// Each child must carry both key and value attributes. Keys compare case-sensitively, so
	/// "Panel" and "panel" are distinct entries.
	/// </summary>
	private object ParseDictionary<T>(XmlNode dictNode)
	{
		if (dictNode == null)
			return null;

		if (typeof(T) == typeof(int))
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, int.Parse(itemNode.Attributes["value"].Value, CultureInfo.InvariantCulture));
			return dictionary;
		}
		else if (typeof(T) == typeof(string))
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, itemNode.Attributes["value"].Value);
			return dictionary;
		}
		else if (typeof(T) == typeof(float))
		{
			Dictionary<string, float> dictionary = new Dictionary<string, float>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, float.Parse(itemNode.Attributes["value"].Value, CultureInfo.InvariantCulture));
			return dictionary;
		}
		else if (typeof(T) == typeof(bool))
		{
			Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, bool.Parse(itemNode.Attributes["value"].Value));
			return dictionary;
		}
		else if (typeof(T) == typeof(Vector2))
		{
			Dictionary<string, Vector2> dictionary = new Dictionary<string, Vector2>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, ParseVector2(itemNode.Attributes["value"].Value));
			return dictionary;
		}
		else if (typeof(T) == typeof(Vector3))
		{
			Dictionary<string, Vector3> dictionary = new Dictionary<string, Vector3>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, ParseVector3(itemNode.Attributes["value"].Value));
			return dictionary;
		}
		else if (typeof(T) == typeof(Color))
		{
			Dictionary<string, Color> dictionary = new Dictionary<string, Color>();
			foreach (XmlNode itemNode in dictNode.ChildNodes)
				dictionary.Add(itemNode.Attributes["key"].Value, ParseColor(itemNode.Attributes["value"].Value));
			return dictionary;
		}
		else
			return null;
	}

	//解析Vector2点
	private Vector2 ParseVector2(string s)
	{
		// An empty string gives (0, 0) instead of an error.
		if (string.IsNullOrEmpty(s))
			return new Vector2();
		// Components are split on commas only, and `float.Parse` tolerates spaces around each
		// number. For example, "0.1, -0.1" becomes (0.1, -0.1).
		string[] elements = s.Split(new char[] { ',' });
		// Any other count, such as "1,2,3", silently yields (0, 0), while a non-numeric component
		// throws.
		if (elements.Length == 2)
			return new Vector2(float.Parse(elements[0], CultureInfo.InvariantCulture), float.Parse(elements[1], CultureInfo.InvariantCulture));
		return new Vector2();
	}

	//解析Vector3点
	private Vector3 ParseVector3(string s)
	{
		// An empty string gives the zero vector.
		if (string.IsNullOrEmpty(s))
			return new Vector3();
		string[] elements = s.Split(new char[] { ',' });
		// Exactly three components are required. "-3.17,4.5,0.0" becomes (-3.17, 4.5, 0), and two
		// or four components fall back to zero.
		if (elements.Length == 3)
			return new Vector3(float.Parse(elements[0], CultureInfo.InvariantCulture), float.Parse(elements[1], CultureInfo.InvariantCulture), float.Parse(elements[2], CultureInfo.InvariantCulture));
		return new Vector3();
	}

	//解析Color色彩点:[R,G,B]|[R,G,B,A]
	private Color ParseColor(string s)
	{
		// An empty string gives the default color, which has every channel at zero, alpha
		// included, so it is fully transparent.
		if (string.IsNullOrEmpty(s))
			return new Color();
		string[] elements = s.Split(new char[] { ',' });
		// Channels are integers on a 0 to 255 scale divided by 255. For example, "56,56,0,255"
		// becomes about (0.2196, 0.2196, 0, 1), and in the three-value form Unity's constructor
		// sets alpha to 1. Values are not clamped, so 300 gives about 1.18.
		if (elements.Length == 3)
			return new Color( int.Parse(elements[0], CultureInfo.InvariantCulture) / 255.0f, 
							  int.Parse(elements[1], CultureInfo.InvariantCulture) / 255.0f, 
							  int.Parse(elements[2], CultureInfo.InvariantCulture) / 255.0f);
		else if (elements.Length == 4)
			return new Color(int.Parse(elements[0], CultureInfo.InvariantCulture) / 255.0f,
							  int.Parse(elements[1], CultureInfo.InvariantCulture) / 255.0f,
							  int.Parse(elements[2], CultureInfo.InvariantCulture) / 255.0f, 
							  int.Parse(elements[3], CultureInfo.InvariantCulture) / 255.0f);
		// Any other component count falls back to the fully transparent default color instead of
		// throwing.
		return new Color();
	}
}
