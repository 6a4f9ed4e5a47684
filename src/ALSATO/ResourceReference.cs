/*
 * Refers to an asset under Resources by its stored path, loads it on the first read of Value and
 * caches it; implicit conversions let the reference stand in for the asset itself or for a bool.
 */
using UnityEngine;

namespace ALSATO
{
[System.Serializable]
public class ResourceReference<T> : BaseResourceReference where T : Object
{
	[SerializeField]
	private string path;

	[SerializeField]
	private string guid;

	private T resource;

	/// <summary>
	/// When nothing is loaded, it takes the name from the path without loading: "UI/Icons/star.png"
	/// gives "star".
	/// </summary>
	public string name
	{
		get
		{
			if (resource)
			{
				return resource.name;
			}
			else if (string.IsNullOrEmpty(path))
			{
				return "null";
			}
			else
			{
				string[] parts = path.Split('/');
				parts = parts[parts.Length - 1].Split('.');
				return parts[0];
			}
		}
	}

	public override System.Type ReferenceType
	{
		get
		{
			return typeof(T);
		}
	}

	public override Object Resource
	{
		get
		{
			return Value;
		}
		set
		{
			Value = (T) value;
		}
	}

	public static implicit operator T(ResourceReference<T> resourceReference)
	{
		// A null reference converts to null; any other reference triggers a load through Value.
		return (resourceReference == null) ? null : resourceReference.Value;
	}

	public static implicit operator bool(ResourceReference<T> resourceReference)
	{
		// True only with a non-empty path and a successful load; an asset assigned through Value
		// while the path is empty still converts to false.
		return resourceReference != null && !string.IsNullOrEmpty(resourceReference.path) && resourceReference.Value;
	}

	public T Value
	{
		get
		{
			// The asset loads only once; a failed load leaves resource null, so every later read
			// tries again and logs the error again.
			if (!resource)
			{
				if (string.IsNullOrEmpty(path))
				{
					return default(T);
				}
				else
				{
					Load();
					if (!resource)
					{

						Debug.LogError("Can't find resource of type " + typeof(T).Name + " at " + path);
					}
				}
			}
			return resource;
		}
		set
		{
			resource = value;
		}
	}

	private void Load()
	{
		resource = Resources.Load<T>(path);

	}

	private static string ResourcesRelativePath(string fullPath)
	{
		int index = fullPath.LastIndexOf("Resources/", System.StringComparison.Ordinal);
		if (index >= 0)
			fullPath = fullPath.Substring(index + ("Resources/").Length);

		index = fullPath.LastIndexOf('.');
		if (index >= 0)
			fullPath = fullPath.Substring(0, index);

		return fullPath;
	}
}
}
