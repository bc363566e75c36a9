using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace Cytera.Mesa.ConfigurationStore
{
	/// <summary>
	/// Hierarchical store addressed by '/'-separated paths. The parameterless overloads act on
	/// RootPath.
	/// </summary>
	public abstract class ConfigurationStore : IConfigurationStore
	{
		public const char PathElementDelimiterChar = '/';
		public const string PathElementDelimiter = "/";
		public const string CurrentPathElementSignifier = ".";
		public const string ParentPathElementSignifier = "..";

		public const string ExplicitRelativePathSignifier = "./";

		/// <summary>
		/// The capture group makes Regex.Split keep each delimiter as its own element: "/a/b"
		/// splits into "", "/", "a", "/", "b".
		/// </summary>
		private static readonly Regex PathElementDelimiterRegex = new Regex("(" + PathElementDelimiter + ")");
		private static readonly Regex AdjacentPathElementDelimiterRegex = new Regex(PathElementDelimiter + "+");
		private const string DoublePathElementDelimiter = PathElementDelimiter + PathElementDelimiter;

		public abstract string Name { get; }
		public abstract string RootPath { get; }
		public abstract string[] SubPaths { get; }

		public string GetValue()
		{
			return GetValue(RootPath);
		}
		public void SetValue(string val)
		{
			SetValue(RootPath, val);
		}

		public void Delete()
		{
			Delete(RootPath);
		}

		public string[] GetAttributeNames()
		{
			return GetAttributeNames(RootPath);
		}
		public string GetAttributeValue(string attributeName)
		{
			return GetAttributeValue(RootPath, attributeName);
		}
		public void SetAttributeValue(string attributeName, string attributeValue)
		{
			SetAttributeValue(RootPath, attributeName, attributeValue);
		}


		/// <summary>Copy any configuration items from the given configuration store into
		/// the configuration store represented by this object.</summary>
		/// <remarks>Note that store items are only added to the existing store, not removed from the existing store.</remarks>
		/// <param name="store">The store to copy.</param>
		public void CopyStore(IConfigurationStore store)
		{
			CopyStore(RootPath, store);
		}

		/// <summary>Copy any configuration items from the given configuration store into
		/// the configuration store represented by this object.</summary>
		/// <param name="path">The root path to copy the store into.</param>
		/// <param name="store">The store to copy.</param>
		/// <remarks>Note that store items are only added to the existing store, not removed from the existing store.</remarks>
		public void CopyStore(string path, IConfigurationStore store)
		{
			// copy the value of the path
			string val = store.GetValue();
			// A null source value is not copied, so any existing value at the target is kept.
			if (val != null)
			{
				SetValue(path, val);
			}

			// copy the attributes of the path
			string[] attributeNames = store.GetAttributeNames();
			if (attributeNames != null)
			{
				foreach (string attributeName in attributeNames)
				{
					string attributeValue = store.GetAttributeValue(attributeName);
					// Attribute values are copied even when null.
					SetAttributeValue(path, attributeName, attributeValue);
				}
			}

			// traverse each sub path of the store
			string[] subPaths = store.SubPaths;
			// SubPaths must be non-null. Each branch recurses; for example, path "/app" with sub
			// path "ui" copies into "/app/ui".
			foreach (string subPath in subPaths)
			{
				CopyStore(path + PathElementDelimiter + subPath, store.GetBranch(subPath));
			}
		}

		public bool PathExists()
		{
			return PathExists(RootPath);
		}

		/// <summary>Canonicalizes the specified path.</summary>
		/// <param name="path">The path to canonicalize.</param>
		public string CanonicalizePath(string path)
		{
			if (path == null)
			{
				return null;
			}

			// if explicitly relative, strip out the signifier
			if (path.StartsWith(ExplicitRelativePathSignifier))
			{
				// "./ui" becomes "ui" and is then treated as relative.
				path = path.Substring(ExplicitRelativePathSignifier.Length);
			}

			if (path == CurrentPathElementSignifier)
			{ // must be relative to a node, so just return this node's root path
				// "." means this node.
				return RootPath;
			}

			if (path == PathElementDelimiter)
			{ // must be relative to the root node, so just return the root node
				// "/" means the first element of RootPath. The search starts at index 1 to skip
				// the leading delimiter: "/app/ui" gives "/app", and "/app" has no second
				// delimiter so it is returned whole.
				int rootNodePathIndex = RootPath.IndexOf(PathElementDelimiter, 1);
				if (rootNodePathIndex <= 0)
				{
					return RootPath;
				}
				return RootPath.Substring(0, rootNodePathIndex);
			}

			if (!path.StartsWith(PathElementDelimiter))
			{
				// if the path is relative, append to the current path
				if (RootPath.EndsWith(PathElementDelimiter))
				{
					// Relative paths hang off RootPath: RootPath "/app" with "ui/x" gives
					// "/app/ui/x".
					path = RootPath + path;
				}
				else
				{
					path = RootPath + PathElementDelimiter + path;
				}
			}
			// Any '.' at all, including one inside a name such as "v1.2", takes the slower path
			// below, which gives the same result for such names. So does a trailing delimiter,
			// which the path below strips.
			if (path.IndexOf(CurrentPathElementSignifier) < 0 && path.IndexOf(DoublePathElementDelimiter) < 0 && !path.EndsWith(PathElementDelimiter))
			{ // no chance of .., ., // or a trailing / in the path, so just return it
				return path;
			}

			// split the path into path elements
			string[] pathParts = PathElementDelimiterRegex.Split(path);

			// iterate over each path element
			ArrayList stringList = new ArrayList(pathParts.Length);
			foreach (string part in pathParts)
			{
				// Delimiters are kept in place. Dropped "." elements leave doubled delimiters,
				// which the collapse below merges.
				if (part == PathElementDelimiter)
				{
					// add a '/' to the buffer
					stringList.Add(part);
				}
				else if (part == CurrentPathElementSignifier.ToString())
				{
					// do nothing
				}
				else if (part == ParentPathElementSignifier)
				{
					// ignore if inside root node, else strip off the previous element and the ".."
					if (stringList.Count > 3)
					{
						// remove the '/'
						stringList.RemoveAt(stringList.Count - 1);
						// remove the element
						stringList.RemoveAt(stringList.Count - 1);
						// For example, "/app/x/.." builds "/","app","/","x","/". The two removals
						// leave "/","app","/", and this drops the trailing "/" to give "/app".
						// With three or fewer entries, as in "/app/..", the ".." is ignored, so
						// the first element is never removed.
						if (stringList.LastIndexOf(PathElementDelimiter) == stringList.Count - 1)
						{ // if we are left with a '/', remove that as well
							stringList.RemoveAt(stringList.Count - 1);
						}
					}
				}
				else if (part != null && part != "")
				{
					// The empty strings from Split, at the start or between adjacent delimiters,
					// are skipped.
					stringList.Add(part);
				}
				// else -- just skip this part of the path
			}

			// flatten the string list into a string
			path = FlattenStringList(stringList);

			// any situation where there are 2 or more adjacent '/'s do a replacement
			path = AdjacentPathElementDelimiterRegex.Replace(path, PathElementDelimiter);

			// always strip out trailing path element delimiters
			if (path.EndsWith(PathElementDelimiter))
			{
				// After the collapse at most one trailing delimiter remains, so a single strip is
				// enough.
				path = path.Substring(0, path.Length - 1);
			}

			return path;
		}

		private string FlattenStringList(ArrayList list)
		{
			if (list == null)
			{
				return null;
			}
			StringBuilder buf = new StringBuilder();
			foreach (string str in list)
			{
				buf.Append(str);
			}
			return buf.ToString();
		}

		/// <summary>Gets the specified configuration node's value.</summary>
		/// <param name="path">The configuration node's path.</param>
		/// <returns>The configuration node's value.</returns>
		public abstract string GetValue(string path);

		/// <summary>Sets the specified configuration node's value.</summary>
		/// <param name="path">The configuration node's path.</param>
		/// <param name="val">The configuration node's value.</param>
		public abstract void SetValue(string path, string val);

		/// <summary>Deletes the specified configuration node.</summary>
		/// <param name="path">The configuration node's path.</param>
		public abstract void Delete(string path);

		/// <summary>Gets an array of attribute names for the specified configuration node.</summary>
		/// <param name="path">The configuration node's path.</param>
		/// <returns>The attribute names.</returns>
		public abstract string[] GetAttributeNames(string path);

		/// <summary>Gets the specified configuration node's attribute value.</summary>
		/// <param name="path">The configuration node's path.</param>
		/// <param name="attributeName">The specified attribute's name.</param>
		/// <returns>The specified configuration node's attribute value.</returns>
		public abstract string GetAttributeValue(string path, string attributeName);

		/// <summary>Sets the specified configuration node's attribute value.</summary>
		/// <param name="path">The configuration node's path.</param>
		/// <param name="attributeName">The specified attribute's name.</param>
		/// <param name="attributeValue">The attribute value.</param>
		public abstract void SetAttributeValue(string path, string attributeName, string attributeValue);

		/// <summary>Determines if a configuration path exists.</summary>
		/// <param name="path">The path to search for.</param>
		/// <returns>True if the path exists, false if not.</returns>
		public abstract bool PathExists(string path);

		/// <summary>Gets the store of the configuration node at the specified path.</summary>
		/// <param name="path">The configuration node's path.</param>
		/// <returns>The store whose RootPath is that node.</returns>
		public abstract IConfigurationStore GetBranch(string path);


		/// <summary>Registers an event handler with the configuration node at the specified
		/// configuration path, so they can be updated, if the value changes.</summary>
		/// <param name="path">The configuration value's path.</param>
		/// <param name="handler">The ConfigurationValueChangedEventHandler to be invoked.</param>
		public abstract void RegisterValueChangedEventHandler(string path, ConfigurationValueChangedEventHandler handler);

		/// <summary>Unregisters an event handler with the configuration node at the specified
		/// configuration path, so they are no longer updated, if the value changes.</summary>
		/// <param name="path">The configuration value's path.</param>
		/// <param name="handler">The ConfigurationValueChangedEventHandler to be invoked.</param>
		public abstract void UnregisterValueChangedEventHandler(string path, ConfigurationValueChangedEventHandler handler);
	}
}
