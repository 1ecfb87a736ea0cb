using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Utils
{
	// Binds a component on the object of that name: under the parent when one is given, else in the scene.
	public static bool BindComponent<T>(ref T component, string name, Transform parent = null) where T : Component
	{
		Transform t = Find(name, parent);
		component = (t != null) ? t.GetComponent<T>() : null;
		return Report(component != null, typeof(T).Name, name, parent);
	}

	public static bool BindGameObject(ref GameObject gameObject, string name, Transform parent = null)
	{
		Transform t = Find(name, parent);
		gameObject = (t != null) ? t.gameObject : null;
		return Report(gameObject != null, "GameObject", name, parent);
	}

	public static bool BindTransform(ref Transform transform, string name, Transform parent = null)
	{
		transform = Find(name, parent);
		return Report(transform != null, "Transform", name, parent);
	}

	// Depth-first search of the descendants of root for an object of that name.
	public static Transform FindTransform(Transform root, string name, bool includeInactive = true)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			if (!includeInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindTransform(child, name, includeInactive);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// The multiple of step nearest to value.
	public static float RoundToNearest(float value, float step)
	{
		return Mathf.Round(value / step) * step;
	}

	// Puts the root and everything under it on the named layer.
	public static void SetLayer(Transform root, string layerName)
	{
		root.gameObject.layer = LayerMask.NameToLayer(layerName);
		for (int i = 0; i < root.childCount; i++)
		{
			SetLayer(root.GetChild(i), layerName);
		}
	}

	public static T GetRandomElement<T>(T[] array)
	{
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	// Puts the list in a random order.
	public static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
	}

	// An element picked with a probability proportional to its weight.
	public static T GetRandomElementByWeight<T>(T[] array, Func<T, float> weight)
	{
		float total = 0.0f;
		foreach (T element in array)
		{
			total += weight(element);
		}
		float pick = UnityEngine.Random.value * total;
		foreach (T element in array)
		{
			pick -= weight(element);
			if (pick < 0.0f)
			{
				return element;
			}
		}
		return array[array.Length - 1];
	}

	public static T GetRandomKeyByWeight<T>(Dictionary<T, float> weights)
	{
		KeyValuePair<T, float>[] pairs = new KeyValuePair<T, float>[weights.Count];
		((ICollection<KeyValuePair<T, float>>)weights).CopyTo(pairs, 0);
		return GetRandomElementByWeight(pairs, (pair) => pair.Value).Key;
	}

	// A point on the nav mesh in the ring between min and max around the center.
	public static Vector3 FindRandomPointOnNavMesh(Vector3 center, float max, float min)
	{
		float angle = UnityEngine.Random.Range(0.0f, 2.0f * Mathf.PI);
		float distance = UnityEngine.Random.Range(min, max);
		Vector3 point = center + new Vector3((float)Math.Cos(angle), 0.0f, (float)Math.Sin(angle)) * distance;

		UnityEngine.AI.NavMeshHit hit;
		if (UnityEngine.AI.NavMesh.SamplePosition(point, out hit, max, UnityEngine.AI.NavMesh.AllAreas))
		{
			return hit.position;
		}
		return center;
	}

	// Lower case, letters and digits only: "Food-Item" and "fooditem" are the same.
	public static string NormalizedString(string s)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in s)
		{
			if (char.IsLetterOrDigit(c))
			{
				sb.Append(char.ToLowerInvariant(c));
			}
		}
		return sb.ToString();
	}

	private static Transform Find(string name, Transform parent)
	{
		if (parent != null)
		{
			return FindTransform(parent, name);
		}
		GameObject go = GameObject.Find(name);
		return (go != null) ? go.transform : null;
	}

	private static bool Report(bool found, string type, string name, Transform parent)
	{
		if (!found)
		{
			Debug.LogWarningFormat("Utils: no {0} '{1}' found{2}", type, name, (parent != null) ? " under '" + parent.name + "'" : string.Empty);
		}
		return found;
	}
}
